/*
 * Popup_CollectMedalToUnlock
 */

using UnityEngine;

/// <summary>
/// Shown on a tap on a locked bonus level: tells how many more medals unlock it.
/// </summary>
public class Popup_CollectMedalToUnlock : MonoBehaviour {
	public UILabel medalsNeededLabel;

	private Popup popup;

	void Start () {
		popup = gameObject.GetComponent<Popup>();
	}

	void OnEnable () {
		// The level select stores the medals still missing before it pops this in.
		medalsNeededLabel.text = GameManager.Instance.bonusLevelClickedMedalsNeeded.ToString();
	}

	public void OnClickClose () {
		popup.PopOut();
	}
}
