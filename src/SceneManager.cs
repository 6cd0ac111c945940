using UnityEngine;

// Scene Manager
// Handles level switching and required pre- and post- load actions


public class SceneManager : MonoBehaviour {

	public Animator loadscreenAnimation;

	private enum LoadState {
		LoadLevel=0,
		LoadNextLevel=1,
		LoadWorldSelect=2,
		LoadLevelSelect=3,
		LoadIntro=4,
	}
	private LoadState loadState;
	private string loadWorldID;
	private string loadLevelID;
	
	private GameObject levelBackground;
	private GameObject menuBackground;
	private GameObject introRoot;

	private BackgroundManager backgroundManager;

	// Use this for initialization
	void Start () {
		menuBackground = GameObject.Find("MenuBackground");
	}

	/// <summary>
	/// Blocks input, records the target world and level, and starts the load screen. The scene
	/// switch itself happens in StartLoading.
	/// </summary>
	public void LoadLevel(string worldID, string levelID) {
		UIManager.Instance.BlockAll();
		loadState = LoadState.LoadLevel;
		loadWorldID = worldID;
		loadLevelID = levelID;
		PushInLoadScreen();
	}

	public void LoadIntro(string worldID, string levelID) {
		UIManager.Instance.BlockAll();
		loadState = LoadState.LoadIntro;
		loadWorldID = worldID;
		loadLevelID = levelID;
		PushInLoadScreen();
	}

	/// <summary>
	/// Reuses the world and level that LoadIntro stored.
	/// </summary>
	public void IntroComplete() {
		MusicManager.Instance.SwitchToIngame();
		LoadLevel(loadWorldID, loadLevelID);
	}

	/// <summary>
	/// Unlike the other entry points, this one skips BlockAll and the load screen and switches
	/// scenes immediately.
	/// </summary>
	public void LoadNextLevel(string levelID) {
		loadState = LoadState.LoadNextLevel;
		loadLevelID = levelID;
		StartLoading();
	}

	public void LoadWorldSelect() {
		UIManager.Instance.BlockAll();
		loadState = LoadState.LoadWorldSelect;
		PushInLoadScreen();
	}

	public void LoadLevelSelect() {
		UIManager.Instance.BlockAll();
		loadState = LoadState.LoadLevelSelect;
		PushInLoadScreen();
	}

	/// <summary>
	/// Branches on loadState, which the calling entry point must set first.
	/// </summary>
	public void StartLoading() {
		// Clear everything up
		SolutionManager.Instance.Restart();
		PoolManager.Instance.ResetAll();
		GameManager.Instance.currentLevelRestarts = 0;
		
		// Get current quality level to load correct resources
		string usedQuality = QualityManager.Instance.quality;
		string usedBackgroundQuality = QualityManager.Instance.backgroundQuality;
		
		if(loadState == LoadState.LoadLevel) {
			// Remove old background scene
			Destroy(menuBackground);
			Destroy(introRoot);
			Destroy(GameObject.Find("_GameplayManager"));

			// Load levels using additive method
			// First load level, which is required to load first (since it loads the player etc.)
			Application.LoadLevel(loadLevelID);
			
			// Load everything else additively
			Application.LoadLevelAdditive(loadWorldID + usedBackgroundQuality);
			Application.LoadLevelAdditive("Gameplay");

			UIManager.Instance.FindCameras();
			UIManager.Instance.PushOut();
			MusicManager.Instance.SwitchToIngame();
			// Drops the menu texture, since the level scenes do not use it.
			QualityManager.Instance.GoToIngame();

			ScenesLoaded();
		} else if(loadState == LoadState.LoadNextLevel) {
			// Remove level/gameplay scene
			Destroy(GameObject.Find("_GameplayManager"));
			
			// Load levels using additive method
			// Load gameplay after level, since it can take a different amount of objects that need to be setup
			Application.LoadLevel(loadLevelID); // Non additive, load actual data
			Application.LoadLevelAdditive("Gameplay");
			
			UIManager.Instance.PushIn("Ingame");
		} else if(loadState == LoadState.LoadLevelSelect || loadState == LoadState.LoadWorldSelect) {
			// Remove level/world background and gameplay scene
			Destroy(levelBackground);
			Destroy(GameObject.Find("_GameplayManager"));
			
			// Load level select as level
			// Don't need to load any other data when going back, just use the current loaded backgrounds
			Application.LoadLevel("Menu"); // No additive, need to load backgrounds etc.
			
			UIManager.Instance.FindCameras();
			MusicManager.Instance.SwitchToMenu();
			
			// Restores the menu texture that was unloaded when entering a level or the intro.
			QualityManager.Instance.GoToMainMenu();

			ScenesLoaded();
			UIManager.Instance.PushOut();
		} else if(loadState == LoadState.LoadIntro) {
			// Remove little menu scene
			MusicManager.Instance.SwitchToIntro();
			Destroy(menuBackground);
			Destroy(GameObject.Find("_GameplayManager"));
			
			Application.LoadLevel("Intro" + usedQuality);
			introRoot = GameObject.Find("Intro");
			UIManager.Instance.PushOut();
			QualityManager.Instance.GoToIngame();

			ScenesLoaded();
		}

		// Runs after every branch so handlers left from the replaced scenes are cleared.
		Messenger.Cleanup();
	}

	/// <summary>
	/// Looks up the background objects by name in the scenes that have just loaded. It then
	/// teleports the menu background to the screen that matches the load.
	/// </summary>
	public void LoadCompleted() {
		if(loadState == LoadState.LoadLevel) {
			levelBackground = GameObject.Find("LevelBackground");
			UIManager.Instance.PushIn("Ingame");
		} else if(loadState == LoadState.LoadWorldSelect) {
			menuBackground = GameObject.Find("MenuBackground");
			backgroundManager = menuBackground.transform.FindChild("_BackgroundManager").GetComponent<BackgroundManager>();
			backgroundManager.TeleportToPosition("WorldSelect");
		} else if(loadState == LoadState.LoadLevelSelect) {
			menuBackground = GameObject.Find("MenuBackground");
			backgroundManager = menuBackground.transform.FindChild("_BackgroundManager").GetComponent<BackgroundManager>();
			backgroundManager.TeleportToPosition("LevelSelect");
		}

		// Releases the input block set by LoadLevel, LoadIntro, LoadWorldSelect or
		// LoadLevelSelect.
		UIManager.Instance.UnblockAll();
	}

	private void ScenesLoaded() {
		PushOutLoadScreen();
	}

	/// <summary>
	/// Music fades while the animator shows the load screen through its "active" flag.
	/// </summary>
	private void PushInLoadScreen() {
		MusicManager.Instance.FadeOutAll();
		
		// Setup loadscreen animation
		loadscreenAnimation.SetBool("active", true);
	}

	private void PushOutLoadScreen() {
		loadscreenAnimation.SetBool("active", false);
	}
}
