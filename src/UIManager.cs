/*
 * Manages one active menu and one active popup, each of which enters and leaves through its own
 * animation, and blocks input during these moves by disabling every UICamera. If something is
 * already showing when PushIn or PopIn is called, it is told to leave and the new ID is stored.
 * The MenuHasMoved and PopupHasPoped callbacks then record the new item or, after an exit, show
 * the stored one. BlockAll starts a three-second timer, and Update re-enables the cameras when it
 * runs out while no popup is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {

    #region Variables
    bool m_CamerasEnabled;

    public List<menuObject> menus;
    public List<popupObject> popups;
    public Animator popupFade;

    bool m_popupActive;

    bool menuMovingOut;
    /// <summary>
    /// IDs waiting for the current popup or menu to leave; empty when nothing is pending.
    /// </summary>
    string newPopup;
    string newMenu;
    /// <summary>
    /// Seconds left before Update force-unblocks input; BlockAll sets it to 3.
    /// </summary>
    float blockSafeTimer;
    #endregion

    #region Enumerators
    [System.Serializable]
    public class menuObject {
        /// <summary>
        /// Awake fills the ID and root from the component, which is why they are hidden in the
        /// inspector.
        /// </summary>
        [HideInInspector]
        public string menuID;
        [HideInInspector]
        public GameObject root;
        public Menu menu;
    }

    [System.Serializable]
    public class popupObject {
        [HideInInspector]
        public string popupID;
        [HideInInspector]
        public GameObject root;
        public Popup popup;
    }
    #endregion

    #region Properties
    public static UIManager Instance { get; private set; }
    public bool camerasEnabled {
        get { return m_CamerasEnabled;  }
        // Cameras destroyed since FindCameras ran are skipped. Cameras created later are left out
        // until FindCameras is called again.
        set {
            for (int i = 0; i < UICameras.Count; i++) {
                if (UICameras[i] != null) {
                    UICameras[i].enabled = value;
                }
            }
            m_CamerasEnabled = value;
        }
    }

    public bool popupActive {
        get {
            // Recomputed on every read from the local popup and the purchase popups, and requires
            // TransactionManager.Instance to be set.
            if (activePopup.popup != null || TransactionManager.Instance.popupActive) {
                m_popupActive = true;
            } else {
                m_popupActive = false;
            }
            return m_popupActive;
        }
        set { m_popupActive = value; }
    }
    #endregion

    #region Unity Methods
    List<UICamera> UICameras = new List<UICamera>();
    TransitionManager transitionManager;

    /// <summary>
    /// These start as placeholder objects rather than null, so their IDs can be compared before
    /// anything is shown. A null menu or popup field means nothing is active.
    /// </summary>
    menuObject activeMenu = new menuObject();
    popupObject activePopup = new popupObject();

    void Awake() {
        Instance = this;

        // The scene must contain a TransitionPanel object with a TransitionManager.
        transitionManager = GameObject.Find("TransitionPanel").GetComponent<TransitionManager>();
        FindCameras();
        // Every registered menu and popup starts hidden, with its ID copied from its component.
        for (int i = 0; i < menus.Count; i++) {
            menus[i].root = menus[i].menu.gameObject;
            menus[i].menuID = menus[i].menu.menuID;
            menus[i].root.SetActive(false);
        }

        for (int i = 0; i < popups.Count; i++) {
            popups[i].root = popups[i].popup.gameObject;
            popups[i].popupID = popups[i].popup.popupID;
            popups[i].root.SetActive(false);
        }
    }

    void Update() {
        // Counts down only while no popup is active and input is blocked. It uses scaled
        // deltaTime, so the countdown stalls while timeScale is zero.
        if (!popupActive && !camerasEnabled) {
            if (blockSafeTimer > 0) {
                blockSafeTimer -= Time.deltaTime;
            } else {
                Debug.Log("UIManager: Force Unblocked UI");
                UnblockAll();
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// A request for the current menu is ignored unless that menu is leaving. With no menu shown,
    /// the matching entry is enabled, input is blocked and its PushIn starts. Otherwise the current
    /// menu is pushed out and menuID waits in newMenu.
    /// </summary>
    public void PushIn(string menuID) {
        if (menuID == activeMenu.menuID && menuMovingOut == false) {
            return;
        }
        if (activeMenu.menu == null) { // No Active Menu
            for (int i = 0; i < menus.Count; i++) {
                if (menuID == menus[i].menuID) {
                    BlockAll();
                    menus[i].root.SetActive(true);
                    menus[i].menu.PushIn();
                }
            }
        } else {
            activeMenu.menu.PushOut();
            newMenu = menuID;
        }
    }

    /// <summary>
    /// Blocks input even when no menu is active, in which case only Update's timer restores it.
    /// </summary>
    public void PushOut() {
        BlockAll();
        if (activeMenu.menu != null) {
            menuMovingOut = true;
            activeMenu.menu.PushOut();
        }
    }

    /// <summary>
    /// Follows the same flow as PushIn, but for popups and without a leaving check, so a repeat of
    /// the active ID is always ignored.
    /// </summary>
    public void PopIn(string popupID) {
        if (popupID == activePopup.popupID) {
            return;
        }
        if (activePopup.popup == null) {
            for (int i = 0; i < popups.Count; i++) {
                if (popupID == popups[i].popupID) {
                    BlockAll();
                    popups[i].root.SetActive(true);
                    popups[i].popup.PopIn();
                }
            }
        } else {
            activePopup.popup.PopOut();
            newPopup = popupID;
        }
    }

    /// <summary>
    /// A menu calls this when its entry finishes; it unblocks input, records the menu as active and
    /// clears the pending ID.
    /// </summary>
    public void MenuHasMovedIn(Menu menu) {
        UnblockAll();
        activeMenu.menu = menu;
        activeMenu.root = menu.gameObject;
        activeMenu.menuID = menu.menuID;
        newMenu = string.Empty;
    }

    public void PopupHasPopedIn(Popup popup) {
        UnblockAll();
        activePopup.popup = popup;
        activePopup.root = popup.gameObject;
        activePopup.popupID = popup.popupID;
        newPopup = string.Empty;
    }

    /// <summary>
    /// A menu that isn't the active one is logged and ignored, which leaves any block to Update's
    /// timer. Otherwise the root is hidden and the pending menu is pushed in, so PushIn(B) over
    /// menu A plays as A out, then B in.
    /// </summary>
    public void MenuHasMovedOut(Menu menu) {
        if (activeMenu.menu == menu) {
            activeMenu.menuID = string.Empty;
            activeMenu.menu = null;
            activeMenu.root.SetActive(false);
            activeMenu.root = null;
            menuMovingOut = false;
        } else {
            Debug.Log("Something went wrong in UIManager: MenuHasMovedOut. Menu: " + menu.name);
            return;
        }
        UnblockAll();
        if (string.IsNullOrEmpty(newMenu) == false) {
            PushIn(newMenu);
        }
    }

    public void PopupHasPopedOut(Popup popup) {
        if (activePopup.popup == popup) {
            activePopup.popupID = string.Empty;
            activePopup.popup = null;
            activePopup.root.SetActive(false);
            activePopup.root = null;
        } else {
            Debug.Log("Something went wrong in UIManager: PopupHasPopedOut. Popup: " + popup.name);
            return;
        }
        UnblockAll();
        if (string.IsNullOrEmpty(newPopup) == false) {
            PopIn(newPopup);
        }
    }

    public void Transition(TransitionManager.TransitionType transition, GameplayManager manager) {
        transitionManager.Transition(transition, manager);
    }


    /// <summary>
    /// Each call restarts the three-second safety window.
    /// </summary>
    public void BlockAll() {
        blockSafeTimer = 3f;
        camerasEnabled = false;
    }

    public void UnblockAll() {
        blockSafeTimer = 0f;
        camerasEnabled = true;
    }
    #endregion

    #region Testing / making code easier
    /// <summary>
    /// Rebuilds the camera list from the UICameras that FindObjectsOfType returns, which excludes
    /// cameras on inactive objects.
    /// </summary>
    public void FindCameras() {
        UICameras.Clear();
        UICamera[] cameras = GameObject.FindObjectsOfType<UICamera>();
        foreach (UICamera cam in cameras) {
            UICameras.Add(cam);
        }
    }
    #endregion
}
