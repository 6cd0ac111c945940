/*
 * Purchase_TransactionSuccesful
 */
 
using UnityEngine;

public class Purchase_TransactionSuccessful : MonoBehaviour {
	/**
	 * Labels
	 */
	public UILabel title;
	public UILabel description;
	
	/**
	 * String id's
	 */
	private string restoreSuccessfulID = "PURCHASE_SUCCESSFUL_RESTORE";
	private string restoreSuccessfulDescID = "PURCHASE_SUCCESSFUL_RESTORE_DESC";
	private string purchaseSuccessfulID = "PURCHASE_SUCCESSFUL_PURCHASE";
	private string solutionsID = "PURCHASE_SUCCESSFUL_SOLUTIONS";
	private string unlockedID = "PURCHASE_SUCCESSFUL_UNLOCKED";
	private string premiumID = "PURCHASE_SUCCESSFUL_REMOVEADS";
	private string allWorldsID = "PURCHASE_SUCCESSFUL_ALLWORLDSADS";
	
	/**
	 * Initialize popup and setup
	 */
	public void Initialize (bool restorePurchases, string itemID) {
		// A restore always shows the generic restore text, whatever the item.
		if(restorePurchases) {
			title.text = Language.Get(restoreSuccessfulID);
			description.text = Language.Get(restoreSuccessfulDescID);
		}else{
			title.text = Language.Get(purchaseSuccessfulID);
			// "unlockallworlds" is checked first because it also contains "world" and would
			// otherwise match the single-world branch.
			if(itemID.Contains("unlockallworlds")) {
				description.text = Language.Get(allWorldsID);
			}else if(itemID.Contains("world")) {
				// The world number is the id's last character, so an id ending in "3" shows "World
				// 3"; only one digit is read.
				string worldName = "World "+itemID.Substring(itemID.Length-1);
				description.text = Language.Get(unlockedID);
				description.text = description.text.Replace("<NAME>",worldName);
			}else if(itemID.Contains("premium")) {
				description.text = Language.Get(premiumID);
			}else{
				// Any other item is treated as a solution pack, and the text shows the whole
				// current balance rather than the amount just bought.
				string amount = Unibiller.GetCurrencyBalance("solutions")+"";
				description.text = Language.Get(solutionsID);
				description.text = description.text.Replace("<AMOUNT>",amount);
			}
		}
	}
}
