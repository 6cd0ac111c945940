/*
 * Drives the options screen. Start copies the game manager's sound and music flags onto paired on
 * and off objects and shows the debug button when debug settings allow it. Each toggle flips its
 * flag and refreshes its pair. Other buttons open popups or game service lists, restore purchases
 * or open more games (both only after a connection check), and back returns to the main menu.
 */
using UnityEngine;

public class Menu3D_Options : MonoBehaviour
{
	public GameObject soundOn;
	public GameObject soundOff;
	public GameObject musicOn;
	public GameObject musicOff;

	public GameObject debugButton;

	BackgroundManager backgroundManager;
		
	// Use this for initialization
	void Start ()
	{
		backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
		
	    // Without a game manager the on and off objects keep the state set in the scene.
	    if (GameManager.Instance)
	    {
	    	soundOn.SetActive(GameManager.Instance.gameAudio);
	    	soundOff.SetActive(!GameManager.Instance.gameAudio);
	    	musicOn.SetActive(GameManager.Instance.gameMusic);
	    	musicOff.SetActive(!GameManager.Instance.gameMusic);
	    }
			    
		if (DebugSettings.Instance.showDebugSettingsButton)
		{
			debugButton.SetActive(true);
		}
		else
		{
			debugButton.SetActive(false);
		}
	}
	
	void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Goes back only when no popup is open, options is the active position and the
			// background is not moving.
			if ((UIManager.Instance.popupActive == false) && (backgroundManager.activePositionName == "Options") && (backgroundManager.movingToTarget == false))
			{
				OnClickBack();
			}
		}
	}
	
	public void OnClickSoundToggle()
	{
		SetSoundSetting(!GameManager.Instance.gameAudio);
	}
	
	public void OnClickMusicToggle()
	{
		SetMusicSetting(!GameManager.Instance.gameMusic);
	}
	
	public void OnClickLeaderboards()
	{
		GameServiceManager.Instance.OpenLeaderboard();
	}
	
	public void OnClickAchievements()
	{
		GameServiceManager.Instance.OpenAchievementList();
	}
	
	public void OnClickChangeLanguage()
	{
		UIManager.Instance.PopIn("ChangeLanguage");
	}
	
	public void OnClickRestorePurchases()
	{
		if (GameManager.Instance.isConnectionVerified())
		{
	    	TransactionManager.Instance.RestorePurchases();
		}
		else
		{
		    UIManager.Instance.PopIn("CheckConnection");
		}
	}
	
	public void OnClickDebugSettings()
	{	
		UIManager.Instance.PopIn("DebugMenu");
	}
	
	public void OnClickCredits()
	{		
		UIManager.Instance.PopIn("Credits");
	}
	
	public void OnClickMoreGames()
	{
		if (GameManager.Instance.isConnectionVerified())
		{
			NoodleNews.OpenMoreGames();
		}
		else
		{
		    UIManager.Instance.PopIn("CheckConnection");			
		}
	}
	
	public void OnClickBack()
	{
		backgroundManager.MoveToPosition("MainMenu");
	}
	
	/// <summary>
	/// Leaves exactly one object of the sound pair active, matching the new flag.
	/// </summary>
	void SetSoundSetting(bool active)
	{
		GameManager.Instance.gameAudio = active;
    	soundOn.SetActive(GameManager.Instance.gameAudio);
    	soundOff.SetActive(!GameManager.Instance.gameAudio);
	}
	
	void SetMusicSetting(bool active)
	{
		GameManager.Instance.gameMusic = active;
    	musicOn.SetActive(GameManager.Instance.gameMusic);
    	musicOff.SetActive(!GameManager.Instance.gameMusic);
	}
}
