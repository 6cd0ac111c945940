using UnityEngine;

/// <summary>
/// Fills its sprite from empty up to a target over countTime.
/// </summary>
public class CountUpFill : MonoBehaviour {
    #region Variables
    public float countTime = 1f;

    UISprite sprite;
    float target;
    float timer;
    bool counting;
    #endregion

    #region Unity Methods
    void Update() {
        if (counting) {
            timer += Time.deltaTime;
            if (timer >= countTime) {
                sprite.fillAmount = target;
                counting = false;
            } else {
                sprite.fillAmount = target * (timer / countTime);
            }
        }
    }
    #endregion

    #region Methods
    public void CountUpToTarget(float target) {
        // Taken here, since this can be called before this object has been active.
        sprite = GetComponent<UISprite>();
        sprite.fillAmount = 0f;

        this.target = target;
        timer = 0f;
        counting = true;
    }
    #endregion
}
