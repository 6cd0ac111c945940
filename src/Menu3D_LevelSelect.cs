/*
 * Builds the level select screen. Start clones fifteen regular and five bonus level buttons from
 * templates into their grids, collects every button's star sprites into one list, destroys the
 * templates and fills the buttons through RefreshLevelList. While the background sits at this
 * screen, Update pulses the collected stars one after another, waits three seconds and starts
 * again. A level click loads the level, opens a premium popup when it is time locked, or opens a
 * popup with the number of medals still missing. A premium purchase event hides the remove-ads
 * button.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3D_LevelSelect : MonoBehaviour
{
	[System.Serializable]
	public class StarTween
	{
		public TweenScale tweenScale;
		public UISprite sprite;
	}
	
	public UIGrid regularLevelGrid;
	public GameObject regularLevelButton;
	
	public UIGrid bonusLevelGrid;
	public GameObject bonusLevelButton;
	
	public GameObject removeAdsButton;
	
	public UILabel medalsCollectedLabel;
	public UILabel starsCollectedLabel;
	
	/// <summary>
	/// Star sprites of all buttons, regular buttons first and then bonus, in button order; Update
	/// walks it with currentStarTween.
	/// </summary>
	public List<StarTween> starTweens = new List<StarTween>();
	List<Button_LevelLoad> regularButtons = new List<Button_LevelLoad>();
	List<Button_LevelLoad> bonusButtons = new List<Button_LevelLoad>();
	
	int regularLevelNumber = 0;
	int bonusLevelNumber = 0;
	
	int currentStarTween = 0;
	
	string levelSelectPositionID = "LevelSelect";
	
	string collectedStarSprite = "Icon_CollectedStar";
	
	string levelLockedSound = "sfx_level_locked";
	
	/// <summary>
	/// Seconds until the next star step: 0.05 between stars and 3 between rounds.
	/// </summary>
	float delayBetweenPlay = 3f;
	
	BackgroundManager backgroundManager;
	
	Popup_CollectMedalToUnlock collectMedalPopup;
	
	void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Goes back only when no popup is open, this screen is the active position and the
			// background is not moving.
			if ((UIManager.Instance.popupActive == false) && (backgroundManager.activePositionName == levelSelectPositionID) && (backgroundManager.movingToTarget == false))
			{
				OnClickBack();
			}
		}
		
		if (backgroundManager.activePositionName == levelSelectPositionID)
		{
			if (delayBetweenPlay > 0)
			{
				delayBetweenPlay -= Time.deltaTime;
			}
			else
			{
				if (currentStarTween < starTweens.Count)
				{
					// Only stars showing the collected sprite pulse, but every entry advances the
					// index, so 60 entries take 3 seconds per sweep before the 3-second pause.
					if (starTweens[currentStarTween].sprite.spriteName == collectedStarSprite)
					{
						starTweens[currentStarTween].tweenScale.ResetToBeginning();
						starTweens[currentStarTween].tweenScale.PlayForward();
					}
					
					delayBetweenPlay = 0.05f;
					currentStarTween++;
				}
				else
				{
					delayBetweenPlay = 3f;
					currentStarTween = 0;
				}
			}			
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
		
	    Messenger.AddListener<UIState>("UI Event", OnUIEvent);
	    
	    removeAdsButton.SetActive(!GameManager.Instance.premiumPurchased);
		
		// Always fifteen regular buttons; RefreshLevelList hides those beyond the world's regular
		// level count.
		for (int i = 0; i < 15; i++)
		{
			GameObject levelButton = Instantiate(regularLevelButton) as GameObject;
			// Scale and position are reset after parenting so each clone sits in the grid at unit
			// scale.
			levelButton.transform.parent = regularLevelGrid.transform;
			levelButton.transform.localScale = Vector3.one;
			levelButton.transform.localPosition = Vector3.zero;
			
			Button_LevelLoad loadScript = levelButton.GetComponent<Button_LevelLoad>();
			
			//setup star tweens
			for (int j = 0; j < loadScript.stars.Count; j++)
			{
				StarTween tmpTween = new StarTween();
				
				tmpTween.tweenScale = loadScript.stars[j].GetComponent<TweenScale>();
				tmpTween.sprite = loadScript.stars[j];

				starTweens.Add(tmpTween);
			}
							
			regularButtons.Add(loadScript);
		}
		
		for (int i = 0; i < 5; i++)
		{
			GameObject levelButton = Instantiate(bonusLevelButton) as GameObject;
			levelButton.transform.parent = bonusLevelGrid.transform;
			levelButton.transform.localScale = Vector3.one;
			levelButton.transform.localPosition = Vector3.zero;
		
			Button_LevelLoad loadScript = levelButton.GetComponent<Button_LevelLoad>();
		
			//setup star tweens
			for (int j = 0; j < loadScript.stars.Count; j++)
			{
				StarTween tmpTween = new StarTween();
				
				tmpTween.tweenScale = loadScript.stars[j].GetComponent<TweenScale>();
				tmpTween.sprite = loadScript.stars[j];

				starTweens.Add(tmpTween);
			}
				
			bonusButtons.Add(loadScript);
		}
		
		// The templates are removed once cloned so they never show in the grids.
		Destroy(regularLevelButton);
		Destroy(bonusLevelButton);
			
		RefreshLevelList();
	}
	
	void OnDestroy ()
	{
		Messenger.RemoveListener<UIState>("UI Event", OnUIEvent);
	}
	
	public void RefreshLevelList()
	{
		GameManager.World activeWorld = GameManager.Instance.GetWorld();
		
		// With no active world the buttons keep their last state.
		if (activeWorld == null)
		{
			return;
		}
		
		// Levels hold regular levels first and bonus levels at the end: 18 levels with 3 bonus
		// give regular 0 to 14 and bonus 15 to 17.
		regularLevelNumber = (activeWorld.levels.Count - activeWorld.bonusLevelCount);
		bonusLevelNumber = activeWorld.bonusLevelCount;
		
		for (int i = 0; i < regularButtons.Count; i++)
		{
			if (i < regularLevelNumber)
			{
				string levelNumber = activeWorld.levels[i].levelNumber;
				string levelID = activeWorld.levels[i].levelID;
				bool bUnlocked = activeWorld.levels[i].unlocked;
				bool bHasMedal = activeWorld.levels[i].medal.hasMedal;
				bool bMedalCollected = activeWorld.levels[i].medalCollected;
				int stars = activeWorld.levels[i].collectedStars;
				
				regularButtons[i].gameObject.SetActive(true);
				regularButtons[i].SetupButton(bUnlocked, stars, bHasMedal, bMedalCollected, levelNumber, levelID);
			}
			else
			{
				regularButtons[i].gameObject.SetActive(false);
			}
		}
		
		for (int i = 0; i < bonusButtons.Count; i++)
		{
			if (i < bonusLevelNumber)
			{
				// Bonus button i maps to the level just after the regular ones, e.g. i = 0 with 15
				// regular levels reads level 15.
				int activeIndex = i + regularLevelNumber;
				string levelNumber = activeWorld.levels[activeIndex].levelNumber;
				string levelID = activeWorld.levels[activeIndex].levelID;
				bool bUnlocked = activeWorld.levels[activeIndex].unlocked;
				bool bHasMedal = activeWorld.levels[activeIndex].medal.hasMedal;
				bool bMedalCollected = activeWorld.levels[activeIndex].medalCollected;
				int stars = activeWorld.levels[activeIndex].collectedStars;
				
				int medalsNeeded = activeWorld.levels[activeIndex].medalsNeededToUnlock;
				
				bonusButtons[i].gameObject.SetActive(true);
				bonusButtons[i].SetupButton(bUnlocked, stars, bHasMedal, bMedalCollected, levelNumber, levelID, medalsNeeded);
			}
			else
			{
				bonusButtons[i].gameObject.SetActive(false);
			}
		}
		
		// Repositions after the buttons' active states change so the grids close the gaps.
		regularLevelGrid.repositionNow = true;
		regularLevelGrid.Reposition();
		
		bonusLevelGrid.repositionNow = true;
		bonusLevelGrid.Reposition();
		
		// Shows collected over total, e.g. "12/45".
		starsCollectedLabel.text = activeWorld.collectedStars + "/" + activeWorld.totalStars;
		medalsCollectedLabel.text = activeWorld.collectedMedals + "/" + activeWorld.totalMedals;
	}
	
	public void OnClickLevel(string levelID)
	{	
		if (GameManager.Instance.IsLevelUnlocked(levelID))
		{
			if (GameManager.Instance.IsLevelTimeUnlocked(levelID))
			{
				GameManager.Instance.currentLevelID = levelID;
				GameManager.Instance.LoadLevel();
			}
			else
			{
				// Stores the level ID for the premium popup to use.
				GameManager.Instance.unlockTimeLevelID = levelID;
				UIManager.Instance.PopIn("GetPremium");
			}
		}
		else
		{
			// The number of medals still missing, e.g. 10 needed with 7 collected gives 3.
			GameManager.Instance.bonusLevelClickedMedalsNeeded = GameManager.Instance.GetLevel(levelID).medalsNeededToUnlock - GameManager.Instance.GetMedalsCollected();
			UIManager.Instance.PopIn("CollectMedalToUnlock");
			DarkTonic.MasterAudio.MasterAudio.PlaySound(levelLockedSound);
		}
	}
	
	public void OnClickBack()
	{
		backgroundManager.MoveToPosition("WorldSelect");
	}
	
	public void OnClickRemoveAds()
	{
		if (GameManager.Instance.isConnectionVerified())
		{
	    	// The product ID is the transaction manager's unique ID with "premium" appended.
	    	string uniqueID = TransactionManager.Instance.uniqueID + "premium";
	    	TransactionManager.Instance.InitiatePurchase(uniqueID);
		}
		else
		{
		    UIManager.Instance.PopIn("CheckConnection");
		}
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
