/*
 * Popup_ReallyQuit
 */

using UnityEngine;

/// <summary>
/// Quit confirmation: staying only pops the popup out, while leaving calls Application.Quit without
/// closing the popup first.
/// </summary>
public class Popup_ReallyQuit : MonoBehaviour {
	private Popup popup;

	void Start () {
		popup = gameObject.GetComponent<Popup>();
	}

	public void ClickedStay () {
		popup.PopOut();
	}

	public void ClickedLeave () {
		Application.Quit();
	}
}
