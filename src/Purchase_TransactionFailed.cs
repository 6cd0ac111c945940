/*
 * Purchase_TransactionFailed
 */

using UnityEngine;

public class Purchase_TransactionFailed : MonoBehaviour {
	/**
	 * Labels
	 */
	public UILabel title;

	/**
	 * String id's
	 */
	private string restoreID = "PURCHASE_RESTOREFAILED";
	private string purchaseID = "PURCHASE_FAILED";

	/**
	 * Initialize popup and setup
	 */
	public void Initialize (bool restorePurchases) {
		// restorePurchases picks the restore-failed title; otherwise the purchase-failed title is
		// shown.
		if(restorePurchases) {
			title.text = Language.Get(restoreID);
		}else{
			title.text = Language.Get(purchaseID);
		}
	}
}
