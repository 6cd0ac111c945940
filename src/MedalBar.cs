/*
 * Lays out a medal goal panel. Setup reads the current level's medal goals from the game manager
 * and hides the whole panel when the level has no medal. Otherwise it sizes the frame, fills and
 * shows each goal's label, and spreads the shown goal icons across one, two or three slots. The
 * placing pass takes goals in a fixed order (star, score, time, button, slider, gum, balloon), and
 * its slot count comes from GetGoalAmount. Setup also decides whether the medal icon shows at
 * once, stays hidden or starts at zero scale for a reveal, which ShowMedalIfCollected plays from
 * the flag Setup leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class MedalBar : MonoBehaviour
{
	/// <summary>
	/// Scene references for the panel, filled in the inspector.
	/// </summary>
	[System.Serializable]
	public class MedalInfo
	{
		public GameObject root;
		public UISprite frame;
		/// <summary>
		/// Horizontal spacing unit for goal icons: two goals sit at plus and minus this value,
		/// three at plus twice it, zero and minus twice it.
		/// </summary>
		public float goalOffset;
		/// <summary>
		/// One entry per goal count, indexed by count minus one, so three goals read the third
		/// entry.
		/// </summary>
		public List<FrameSizes> sizes;
		public GameObject twoGoalPluses;
		public GameObject threeGoalPluses;
		public Transform infoRoot;
		public Transform medalRoot;
		public Transform medalNotCollectedRoot;
		public Animation medalAnimation;
		public Transform medalFrame;
		
		public TimeInfo timeGoal;
		public ScoreInfo scoreGoal;
		public SliderInfo sliderGoal;
		public GumInfo gumGoal;
		public ButtonInfo buttonGoal;
		public BalloonInfo balloonGoal;
		/// <summary>
		/// One icon per star count; the medal's starGoal is used directly as an index into this
		/// list.
		/// </summary>
		public List<Transform> starGoals;
	}
	
	[System.Serializable]
	public class TimeInfo
	{
		public Transform timeRoot;
		public UILabel timeLabel;
	}
	
	[System.Serializable]
	public class ScoreInfo
	{
		public Transform scoreRoot;
		public UILabel scoreLabel;
	}
	
	[System.Serializable]
	public class SliderInfo
	{
		public Transform sliderRoot;
		public UILabel sliderLabel;
	}
	
	[System.Serializable]
	public class GumInfo
	{
		public Transform gumRoot;
		public UILabel gumLabel;
	}
	
	[System.Serializable]
	public class ButtonInfo
	{
		public Transform buttonRoot;
		public UILabel buttonLabel;
	}
	
	[System.Serializable]
	public class BalloonInfo
	{
		public Transform balloonRoot;
		public UILabel balloonLabel;
	}
	
	/// <summary>
	/// frameSize is the frame width for one goal count; badgeOffsets is the x position of the info
	/// root and, negated, of the medal icon.
	/// </summary>
	[System.Serializable]
	public class FrameSizes
	{
		public int frameSize;
		public float badgeOffsets;
	}
	
	public MedalInfo medalInfo;
	/// <summary>
	/// Set by Setup only when the medal is collected now and was not collected before; read by
	/// ShowMedalIfCollected.
	/// </summary>
	bool playMedalCollectedAnimation;
	
	public void Setup(bool medalCollected, bool medalCollectedBefore)
	{
		GameManager.Medal medal = GameManager.Instance.GetMedalGoals();
		
	    // A null medal leaves the panel as it is, neither shown nor hidden.
	    if (medal != null)
	    {
		    if (medal.hasMedal)
		    {
			    medalInfo.root.SetActive(true);
		    
				// Frame size and goal visibility are set first; SetupGoals activates the goal
				// roots that are positioned below.
				SetupFrameSize(medal);
				SetupGoals(medal);
				
			    // Clamped so that zero goals still get one centered slot; with goalOffset g, three
			    // goals get x offsets 2g, 0 and -2g.
			    int goalAmount = Mathf.Clamp(GetGoalAmount(medal), 1, 3);
			    
			    List<Vector3> offsetPos = new List<Vector3>(3);
			    
			    if (goalAmount == 1)
			    {
			    	offsetPos.Add(Vector3.zero);
			    }
			    else if (goalAmount == 2)
			    {
			    	offsetPos.Add(new Vector3(medalInfo.goalOffset, 0f, 0f));
			    	offsetPos.Add(new Vector3(-medalInfo.goalOffset, 0f, 0f));
			    }
			    else if (goalAmount >= 3)
			    {
			    	offsetPos.Add(new Vector3(medalInfo.goalOffset * 2f, 0f, 0f));
			    	offsetPos.Add(Vector3.zero);
			    	offsetPos.Add(new Vector3(-medalInfo.goalOffset * 2f, 0f, 0f));
			    }
			    
			    // Each enabled goal takes the next slot in this order, so with only score and time
			    // on, score sits at +goalOffset and time at -goalOffset.
			    int goalIndex = 0;
			    
			    if (medal.starsAsGoal)
			    {
			    	medalInfo.starGoals[medal.starGoal].localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    if (medal.scoreAsGoal)
			    {
			    	medalInfo.scoreGoal.scoreRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    if (medal.timeAsGoal)
			    {
			    	medalInfo.timeGoal.timeRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    if (medal.useButtons)
			    {
			    	medalInfo.buttonGoal.buttonRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    if (medal.useSliders)
			    {
			    	medalInfo.sliderGoal.sliderRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
				if (medal.useGums)
			    {
			    	medalInfo.gumGoal.gumRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    if (medal.useBalloons)
			    {
			    	medalInfo.balloonGoal.balloonRoot.localPosition = offsetPos[goalIndex];
			    	goalIndex++;
			    }
			    
				if (medalInfo.medalFrame)
			    {
			    	medalInfo.medalFrame.localScale = Vector3.zero;
			    }
			    
			    // Newly collected shows the medal at zero scale for the animation to grow it;
			    // collected earlier shows it at full size with no animation; otherwise it is
			    // hidden.
			    if ((!medalCollectedBefore) && medalCollected)
				{
					medalInfo.medalRoot.transform.localScale = Vector3.zero;
					playMedalCollectedAnimation = true;
					medalInfo.medalRoot.gameObject.SetActive(true);
				}
				else if (medalCollectedBefore)
			    {
			    	medalInfo.medalRoot.transform.localScale = Vector3.one;
			    	playMedalCollectedAnimation = false;
			    	medalInfo.medalRoot.gameObject.SetActive(true);
			    }
			    else
			    {
			    	playMedalCollectedAnimation = false;
			    	medalInfo.medalRoot.gameObject.SetActive(false);
			    }
	    	}
	    	else
	    	{
	    		medalInfo.root.SetActive(false);
	    	}
    	}
	}
	
	public void ShowMedalIfCollected()
	{
		// Plays only when the game manager reports the medal as collected and Setup flagged a
		// first-time collection.
		if (GameManager.Instance.GetMedalStatus())
		{
			if (playMedalCollectedAnimation)
			{
				medalInfo.medalAnimation.Play();
			}
		}
	}
	
	public void OnClickMedalGoal()
	{
		UIManager.Instance.PopIn("MedalGoal");
	}
	
	/// <summary>
	/// Counts the enabled goal kinds; the check order here does not change the result, unlike the
	/// slot order in Setup.
	/// </summary>
	int GetGoalAmount(GameManager.Medal medal)
	{
		int goalAmount = 0;
    	
	    if (medal.starsAsGoal)
	    {
	    	goalAmount++;
	    }
	    if (medal.scoreAsGoal)
	    {
	    	goalAmount++;
	    }
	    if (medal.timeAsGoal)
	    {
	    	goalAmount++;
	    }
	    if (medal.useSliders)
	    {
	    	goalAmount++;
	    }
	    if (medal.useButtons)
	    {
	    	goalAmount++;
	    }
	    if (medal.useGums)
	    {
	    	goalAmount++;
	    }
	    if (medal.useBalloons)
	    {
	    	goalAmount++;
	    }
	    
	    return goalAmount;
	}
	
	void SetupFrameSize(GameManager.Medal medal)
	{
	    int goalAmount = Mathf.Max(GetGoalAmount(medal), 1);
	    // More than three goals leaves the frame as it is; zero goals take the one-goal frame, as in Setup.
	    if (goalAmount > 3)
	    {
			Debug.LogWarning("Medal goals set to more than 3, not supported");
	    	return;
	    }
	    
		medalInfo.twoGoalPluses.SetActive(goalAmount == 2);
	    medalInfo.threeGoalPluses.SetActive(goalAmount == 3);
	    
	    // Keeps the frame's current height; only the width changes.
	    int height = (int)medalInfo.frame.localSize.y;
	    
	    int hiddenInfoWidth = 0;
    	// An info root that exists but is inactive makes the frame 150 units narrower, e.g. a
    	// frameSize of 600 becomes 450.
    	if ((medalInfo.infoRoot) && (medalInfo.infoRoot.gameObject.activeSelf == false))
    	{
    		hiddenInfoWidth = 150;
    	}
    	
	    medalInfo.frame.SetDimensions(medalInfo.sizes[goalAmount - 1].frameSize - hiddenInfoWidth, height);
	    
	    
	    if (medalInfo.infoRoot != null)
	    {
	    	medalInfo.infoRoot.localPosition = new Vector3(medalInfo.sizes[goalAmount - 1].badgeOffsets, -17f, 0f);
	    }
	    // The medal icon mirrors the info root across x.
	    medalInfo.medalRoot.localPosition = new Vector3(-medalInfo.sizes[goalAmount - 1].badgeOffsets, 0f, 0f);
	    
	    if (medalInfo.medalNotCollectedRoot)
	    {
	    	// The not-collected icon takes the medal's position, so both fill the same spot.
	    	medalInfo.medalNotCollectedRoot.localPosition = medalInfo.medalRoot.localPosition;
	    }
	}
	
	void SetupTimeGoal(GameManager.Medal medal)
    {
    	if (medal.timeAsGoal)
	    {
	    	medalInfo.timeGoal.timeRoot.gameObject.SetActive(true);
	    	
	    	// Splits the goal in seconds into minutes and whole seconds: 125 gives 2 and 5, shown
	    	// as "2:05".
	    	int minutesGoal = Mathf.FloorToInt(medal.timeGoal / 60f);
	    	int secondsGoal = Mathf.FloorToInt(medal.timeGoal - (minutesGoal * 60));
	    	
	    	medalInfo.timeGoal.timeLabel.text = string.Format ("{0:0}:{1:00}", minutesGoal, secondsGoal);
	    }
	    else
	    {
	    	medalInfo.timeGoal.timeRoot.gameObject.SetActive(false);
	    }
    }
	
    void SetupScoreGoal(GameManager.Medal medal)
    {
    	if (medal.scoreAsGoal)
	    {
	    	medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(true);
	    	// Concatenation with an empty string turns the number into its text.
	    	medalInfo.scoreGoal.scoreLabel.text = string.Empty + medal.scoreGoal;
	    }
	    else
	    {
	    	medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(false);
	    }
    }
    
    void SetupGumGoal(GameManager.Medal medal)
    {
    	if (medal.useGums)
	    {
	    	medalInfo.gumGoal.gumRoot.gameObject.SetActive(true);
	    	// Shows the count with an "x " prefix, e.g. "x 3".
	    	medalInfo.gumGoal.gumLabel.text = "x " + medal.gums;
	    }
	    else
	    {
	    	medalInfo.gumGoal.gumRoot.gameObject.SetActive(false);
	    }
    }
    
    void SetupSliderGoal(GameManager.Medal medal)
    {
    	if (medal.useSliders)
	    {
	    	medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(true);
	    	medalInfo.sliderGoal.sliderLabel.text = "x " + medal.sliders;
	    }
	    else
	    {
	    	medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(false);
	    }
    }
    
    void SetupButtonGoal(GameManager.Medal medal)
    {
    	if (medal.useButtons)
	    {
	    	medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(true);
	    	medalInfo.buttonGoal.buttonLabel.text = "x " + medal.buttons;
	    }
	    else
	    {
	    	medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(false);
	    }
    }
    
    void SetupBalloonGoal(GameManager.Medal medal)
    {
    	if (medal.useBalloons)
	    {
	    	medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(true);
	    	medalInfo.balloonGoal.balloonLabel.text = "x " + medal.balloons;
	    }
	    else
	    {
	    	medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(false);
	    }
    }
    
    void SetupStarsGoal(GameManager.Medal medal)
    {
    	for (int i = 0; i < medalInfo.starGoals.Count; i++)
    	{
	    	// Shows only the icon whose index equals starGoal, and none when stars are not a goal.
	    	medalInfo.starGoals[i].gameObject.SetActive((medal.starGoal == i) && (medal.starsAsGoal == true));
    	}
    }
    
    /// <summary>
    /// Activates or hides every goal root, so Setup can position the shown ones afterwards.
    /// </summary>
    void SetupGoals(GameManager.Medal medal)
    {
    	SetupTimeGoal(medal);
    	SetupStarsGoal(medal);
    	SetupScoreGoal(medal);
    	SetupSliderGoal(medal);
    	SetupButtonGoal(medal);
    	SetupGumGoal(medal);
    	SetupBalloonGoal(medal);
    }
}
