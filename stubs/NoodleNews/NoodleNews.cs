// NoodleNews stand-in (plain stand-in, no web page): prints that the more-games page opened.

using UnityEngine;

public static class NoodleNews {
    public static void OpenMoreGames() {
        Debug.Log("NoodleNews: the more games page opened");
    }
}
