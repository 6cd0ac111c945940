/*
 * Runs one menu's move-in and move-out transitions. Awake collects the MenuAnimation children, and
 * PushIn or PushOut starts them all and keeps the longest returned duration. Update counts that
 * duration down, then tells the UI manager the menu has finished moving in or out. isInTransition
 * reports the flag that covers this countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	public string menuID;

    /// <summary>
    /// Seconds left in the running transition; zero means none is counting.
    /// </summary>
    float pushInTime = 0.0f;
    float pushOutTime = 0.0f;
    bool transitioning = false;
	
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
    /// Timers and the transition flag reset on enable so a transition cut off by disabling never
    /// reports late or stays in transition.
    /// </summary>
    void OnEnable()
    {
    	pushInTime = 0.0f;
    	pushOutTime = 0.0f;
    	transitioning = false;
    }

    void Update()
    {
        // The move-in countdown comes first; a move-out timer counts only while no move-in timer
        // is running.
        if (pushInTime > 0.0f)
        {
            pushInTime -= Time.deltaTime;
            if (pushInTime <= 0.0f)
            {
                UIManager.Instance.MenuHasMovedIn(this);
                transitioning = false;
                pushInTime = 0.0f;
            }
        }
        else if (pushOutTime > 0.0f)
        {
            pushOutTime -= Time.deltaTime;
            if (pushOutTime <= 0.0f)
            {
                UIManager.Instance.MenuHasMovedOut(this);
                transitioning = false;
                pushOutTime = 0.0f;
            }
        }
    }

    public void PushIn()
    {
        transitioning = true;
        // pushInTime is not cleared first, so it ends as the largest of any running countdown and
        // the new durations, e.g. animations of 0.4 and 0.7 seconds give 0.7.
        for (int i = 0; i < menuAnimations.Count; i++)
        {
            float animTime = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveIn);
            if (animTime > pushInTime)
            {
                pushInTime = animTime;
            }
        }
    }

    public void PushOut()
    {
        // Mirrors PushIn with the move-out state and pushOutTime.
        transitioning = true;
        for (int i = 0; i < menuAnimations.Count; i++)
        {
            float animTime = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveOut);
            if (animTime > pushOutTime)
            {
                pushOutTime = animTime;
            }
        }
    }

    public bool isInTransition()
    {
        return transitioning;
    }
}
