/*
 * Popup_GetPremium
 */

using UnityEngine;
using System;

public class Popup_GetPremium : MonoBehaviour {
	public UILabel title;
	public UILabel timeLabel;
	public UILabel videoButtonTitleLabel;
	public UILabel videoButtonLabel;
	public UILabel noVideosAvailableLabel;
	public UISprite videoButtonSprite;
	public BoxCollider videoButton;
	public UILabel premiumButtonLabel;
	public UISprite lockFill;
	public Animator waitingAnimator;
	public Animator showAdAnimator;

	/// <summary>
	/// Refreshed every frame from GameManager in UpdateTime.
	/// </summary>
	private DateTime unlockTimestamp;
	private DateTime timeNow;
	private string premiumID;
	/// <summary>
	/// Reward from AdManager, rescaled by SetupTimeButton into the unit the label shows: seconds,
	/// minutes or hours.
	/// </summary>
	private float videoReward;

	public Menu_EndScreen endScreen;
	private Popup popup;

	/// <summary>
	/// Localisation keys whose text contains the matching tag below, which is replaced with a
	/// number.
	/// </summary>
	private string timeHourID = "POPUP_GETPREMIUM_HOURS";
	private string timeMinuteID = "POPUP_GETPREMIUM_MINUTES";
	private string timeSecondID = "POPUP_GETPREMIUM_SECONDS";
	private string hourTag = "<HOURS>";
	private string minuteTag = "<MINUTES>";
	private string secondTag = "<SECONDS>";

	void Start () {
		popup = gameObject.GetComponent<Popup> ();

		// The listener is added once in Start and removed in OnDestroy.
		Messenger.AddListener<UIState>("UI Event", OnUIEvent);
	}

	void OnDestroy () {
		Messenger.RemoveListener<UIState>("UI Event", OnUIEvent);
	}

	/// <summary>
	/// Restarts the waiting animation every time the popup is shown. The title depends on whether
	/// the player is in the main menu.
	/// </summary>
	void OnEnable () {
		if(waitingAnimator) {
			waitingAnimator.SetBool("Waiting",true);
			waitingAnimator.Play("Waiting");
		}

		if(GameManager.Instance) {
			if(GameManager.Instance.inMainMenu) {
				title.text = Language.Get("POPUP_GETPREMIUM_MENUTITLE");
			}else{
				title.text = Language.Get("POPUP_GETPREMIUM_INGAMETITLE");
			}
		}

		if(AdManager.Instance && TransactionManager.Instance) {
			SetupTimeButton();

			// This product id is also the one passed to InitiatePurchase by OnClickBuy.
			premiumID = TransactionManager.Instance.uniqueID + "premium";

			// The price is filled in only once billing is initialised; before that the label keeps
			// whatever text it had.
			if(Unibiller.Initialised) {
				premiumButtonLabel.text = Unibiller.GetPurchasableItemById(premiumID).localizedPriceString;
			}
		}
	}
	
	void Update () {
		UpdateTime();
		SetupVideoButton();
	}

	void SetupVideoButton () {
		if(!AdManager.Instance) return;

		// Three states: a video is ready (white, clickable), an ad is playing (grey but still
		// enabled, ShowingAd animation on), or no video is available (button disabled and the
		// notice shown).
		if(AdManager.Instance.VideoAvailable() && !AdManager.Instance.ShowingRewardedAd()) {
			showAdAnimator.SetBool("ShowingAd",false);

			noVideosAvailableLabel.enabled = false;
			videoButton.enabled = true;
			videoButtonLabel.enabled = true;
			videoButtonTitleLabel.enabled = true;
			videoButtonSprite.color = Color.white;
		}else if(AdManager.Instance.ShowingRewardedAd()) {
			showAdAnimator.SetBool("ShowingAd",true);

			noVideosAvailableLabel.enabled = false;
			videoButton.enabled = true;
			videoButtonLabel.enabled = true;
			videoButtonTitleLabel.enabled = true;
			videoButtonSprite.color = Color.grey;
		}else{
			showAdAnimator.SetBool("ShowingAd",false);

			noVideosAvailableLabel.enabled = true;
			videoButton.enabled = false;
			videoButtonLabel.enabled = false;
			videoButtonTitleLabel.enabled = false;
			videoButtonSprite.color = Color.grey;
		}

		// Rebuilds the label when the raw reward differs from the stored value. That stored value
		// is already in the displayed unit, so the two match only in the minutes case.
		if(AdManager.Instance.GetRewardAmount() != videoReward) SetupTimeButton();
	}
	
	void SetupTimeButton () {
		// Set initial time
		videoReward = AdManager.Instance.GetRewardAmount();
		// The raw amount is in minutes. For example, 0.5 becomes "30" seconds, 30 stays "30"
		// minutes, and 120 becomes "2" hours.
		bool seconds = videoReward < 1.0f;
		bool minutes = videoReward >= 1.0f && videoReward < 60.0f;
		
		string timeText;
		
		if(seconds) {
			videoReward = videoReward * 60.0f;
			timeText = Language.Get(timeSecondID);
			timeText = timeText.Replace(secondTag,""+videoReward);
		}else if(minutes) {
			timeText = Language.Get(timeMinuteID);
			timeText = timeText.Replace(minuteTag,""+videoReward);
		}else{
			videoReward = videoReward / 60.0f;
			timeText = Language.Get(timeHourID);
			timeText = timeText.Replace(hourTag,""+videoReward);
		}

		videoButtonLabel.text = Language.Get("POPUP_GETPREMIUM_VIDEO_TIME");
		videoButtonLabel.text = videoButtonLabel.text.Replace("<TIME>",timeText);
	}

	void UpdateTime () {
		if(!GameManager.Instance) return;

		DateTime now = DateTime.UtcNow;
		unlockTimestamp = GameManager.Instance.GetCurrentUnlockTime();
		float initialWait = AdManager.Instance.GetWaitTime();

		// The fill treats GetWaitTime as hours. With a wait of 4 and 1 hour left,
		// InverseLerp(4,0,1) gives 0.75, so the lock fills as the unlock time nears.
		if(unlockTimestamp > now) {
			TimeSpan difference = unlockTimestamp-now;
			lockFill.fillAmount = Mathf.InverseLerp(initialWait,0.0f,(float)difference.TotalHours);

			int hours = (int)difference.TotalHours;
			int minutes = difference.Minutes;
			int seconds = difference.Seconds;

			string timeHours = Language.Get(timeHourID);
			string timeMinutes = Language.Get(timeMinuteID);
			string timeSeconds = Language.Get(timeSecondID);

			timeHours = timeHours.Replace(hourTag,hours.ToString());
			timeMinutes = timeMinutes.Replace(minuteTag,minutes.ToString());
			timeSeconds = timeSeconds.Replace(secondTag,seconds.ToString());

			// Examples: 2h 5m 30s shows hours and minutes, 2h 0m shows hours only, 0h 5m 30s shows
			// minutes and seconds, and 0h 0m 42s shows seconds only.
			if(hours > 0 && minutes != 0) {
				timeLabel.text = timeHours+" "+timeMinutes;
			}else if(hours > 0 && minutes == 0) {
				timeLabel.text = timeHours;
			}else if(minutes > 0) {
				timeLabel.text = timeMinutes+" "+timeSeconds;
			}else{
				timeLabel.text = timeSeconds;
			}
		}else{
			// Once the unlock time has passed, the waiting animation is switched off.
			if(waitingAnimator.GetBool("Waiting")) {
				waitingAnimator.SetBool("Waiting",false);
			}
		}
	}

	void OnUIEvent (UIState purchaseState) {
		// Unity's overloaded equality makes a destroyed component compare equal to null, so late
		// messages are ignored.
		if(this == null) return;

		if(purchaseState == UIState.BoughtPremium) {
			waitingAnimator.SetBool("Waiting",false);
		}
	}
	
	public void OnClickClose () {
		popup.PopOut();
	}
	
	public void OnClickBuy () {
		TransactionManager.Instance.InitiatePurchase(premiumID);
	}

	/// <summary>
	/// In the menu, the time-unlocked level loads only if it really is unlocked. In game, control
	/// goes to the end screen's next action.
	/// </summary>
	public void OnClickPlayNow () {
		popup.PopOut();
		if(GameManager.Instance.inMainMenu) {
			string levelId = GameManager.Instance.unlockTimeLevelID;

			if(GameManager.Instance.IsLevelTimeUnlocked(levelId)) {
				GameManager.Instance.currentLevelID = levelId;
				GameManager.Instance.LoadLevel();
			}
		}else{
			endScreen.OnClickNext();
		}
	}

	public void OnClickWatchVideo () {
		AdManager.Instance.PlayVideoAd(
			AdManager.RewardedVideoType.time
		);
	}
}
