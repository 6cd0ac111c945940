// Localisation plug-in stand-in (working replacement): English texts from Resources "Languages/English",
// one "KEY=text" a line, loaded once.

using System.Collections.Generic;
using UnityEngine;

public static class Language {
    static Dictionary<string, string> texts;

    /// <summary>The English text for the key, or the key itself when it has none.</summary>
    public static string Get(string key) {
        if (texts == null) {
            texts = new Dictionary<string, string>();
            TextAsset asset = Resources.Load("Languages/English") as TextAsset;
            if (asset == null) {
                Debug.LogWarning("Language: Languages/English not found");
            } else {
                foreach (string line in asset.text.Split('\n')) {
                    int equals = line.IndexOf('=');
                    if (equals > 0) {
                        texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).TrimEnd('\r');
                    }
                }
            }
        }
        return key != null && texts.TryGetValue(key, out string text) ? text : key;
    }
}
