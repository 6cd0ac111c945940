using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fills one entry per world with its lock state, star and medal progress and sprite, and opens
/// the level select for an unlocked world.
/// </summary>
public class Menu3D_WorldSelect : MonoBehaviour
{
	// One entry per world, in world order.
	public List<WorldInfo> worldInfos = new List<WorldInfo>();
	
	string worldSelectPositionID = "WorldSelect";
	
	string levelSelectPositionID = "LevelSelect";
	
	string mainMenuPositionID = "MainMenu";
	
	string worldSpritePath = "WorldSprites/";
	
	BackgroundManager backgroundManager;
	
	Menu3D_LevelSelect levelSelect;
	
	void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			if ((UIManager.Instance.popupActive == false) && (backgroundManager.activePositionName == worldSelectPositionID) && (backgroundManager.movingToTarget == false))
			{
				OnClickBack();
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
		
		levelSelect = FindObjectOfType<Menu3D_LevelSelect>();
		
	    Messenger.AddListener<UIState>("UI Event", OnUIEvent);
		
		RefreshWorldList();
	}
	
	void OnDestroy ()
	{
		Messenger.RemoveListener<UIState>("UI Event", OnUIEvent);
	}
	
	public void RefreshWorldList()
	{
		List<GameManager.World> worlds = GameManager.Instance.GetWorlds();
		
		// Worlds without an entry are not shown.
		for (int i = 0; i < worlds.Count && i < worldInfos.Count; i++)
		{
			GameManager.World world = worlds[i];
			WorldInfo worldInfo = worldInfos[i];
			
			worldInfo.playButton.SetActive(world.unlocked);
			worldInfo.lockedRoot.SetActive(!world.unlocked);
			worldInfo.starsNeeded.text = world.starsToUnlock.ToString();
			
			worldInfo.allStarsCollected.SetActive(world.collectedStars == world.totalStars);
			worldInfo.allMedalsCollected.SetActive((world.totalMedals > 0) && (world.collectedMedals == world.totalMedals));
			
			if (world.totalStars > 0)
			{
				worldInfo.worldProgress = (float)world.collectedStars / world.totalStars;
			}
			else
			{
				worldInfo.worldProgress = 0f;
			}
			
			// WorldInfo only counts the fill up when an entry scrolls into view, so entries
			// already in view are counted up here.
			if (worldInfo.countUpFill)
			{
				worldInfo.countUpFill.CountUpToTarget(worldInfo.worldProgress);
			}
			
			worldInfo.icon.mainTexture = Resources.Load(worldSpritePath + world.worldSprite + QualityManager.Instance.quality) as Texture;
		}
	}
	
	public void OnClickWorld(int worldIndex)
	{
		GameManager.World world = GameManager.Instance.GetWorld(worldIndex);
		
		if (world.unlocked)
		{
			GameManager.Instance.currentWorldID = world.worldID;
			levelSelect.RefreshLevelList();
			backgroundManager.MoveToPosition(levelSelectPositionID);
		}
	}
	
	public void OnClickBack()
	{
		backgroundManager.MoveToPosition(mainMenuPositionID);
	}
	
	void OnUIEvent(UIState purchaseState)
	{
		if (purchaseState == UIState.RefreshWorldSelect || purchaseState == UIState.UnlockedAllWorlds)
		{
			RefreshWorldList();
		}
	}
}
