using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks a popup's pop-in and pop-out timing, turns the shared background fade on and off, and
/// tells UIManager once the longest child animation has finished.
/// </summary>
public class Popup : MonoBehaviour
{
    public string popupID;

    float popInTime = 0.0f;
    float popOutTime = 0.0f;

    List<MenuAnimation> menuAnimations = new List<MenuAnimation>();

    void Awake()
    {
        MenuAnimation[] foundMenuAnimations = GetComponentsInChildren<MenuAnimation>();

        foreach(MenuAnimation anim in foundMenuAnimations)
        {
            menuAnimations.Add(anim);
        }
    }

    /// <summary>
    /// Timers reset on enable so a transition cut off by disabling never reports late.
    /// </summary>
    void OnEnable()
    {
        popInTime = 0.0f;
        popOutTime = 0.0f;
    }

    void Update()
    {
        // Pop-in wins; a pop-out started during a pop-in is reported only after the pop-in ends.
        if (popInTime > 0.0f)
        {
            popInTime -= Time.deltaTime;
            if (popInTime <= 0.0f)
            {
                UIManager.Instance.PopupHasPopedIn(this);
                popInTime = 0.0f;
            }
        }
        else if (popOutTime > 0.0f)
        {
            popOutTime -= Time.deltaTime;
            if (popOutTime <= 0.0f)
            {
                UIManager.Instance.PopupHasPopedOut(this);
                popOutTime = 0.0f;
            }
        }
    }

    public void PopIn()
    {
        UIManager.Instance.popupFade.SetBool("active", true);
        for (int i = 0; i < menuAnimations.Count; i++)
        {
            float animTime = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveIn);
            // Keeps the longest child animation so the report waits for all of them.
            if (animTime > popInTime)
            {
                popInTime = animTime;
            }
        }
    }

    public void PopOut()
    {
        UIManager.Instance.popupFade.SetBool("active", false);
        for (int i = 0; i < menuAnimations.Count; i++)
        {
            float animTime = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveOut);
            if (animTime > popOutTime)
            {
                popOutTime = animTime;
            }
        }
    }
}
