/*
 * Purchase_InitiatingTransaction
 */
 
using UnityEngine;

/// <summary>
/// Waiting dialog shown while a purchase or restore is in progress.
/// </summary>
public class Purchase_InitiatingTransaction : MonoBehaviour {
	/**
	 * Labels
	 */
	public UILabel title;
	public UILabel description;

	/**
	 * Timeout
	 */
	public float timeOutTimer = 45.0f;
	private float timeLeft;
	private bool restorePurchases;

	/**
	 * String id's
	 */
	private string waitID = "PURCHASE_INITIATING_WAIT";
	private string purchaseID = "PURCHASE_INITIATING";
	private string restoreID = "PURCHASE_INITIATING_RESTORE";

	/**
	 * Setup description
	 */
	void OnEnable () {
		description.text = Language.Get(waitID);
		timeLeft = timeOutTimer;
	}

	/**
	 * Count down while shown, a store that never answers times out
	 */
	void Update () {
		if(timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			if(timeLeft <= 0) {
				TransactionManager.Instance.TimedOut(restorePurchases);
			}
		}
	}

	/**
	 * Initialize popup and setup
	 */
	public void Initialize (bool restorePurchases) {
		this.restorePurchases = restorePurchases;
		if(restorePurchases) {
			title.text = Language.Get(restoreID);
		}else{
			title.text = Language.Get(purchaseID);
		}
	}
}
