/*
 * Popup_MedalGoal
 */

using UnityEngine;
using System;
using System.Collections.Generic;

public class Popup_MedalGoal : MonoBehaviour {
	public UILabel title;
	public MedalInfo medalInfo;
	public GameObject medalCollectedFrame;

	private Popup popup;
	private bool initialized;
	
	void Start () {
		popup = gameObject.GetComponent<Popup> ();
	}
	
	void OnEnable () {
		SetupPopup();
	}
	
	public void OnClickClose () {
		popup.PopOut();
	}
	
	/// <summary>
	/// Returns early without touching the layout when the level has no medal goals. Otherwise it
	/// fills every goal widget, sets the title and frame from the unlock status, then picks a
	/// layout and places the active goals.
	/// </summary>
	void SetupPopup () {
		GameManager.Medal levelMedal = GameManager.Instance.GetMedalGoals();
		if(levelMedal == null) {
			return;
		}

		SetupGoals(levelMedal);

		bool isUnlocked = GameManager.Instance.GetMedalStatus();
		if(isUnlocked) {
			title.text = Language.Get("POPUP_MEDALGOAL_UNLOCKED");
		}else{
			title.text = Language.Get("POPUP_MEDALGOAL");
		}
		medalCollectedFrame.SetActive(isUnlocked);

		// Counts the seven goal flags. The count chooses which goalInfo layout is used and how
		// many slot positions it offers.
		int amountOfGoals = 0;
		if(levelMedal.starsAsGoal) amountOfGoals++;
		if(levelMedal.scoreAsGoal) amountOfGoals++;
		if(levelMedal.timeAsGoal) amountOfGoals++;
		if(levelMedal.useSliders) amountOfGoals++;
		if(levelMedal.useGums) amountOfGoals++;
		if(levelMedal.useButtons) amountOfGoals++;
		if(levelMedal.useBalloons) amountOfGoals++;

		// Only a warning is logged; the code goes on with whatever layout index the count gives.
		if(amountOfGoals > 3) Debug.LogWarning("More goals than 3 added, not supported.");

		// Show correct goal layout based on amount
		for(int i=0;i<medalInfo.goalInfo.Count;i++) {
			// goalInfo is indexed by goal count minus one, so goalInfo[0] is the one-goal layout
			// and goalInfo[2] the three-goal layout. All other layouts are hidden.
			if(i == amountOfGoals-1) {
				medalInfo.goalInfo[i].root.SetActive(true);
			}else{
				medalInfo.goalInfo[i].root.SetActive(false);
			}
		}

		// Move goals around
		bool hasSetupStars = false;
		bool hasSetupScore = false;
		bool hasSetupTime = false;
		bool hasSetupSlider = false;
		bool hasSetupGum = false;
		bool hasSetupButton = false;
		bool hasSetupBalloon = false;
		// Each slot position goes to the first goal, in the fixed order stars, score, time,
		// slider, gum, button, balloon, that is active and not yet placed. For example, with score
		// and gums set, the two-goal layout puts score at positions[0] and gums at positions[1].
		// Positions are Vector2, so z becomes 0.
		for(int i=0;i<medalInfo.goalInfo[amountOfGoals-1].positions.Count;i++) {
			Vector3 nextPosition = medalInfo.goalInfo[amountOfGoals-1].positions[i];
			if(levelMedal.starsAsGoal && !hasSetupStars) {

				// Only the star transform whose index equals starGoal is moved. If no index
				// matches, hasSetupStars stays false and this branch takes every slot, so no other
				// goal is placed.
				for(int j=0;j<medalInfo.starGoals.Count;j++) {
					if(j == levelMedal.starGoal) { 
						medalInfo.starGoals[j].localPosition = nextPosition;
						hasSetupStars = true;
					}
				}

			}else if(levelMedal.scoreAsGoal && !hasSetupScore) {

				medalInfo.scoreGoal.scoreRoot.localPosition = nextPosition;
				hasSetupScore = true;

			}else if(levelMedal.timeAsGoal && !hasSetupTime) {
				
				medalInfo.timeGoal.timeRoot.localPosition = nextPosition;
				hasSetupTime = true;

			}else if(levelMedal.useSliders && !hasSetupSlider) {

				medalInfo.sliderGoal.sliderRoot.localPosition = nextPosition;
				hasSetupSlider = true;

			}else if(levelMedal.useGums && !hasSetupGum) {

				medalInfo.gumGoal.gumRoot.localPosition = nextPosition;
				hasSetupGum = true;

			}else if(levelMedal.useButtons && !hasSetupButton) {

				medalInfo.buttonGoal.buttonRoot.localPosition = nextPosition;
				hasSetupButton = true;

			}else if(levelMedal.useBalloons && !hasSetupBalloon) {

				medalInfo.balloonGoal.balloonRoot.localPosition = nextPosition;
				hasSetupBalloon = true;

			}
		}
	}

	void SetupTimeGoal (GameManager.Medal medal) {
		if(medal.timeAsGoal) {
			medalInfo.timeGoal.timeRoot.gameObject.SetActive(true);

			// timeGoal is in seconds. For example, 125 gives 2 minutes and 5 seconds, shown as
			// "2:05".
			int minutes = Mathf.FloorToInt(medal.timeGoal/60.0f);
			int seconds = Mathf.FloorToInt(medal.timeGoal-minutes*60.0f);
			medalInfo.timeGoal.timeLabel.text = String.Format("{0:0}:{1:00}",minutes,seconds);
		}else{
			medalInfo.timeGoal.timeRoot.gameObject.SetActive(false);
		}
	}

	void SetupScoreGoal (GameManager.Medal medal) {
		if(medal.scoreAsGoal) {
			medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(true);
			medalInfo.scoreGoal.scoreLabel.text = ""+medal.scoreGoal;
		}else{
			medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(false);
		}
	}

	void SetupSpecialGoals (GameManager.Medal medal) {
		// Sliders
		if(medal.useSliders) {
			medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(true);
			string sliderText;
			// Zero, one and more each use their own localised text, and <AMOUNT> is replaced with
			// the count. Buttons, gums and balloons below follow the same rule.
			if(medal.sliders == 0) {
				sliderText = Language.Get("POPUP_MEDALGOAL_SLIDER_NONE");
			}else if(medal.sliders == 1) {
				sliderText = Language.Get("POPUP_MEDALGOAL_SLIDER_SINGULAR");
			}else{
				sliderText = Language.Get("POPUP_MEDALGOAL_SLIDER_PLURAL");
			}
			medalInfo.sliderGoal.sliderLabel.text = sliderText.Replace("<AMOUNT>",medal.sliders.ToString());
		}else{
			medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(false);
		}

		// Buttons
		if(medal.useButtons) {
			medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(true);
			string buttonText;
			if(medal.buttons == 0) {
				buttonText = Language.Get("POPUP_MEDALGOAL_BUTTON_NONE");
			}else if(medal.buttons == 1) {
				buttonText = Language.Get("POPUP_MEDALGOAL_BUTTON_SINGULAR");
			}else{
				buttonText = Language.Get("POPUP_MEDALGOAL_BUTTON_PLURAL");
			}
			medalInfo.buttonGoal.buttonLabel.text = buttonText.Replace("<AMOUNT>",medal.buttons.ToString());
		}else{
			medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(false);
		}

		// Gums
		if(medal.useGums) {
			medalInfo.gumGoal.gumRoot.gameObject.SetActive(true);
			string gumText;
			if(medal.gums == 0) {
				gumText = Language.Get("POPUP_MEDALGOAL_GUM_NONE");
			}else if(medal.gums == 1) {
				gumText = Language.Get("POPUP_MEDALGOAL_GUM_SINGULAR");
			}else{
				gumText = Language.Get("POPUP_MEDALGOAL_GUM_PLURAL");
			}
			medalInfo.gumGoal.gumLabel.text = gumText.Replace("<AMOUNT>",medal.gums.ToString());
		}else{
			medalInfo.gumGoal.gumRoot.gameObject.SetActive(false);
		}

		// Balloon
		if(medal.useBalloons) {
			medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(true);
			string balloonText;
			if(medal.balloons == 0) {
				balloonText = Language.Get("POPUP_MEDALGOAL_BALLOON_NONE");
			}else if(medal.balloons == 1) {
				balloonText = Language.Get("POPUP_MEDALGOAL_BALLOON_SINGULAR");
			}else{
				balloonText = Language.Get("POPUP_MEDALGOAL_BALLOON_PLURAL");
			}
			medalInfo.balloonGoal.balloonLabel.text = balloonText.Replace("<AMOUNT>",medal.balloons.ToString());
		}else{
			medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(false);
		}
	}

	void SetupStarsGoal (GameManager.Medal medal) {
		for(int i=0;i<medalInfo.starGoals.Count;i++) {
			// At most one star icon is shown: the one at index starGoal, and only when stars are a
			// goal.
			if(medal.starGoal == i && medal.starsAsGoal) {
				medalInfo.starGoals[i].gameObject.SetActive(true);
			}else{
				medalInfo.starGoals[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each helper both shows or hides its goal root and writes its text, so calling them in any
	/// order gives the same result.
	/// </summary>
	void SetupGoals (GameManager.Medal medal) {
		SetupTimeGoal(medal);
		SetupStarsGoal(medal);
		SetupScoreGoal(medal);
		SetupSpecialGoals(medal);
	}

	/// <summary>
	/// These nested serialisable classes group the scene references for each goal so they can be
	/// assigned in the inspector.
	/// </summary>
	[Serializable]
	public class MedalInfo {
		/// <summary>
		/// One layout per goal count, indexed from zero for a single goal.
		/// </summary>
		public List<GoalInfo> goalInfo;
		public TimeInfo timeGoal;
		public ScoreInfo scoreGoal;
		public List<Transform> starGoals;
		public SliderInfo sliderGoal;
		public GumInfo gumGoal;
		public ButtonInfo buttonGoal;
		public BalloonInfo balloonGoal;
	}

	[Serializable]
	public class TimeInfo {
		public Transform timeRoot;
		public UILabel timeLabel;
	}

	[Serializable]
	public class ScoreInfo {
		public Transform scoreRoot;
		public UILabel scoreLabel;
	}

	[Serializable]
	public class GoalInfo {
		public GameObject root;
		/// <summary>
		/// Slot positions filled in order by SetupPopup.
		/// </summary>
		public List<Vector2> positions;
	}

	[Serializable]
	public class SliderInfo {
		public Transform sliderRoot;
		public UILabel sliderLabel;
	}

	[Serializable]
	public class GumInfo {
		public Transform gumRoot;
		public UILabel gumLabel;
	}

	[Serializable]
	public class BalloonInfo {
		public Transform balloonRoot;
		public UILabel balloonLabel;
	}

	[Serializable]
	public class ButtonInfo {
		public Transform buttonRoot;
		public UILabel buttonLabel;
	}
}
