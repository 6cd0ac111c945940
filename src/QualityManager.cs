/*
 * Picks high or low resolution once in Awake from screen height and GPU limits, stores the "_HD"
 * or "_SD" suffix in quality and backgroundQuality, and points each listed reference atlas at the
 * matching atlas loaded from Resources. GoToMainMenu reloads and GoToIngame unloads the main menu
 * atlas texture. A context menu command builds low-res atlas data by halving the high-res texture
 * and every sprite measurement.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Rendering Quality manager
 * Checks if current device supports highres graphics, and switches resolution if needed
 */

public class QualityManager : MonoBehaviour {

	public static QualityManager Instance { get; private set; }
	public string quality;
	public string backgroundQuality;

	public enum ResolutionType {
		High=0,
		Low=1
	}
	public ResolutionType currentResolution;

	[System.Serializable]
	public class AtlasSetting {
		public string name;
		public UIAtlas referenceAtlas;
	}
	public List<AtlasSetting> atlases;
	public bool forceHighRes = false;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad(this);

		// High resolution needs a screen height above 1280 and a GPU that passes both checks
		// below: 1536 with a 4096 max texture size and stencil support gives "_HD", while 720
		// gives "_SD".
		int maxScreensize = 1280;
		bool lowEndGpu = false;
		bool forceSDBackgrounds = false;

		// Check gpu size
		if(SystemInfo.maxTextureSize <= 2048) {
			// A max texture size of 2048 or less counts as low-end.
			lowEndGpu = true;
		}
		if(SystemInfo.supportsStencil == 0) {
			lowEndGpu = true;
		}

		// Determine if should be showing highres or not
		if(forceHighRes) {
			currentResolution = ResolutionType.High;
			quality = "_HD";
			backgroundQuality = "_HD";
		} else if(NGUITools.screenSize.y > maxScreensize && lowEndGpu == false) {
			currentResolution = ResolutionType.High;
			quality = "_HD";

			if(forceSDBackgrounds) {
				backgroundQuality = "_SD";
			} else {
				backgroundQuality = "_HD";
			}
		} else {
			currentResolution = ResolutionType.Low;
			quality = "_SD";
			backgroundQuality = "_SD";
		}

		// SetupAtlases picks files by the quality suffix, so quality must be set before this call.
		SetupAtlases(currentResolution == ResolutionType.High);
	}

	public void SetupAtlases(bool highres) {
		for(int i=0; i<atlases.Count; i++) {
			// For an atlas named "Buttons" with quality "_HD", this loads "Atlas/Buttons_HD".
			UIAtlas referenceObject = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + quality, typeof(UIAtlas));
			atlases[i].referenceAtlas.replacement = referenceObject;
			atlases[i].referenceAtlas.MarkAsChanged();
		}

		// Setup always ends with the main menu texture loaded.
		GoToMainMenu();
	}

	public void GoToMainMenu() {
		for(int i=0; i<atlases.Count; i++) {
			if(atlases[i].name == "MainMenu") {
				// Only an atlas named exactly "MainMenu" has its texture swapped.
				atlases[i].referenceAtlas.spriteMaterial.mainTexture = (Texture)Resources.Load("Atlas/MainMenu" + quality, typeof(Texture));
			}
		}
	}

	public void GoToIngame() {
		for(int i=0; i<atlases.Count; i++) {
			if(atlases[i].name == "MainMenu") {
				// The texture is unloaded and cleared, so GoToMainMenu must run before the menu is
				// shown again.
				Resources.UnloadAsset(atlases[i].referenceAtlas.spriteMaterial.mainTexture);
				atlases[i].referenceAtlas.spriteMaterial.mainTexture = null;
			}
		}
	}

	[ContextMenu("Setup Lowres Data")]
	public void SetupLowAtlasData() {
		for(int i=0; i<atlases.Count; i++) {
			UIAtlas lowObject = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + "_SD", typeof(UIAtlas));
			UIAtlas highObject = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + "_HD", typeof(UIAtlas));

			// Copies the high-res texture and halves it, so 2048x1024 becomes 1024x512, then saves
			// it as the "_SD" PNG under Resources/Atlas.
			Texture2D scaledLowresTexture = Instantiate(highObject.texture) as Texture2D;
			TextureScale.Bilinear(scaledLowresTexture, (int)(scaledLowresTexture.width * 0.5f), (int)(scaledLowresTexture.height * 0.5f));
			ES2.SaveImage(scaledLowresTexture, Application.dataPath + "/Resources/Atlas/" + atlases[i].name + "_SD.png");
			
			lowObject.pixelSize = 1;
			List<UISpriteData> newSpriteData = new List<UISpriteData>();
			
			for(int x=0; x<highObject.spriteList.Count; x++) {
				UISpriteData newSprite = new UISpriteData();
				newSprite.name = highObject.spriteList[x].name;
				// CeilToInt rounds halves up, so an odd width of 45 becomes 23.
				newSprite.width = Mathf.CeilToInt(highObject.spriteList[x].width * 0.5f);
				newSprite.height = Mathf.CeilToInt(highObject.spriteList[x].height * 0.5f);
				newSprite.x = Mathf.CeilToInt(highObject.spriteList[x].x * 0.5f);
				newSprite.y = Mathf.CeilToInt(highObject.spriteList[x].y * 0.5f);
				newSprite.borderBottom = Mathf.CeilToInt(highObject.spriteList[x].borderBottom * 0.5f);
				newSprite.borderLeft = Mathf.CeilToInt(highObject.spriteList[x].borderLeft * 0.5f);
				newSprite.borderRight = Mathf.CeilToInt(highObject.spriteList[x].borderRight * 0.5f);
				newSprite.borderTop = Mathf.CeilToInt(highObject.spriteList[x].borderTop * 0.5f);
				newSprite.paddingBottom = Mathf.CeilToInt(highObject.spriteList[x].paddingBottom * 0.5f);
				newSprite.paddingLeft = Mathf.CeilToInt(highObject.spriteList[x].paddingLeft * 0.5f);
				newSprite.paddingRight = Mathf.CeilToInt(highObject.spriteList[x].paddingRight * 0.5f);
				newSprite.paddingTop = Mathf.CeilToInt(highObject.spriteList[x].paddingTop * 0.5f);
				newSpriteData.Add(newSprite);
			}
			
			lowObject.spriteList.Clear();
			lowObject.spriteList = newSpriteData;
			lowObject.pixelSize = 2;
		}
	}
}
