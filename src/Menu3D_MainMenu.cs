/*
 * Drives the main menu screen. Its buttons move the background to the world select or options
 * positions, start the premium purchase once the connection is verified, toggle the game service
 * sign-in and open the store review page. Every frame Update shows a quit popup on the back key,
 * matches the sign-in and sign-out buttons to the sign-in state, and raises the rate prompt while
 * the main menu is active and the game manager asks for it.
 */
using UnityEngine;

public class Menu3D_MainMenu : MonoBehaviour
{
	public Animator rateAnimator;

	BackgroundManager backgroundManager;

	public GameObject removeAdsButton;
	
	public GameObject googlePlusSignIn;
	public GameObject googlePlusSignOut;
		
	// Use this for initialization
	void Start ()
	{
		backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
		Messenger.AddListener<UIState>("UI Event", OnUIEvent);
		
		removeAdsButton.SetActive(!GameManager.Instance.premiumPurchased);
	}
	
	void OnDestroy ()
	{
		Messenger.RemoveListener<UIState>("UI Event", OnUIEvent);
	}
	
	void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			if ((UIManager.Instance.popupActive == false) && (backgroundManager.activePositionName == "MainMenu") && (backgroundManager.movingToTarget == false))
			{
				UIManager.Instance.PopIn("ReallyQuit");
			}
		}
		
		// Checked every frame, so exactly one of the two buttons is shown after any change of
		// sign-in state.
		googlePlusSignIn.SetActive(!GameServiceManager.Instance.IsSignedIn());
		googlePlusSignOut.SetActive(GameServiceManager.Instance.IsSignedIn());
		
		if ((GameManager.Instance.ShouldShowRateInMainMenu()) && (backgroundManager.activePositionName == "MainMenu"))
		{
			// Only ever sets the flag to true here; OnClickRate clears it.
			rateAnimator.SetBool("active", true);
		}
	}
	
	public void OnClickPlay()
	{
		backgroundManager.MoveToPosition("WorldSelect");
	}
	
	public void OnClickOptions()
	{
		backgroundManager.MoveToPosition("Options");
	}
	
	public void OnClickGooglePlus()
	{
		GameServiceManager.Instance.ToggleSignInStatus();
	}
	
	public void OnClickRemoveAds()
	{
		if (GameManager.Instance.isConnectionVerified())
		{
	    	string uniqueID = TransactionManager.Instance.uniqueID + "premium";
	    	TransactionManager.Instance.InitiatePurchase(uniqueID);
		}
		else
		{
		    UIManager.Instance.PopIn("CheckConnection");
		}
	}
	
	public void OnClickRate()
	{
		rateAnimator.SetBool("active", false);
		// Marks this version as rated before the review page opens.
		GameManager.Instance.hasRatedThisVersion = true;
		
		Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
	}
	
	void OnUIEvent(UIState purchaseState)
	{		
		// A destroyed component compares equal to null in Unity; OnDestroy removes this listener.
		if (this == null)
		{
			return;
		}
	    
	    if (purchaseState == UIState.BoughtPremium)
	    {
	        removeAdsButton.SetActive(false);
	    }
	}
}
