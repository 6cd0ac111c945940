/*
 * Popup_WorldUnlocked
 */
 
using UnityEngine;

public class Popup_WorldUnlocked : MonoBehaviour {

	public UILabel worldNameLabel;
	public UITexture worldSprite;
	public ParticleSystem glowParticle;
	public ParticleSystem poffParticle;

	public EndscreenMedal endscreenMedal;

	// Helper
	private Popup popup;
	private EndScreenCamera endScreenCamera;
	private Texture currentTexture;
	
	void Start () {
		popup = gameObject.GetComponent<Popup>();
	}

	/// <summary>
	/// Frees the world texture that OnEnable loaded through Resources.
	/// </summary>
	void OnDisable () {
		if(currentTexture) Resources.UnloadAsset(currentTexture);
	}

	void OnEnable () {
		// The end-screen camera is looked up by object name each time the popup opens. It may be
		// absent, in which case OnClickGoThere skips it.
		GameObject endScreenCamera = GameObject.Find("EndScreenCamera");
		if(endScreenCamera != null) {
			this.endScreenCamera = endScreenCamera.GetComponent<EndScreenCamera>();
		}

		glowParticle.Stop();
		poffParticle.Stop();

		int world = GameManager.Instance.GetLastUnlockedWorld();
		GameManager.World currentWorld = GameManager.Instance.GetWorld(world);

		// Only a world index above 0 gets a name and image. The path is "WorldSprites/" plus the
		// world's sprite name plus the current quality string.
		if(world > 0) {
			worldNameLabel.text = Language.Get(currentWorld.worldID.ToUpper());

			string quality = QualityManager.Instance.quality;
			string path = "WorldSprites/"+currentWorld.worldSprite+quality;
			worldSprite.mainTexture = Resources.Load(path) as Texture;

			currentTexture = worldSprite.mainTexture;
		}
	}

	public void OnClickGoThere () {
		if(endScreenCamera) endScreenCamera.MoveOutCharacter();
		if(endscreenMedal) endscreenMedal.MoveOut(false);

		AdManager.Instance.HideBanner();
		glowParticle.Stop();
		poffParticle.Stop();

		popup.PopOut();

		// The flag is set before loading world select so that the next scene can see a world was
		// just unlocked.
		GameManager.Instance.worldUnlocked = true;
		GameManager.Instance.LoadWorldSelect();	
	}

	public void OnClickClose () {
		popup.PopOut();
	}
}
