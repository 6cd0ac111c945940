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
	}

	/**
	 * Initialize popup and setup
	 */
	public void Initialize (bool restorePurchases) {
		if(restorePurchases) {
			title.text = Language.Get(restoreID);
		}else{
			title.text = Language.Get(purchaseID);
		}
	}
}
