/*
 * Runs in-app purchasing through Unibill and drives a small set of status popups for it. A public
 * call starts a purchase or a restore, shows the Initiating popup and hands off to Unibiller.
 * Unibill callbacks then swap in the Successful or Failed popup and, on success, unlock worlds or
 * set flags on GameManager and broadcast UI Events. Popups take turns: ActivatePopup closes the
 * current one and queues the next, Update waits out the closing animation, and DeactivatePopup
 * then starts the queued one. A shared fade animator stays on while any popup is shown or queued.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Unibill;

public class TransactionManager : MonoBehaviour {
    #region Variables
    public UIState purchaseState;
    public List<PurchasePopup> purchasePopups;
    public Animator fade;
    bool m_popupActive;

    PurchasePopup activePopup;
    /// <summary>
    /// Popup waiting for the active one to finish closing; DeactivatePopup promotes it and clears
    /// this field.
    /// </summary>
    PurchasePopup nextPopup;
    /// <summary>
    /// Prefix that item suffixes are appended to in order to build store item IDs, such as prefix +
    /// "premium" or prefix + "world3".
    /// </summary>
    public string uniqueID = "com.zalmevel.pullmytongue.";
    /// <summary>
    /// Realtime at which the closing popup gets deactivated; zero means nothing is pending.
    /// </summary>
    float deactivatePopupIn;
    #endregion

    #region Properties
    public static TransactionManager Instance { get; private set; }
    /// <summary>
    /// Recomputed from activePopup on every read, so a value given to the setter is overwritten by
    /// the next get.
    /// </summary>
    public bool popupActive {
        get {
            if (activePopup != null) {
                m_popupActive = true;
            } else {
                m_popupActive = false;
            }
            return m_popupActive;
        }
        set { m_popupActive = value; }
    }
    #endregion

    #region Enumerators
    [System.Serializable]
    public class PurchasePopup {
        public PopupType type;
        public GameObject root;
        public Animator animator;
        public Purchase_InitiatingTransaction initiateTransaction;
        public Purchase_TransactionSuccessful transactionSuccessful;
        public Purchase_TransactionFailed transactionFailed;
    }

    public enum PopupType {
        Initiating,
        Successful,
        Failed
    }
    #endregion

    #region Methods
    void Start() {
        Messenger.MarkAsPermanent("UI Event");

        Instance = this;

        // Without the inventory resource, the component disables itself before subscribing or
        // initialising Unibill. Instance is still set, but no purchase callbacks will arrive.
        if (Resources.Load("unibillInventory.json") == null) {
            Debug.LogError("You must define your purchasable inventory within the inventory editor!");
            this.gameObject.SetActive(false);
            return;
        }

        // Because the handlers are attached before Initialise, callbacks raised from
        // initialisation onward reach them.
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.onPurchaseDeferred += onDeferred;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.Initialise(null);

        for (int i = 0; i < purchasePopups.Count; i++) {
            purchasePopups[i].root.SetActive(false);
        }
    }

    void Update() {
        // Polls the deadline set by CloseActivePopup against unscaled realtime, so closing still
        // completes when Time.timeScale is zero.
        if (deactivatePopupIn != 0) {
            if (Time.realtimeSinceStartup >= deactivatePopupIn) {
                DeactivatePopup();
                deactivatePopupIn = 0;
            }
        }

        // Escape, which is also the Android back button, closes a Successful or Failed popup, but
        // not the Initiating one while a transaction is pending.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (activePopup != null) {
                if (activePopup.type != PopupType.Initiating) {
                    CloseActivePopup();
                }
            }
        }
    }

    /// <summary>
    /// The Initiating popup goes up before Unibill is called, so whichever result callback follows
    /// replaces it through ActivatePopup.
    /// </summary>
    public void InitiatePurchase(string itemID) {
        ActivatePopup(PopupType.Initiating);
        SetupInitializePopup(false);
        Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(itemID), string.Empty);
    }

    public void RestorePurchases() {
        ActivatePopup(PopupType.Initiating);
        SetupInitializePopup(true);
        Unibiller.restoreTransactions();
    }

    /// <summary>
    /// Requires an active popup. The delay is the length of the animator's current layer-0 state,
    /// read before active is cleared; for example, a 0.5 s state at realtime 10 deactivates at
    /// 10.5. UI cameras are unblocked immediately, not after the animation.
    /// </summary>
    public void CloseActivePopup() {
        deactivatePopupIn = activePopup.animator.GetCurrentAnimatorStateInfo(0).length + Time.realtimeSinceStartup;
        
        activePopup.animator.SetBool("active", false);
        UIManager.Instance.UnblockAll();
    }
    
    public UIState GetState() {
        return purchaseState;
    }

    /// <summary>
    /// Shows the Failed popup, set up for either purchase or restore mode.
    /// </summary>
    public void TimedOut(bool restorePurchases) {
        ActivatePopup(PopupType.Failed);
        SetupFailedPopup(restorePurchases);
    }
    #endregion

    #region Unibill Methods
    void onBillerReady(UnibillState state) {
    }

    /// <summary>
    /// A successful restore shows the Successful popup in restore mode with an empty item ID, then
    /// reapplies owned purchases through RestoreItems.
    /// </summary>
    void onTransactionsRestored(bool success) {
        if (success) {
            ActivatePopup(PopupType.Successful);
            SetupSuccessPopup(true, "");
            RestoreItems();
        } else {
            ActivatePopup(PopupType.Failed);
            SetupFailedPopup(true);
        }
    }

    /// <summary>
    /// Reapplies every owned purchase from Unibill's purchase counts.
    /// </summary>
    void RestoreItems() {
        int worldCount = GameManager.Instance.worlds.Count;

        bool hasUnlockedWorld = false;
        bool hasUnlockedAllWorlds = false;
        // World index i maps to suffix world(i+1), starting at i 1, so index 2 checks prefix +
        // "world3" and world 0 has no item. Worlds that are already unlocked are skipped and don't
        // set hasUnlockedWorld.
        for (int i = 1; i < worldCount; i++) {
            string world = uniqueID + "world" + (i + 1);
            if (Unibiller.GetPurchaseCount(world) >= 1) {
                if (!GameManager.Instance.worlds[i].unlocked) {
                    GameManager.Instance.UnlockWorld(i, false);
                    hasUnlockedWorld = true;
                }
            }
        }

        // The all-worlds item counts only when its purchase count is exactly one. It unlocks each
        // world, records the purchase flag and calls UnlockAllWorlds.
        if (Unibiller.GetPurchaseCount(uniqueID + "unlockallworlds") == 1) {
            for (int i = 0; i < GameManager.Instance.worlds.Count; i++) {
                GameManager.Instance.UnlockWorld(i, false);
            }
            GameManager.Instance.allWorldUnlockPurchased = true;
            GameManager.Instance.UnlockAllWorlds();
            hasUnlockedAllWorlds = true;
        }

        if (Unibiller.GetPurchaseCount(uniqueID + "premium") >= 1) {
            GameManager.Instance.premiumPurchased = true;
        }

        // Sends at most one UI event, and UnlockedAllWorlds takes precedence over
        // RefreshWorldSelect.
        if (hasUnlockedAllWorlds) {
            Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);
        } else if (hasUnlockedWorld) {
            Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);
        }

        // Premium alone is enough to mark a paying user, including premium that was set before
        // this call.
        if (hasUnlockedWorld || hasUnlockedAllWorlds || GameManager.Instance.premiumPurchased) {
            GameManager.Instance.payingUser = true;
        }
    }

    /// <summary>
    /// Any delivered item marks the user as paying. IDs are matched in this order: anything
    /// containing "solution", then premium, then unlock-all, then a single world. An ID that
    /// matches none changes only payingUser.
    /// </summary>
    void DeliverItem(string itemID) {
        GameManager.Instance.payingUser = true;
        int worldCount = GameManager.Instance.worlds.Count;

        if (itemID.Contains("solution")) {
            Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
            UIManager.Instance.PopIn("SolutionSteps");

            // Reads how many solutions this item adds from the currency's mapping, then logs that
            // amount as an int with the current level and world.
            VirtualCurrency solutionCurrency = Unibiller.biller.InventoryDatabase.getCurrency("solutions");
            decimal amountAdded = solutionCurrency.mappings[itemID];
            Analytics.CustomEvent("boughtSolutions", new Dictionary<string, object>
	            {
		            { "levelIndex", GameManager.Instance.GetCurrentLevelIndex() },
		            { "worldIndex", GameManager.Instance.GetCurrentWorldIndex() },
					{ "amount", (int)amountAdded }
	            });
        } else if (itemID == uniqueID + "premium") {
            GameManager.Instance.premiumPurchased = true;
            Messenger.Broadcast<UIState>("UI Event", UIState.BoughtPremium);

            Analytics.CustomEvent("boughtPremium", new Dictionary<string, object>
	            {
		            { "levelIndex", GameManager.Instance.GetCurrentLevelIndex() },
		            { "worldIndex", GameManager.Instance.GetCurrentWorldIndex() }
	            });
        } else if (itemID == uniqueID + "unlockallworlds") {
            // Unlock-all unlocks each world and also grants premium.
            for (int i = 0; i < GameManager.Instance.worlds.Count; i++) {
                GameManager.Instance.UnlockWorld(i, false);
            }
            GameManager.Instance.premiumPurchased = true;
            Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);

        } else {
            // Maps a world ID back to its index, so prefix + "world2" unlocks index 1. Return
            // stops at the first match.
            for (int i = 1; i < worldCount; i++) {
                string world = uniqueID + "world" + (i + 1);
                if (world == itemID) {
                    GameManager.Instance.UnlockWorld(i, false);
                    Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);
                    return;
                }
            }
        }


    }

    /// <summary>
    /// Shows and fills the Successful popup and plays the purchase sound before DeliverItem applies
    /// the item.
    /// </summary>
    void onPurchased (PurchaseEvent e) {
        Debug.Log ("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log ("Receipt: " + e.Receipt);
        Debug.Log (string.Format ("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount (e.PurchasedItem)));
        ActivatePopup(PopupType.Successful);
        MasterAudio.PlaySound("sfx_buy");
        SetupSuccessPopup(false, e.PurchasedItem.Id);
        DeliverItem(e.PurchasedItem.Id);
    }
    
    /// <summary>
    /// Shows the Failed popup without calling SetupFailedPopup, so it keeps whichever mode it was
    /// last set up with.
    /// </summary>
    void onCancelled(PurchasableItem item) {
        ActivatePopup(PopupType.Failed);
    }

    /// <summary>
    /// A deferred purchase only closes the current popup and unblocks the UI.
    /// </summary>
    void onDeferred(PurchasableItem item) {
        CloseActivePopup();
    }

    /// <summary>
    /// Reason is compared by its string form. When the store refuses to rebuy a non-consumable, the
    /// item is treated as owned: the success popup shows and the item is delivered again.
    /// </summary>
    void onFailed(PurchaseFailedEvent e) {
        if (e.Reason.ToString() == "CANNOT_REPURCHASE_NON_CONSUMABLE") {
            ActivatePopup(PopupType.Successful);
            SetupSuccessPopup(false, e.PurchasedItem.Id);
            DeliverItem(e.PurchasedItem.Id);
        } else {
            ActivatePopup(PopupType.Failed);
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Each Setup method configures every popup entry of the matching type, so duplicates of a type
    /// are all set up.
    /// </summary>
    void SetupInitializePopup(bool restorePurchases) {
        for (int i = 0; i < purchasePopups.Count; i++) {
            if (purchasePopups[i].type == PopupType.Initiating) {
                purchasePopups[i].initiateTransaction.Initialize(restorePurchases);
            }
        }
    }

    void SetupFailedPopup(bool restorePurchases) {
        for (int i = 0; i < purchasePopups.Count; i++) {
            if (purchasePopups[i].type == PopupType.Failed) {
                purchasePopups[i].transactionFailed.Initialize(restorePurchases);
            }
        }
    }

    void SetupSuccessPopup(bool restorePurchases, string itemID) {
        for (int i = 0; i < purchasePopups.Count; i++) {
            if (purchasePopups[i].type == PopupType.Successful) {
                purchasePopups[i].transactionSuccessful.Initialize(restorePurchases, itemID);
            }
        }
    }

    /// <summary>
    /// Turning the fade on always applies, but turning it off applies only when no popup is queued.
    /// So when DeactivatePopup calls SetFade(false) with a queued popup, the call is ignored and
    /// the fade stays up across the swap.
    /// </summary>
    void SetFade(bool active) {
        if (nextPopup == null && active == false) {
            fade.SetBool("active", active);
        } else if (active == true) {
            fade.SetBool("active", active);
        }
    }

    /// <summary>
    /// Hides and clears the closed popup, then promotes the queued one by setting its animator
    /// active. ActivatePopup has already enabled that popup's root at zero scale.
    /// </summary>
    void DeactivatePopup() {
        if (activePopup != null) {
            activePopup.root.SetActive(false);
            activePopup = null;
            SetFade(false);
            if (nextPopup != null) {
                activePopup = nextPopup;
                activePopup.animator.SetBool("active", true);
                nextPopup = null;
            }
        } else {
            Debug.Log("Couldn't close Transaction Popup");
        }
    }

    /// <summary>
    /// If a popup is showing, it starts closing and the requested type is queued in nextPopup;
    /// otherwise the request becomes active at once. If no entry has the type, nothing is shown.
    /// With several entries of one type, the last one wins.
    /// </summary>
    void ActivatePopup(PopupType type) {
        bool active = false;
        if (activePopup != null) {
            CloseActivePopup();
            active = true;
        }

        for (int i = 0; i < purchasePopups.Count; i++) {
            if (purchasePopups[i].type == type) {
                if (active == true) {
                    nextPopup = purchasePopups[i];
                } else {
                    activePopup = purchasePopups[i];
                }
            }
        }

        if (active == true) {
            if (nextPopup != null) {
                SetFade(true);
                nextPopup.root.SetActive(true);
                // The queued root is enabled but scaled to zero, so it stays invisible until
                // DeactivatePopup sets its animator active.
                nextPopup.root.transform.localScale = Vector3.zero;
            }
        } else {
            if (activePopup != null) {
                SetFade(true);
                activePopup.root.SetActive(true);
                activePopup.root.transform.localScale = Vector3.zero;
                activePopup.animator.SetBool("active", true);
            }
        }
    }
    #endregion
}
