using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level button of the level select: number, lock, stars and medal state; a tap asks the
/// level select to open the level.
/// </summary>
public class Button_LevelLoad : MonoBehaviour {
    #region Variables
    public List<UISprite> stars = new List<UISprite>();
    public UILabel levelNumberLabel;
    public GameObject lockedRoot;
    public GameObject medalRoot;
    public GameObject medalCollectedRoot;
    // Only bonus level buttons have this label.
    public UILabel medalsNeededLabel;

    string levelID;

    string collectedStarSprite = "Icon_CollectedStar";
    string emptyStarSprite = "Icon_EmptyStar";
    #endregion

    #region Methods
    public void SetupButton(bool unlocked, int collectedStars, bool hasMedal, bool medalCollected, string levelNumber, string levelID, int medalsNeeded = 0) {
        this.levelID = levelID;

        levelNumberLabel.text = levelNumber;
        lockedRoot.SetActive(!unlocked);

        for (int i = 0; i < stars.Count; i++) {
            if (i < collectedStars) {
                stars[i].spriteName = collectedStarSprite;
            } else {
                stars[i].spriteName = emptyStarSprite;
            }
        }

        medalRoot.SetActive(hasMedal);
        medalCollectedRoot.SetActive(medalCollected);

        if (medalsNeededLabel != null) {
            medalsNeededLabel.text = medalsNeeded.ToString();
            medalsNeededLabel.gameObject.SetActive(!unlocked);
        }
    }

    public void OnClick() {
        FindObjectOfType<Menu3D_LevelSelect>().OnClickLevel(levelID);
    }
    #endregion
}
