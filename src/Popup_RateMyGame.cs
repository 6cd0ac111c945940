/*
 * Handles the three answers to a rate-the-game prompt. Later pushes GameManager's rateTime 24
 * hours ahead. No thanks and rate now set hasRatedThisVersion, and rate now also opens the Play
 * Store review page.
 */
using UnityEngine;

public class Popup_RateMyGame : MonoBehaviour {
	private Popup popup;

	// Use this for initialization
	void Start () {
		popup = gameObject.GetComponent<Popup>();
	}

	public void OnClickLater () {
		GameManager.Instance.rateTime = System.DateTime.UtcNow.AddHours(24);
		popup.PopOut();
	}

	public void OnClickNoThanks () {
		GameManager.Instance.hasRatedThisVersion = true;
		popup.PopOut();
	}

	public void OnClickRateNow () {
		GameManager.Instance.hasRatedThisVersion = true;
		Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
		popup.PopOut();
	}
}
