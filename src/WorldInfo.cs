/*
 * WorldInfo
 * Notes: Object to handle collisions with its world collider
 */

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switches a world entry's child colliders and visuals on or off, depending on whether the entry
/// overlaps the scroll area.
/// </summary>
public class WorldInfo : MonoBehaviour {
	// Visual visualizer for stars collected/needed
	public UITexture icon;
	public GameObject playButton;
	public GameObject lockedRoot;
	public UILabel starsNeeded;
	public GameObject allStarsCollected;
	public GameObject allMedalsCollected;
	public CountUpFill countUpFill;
	public float worldProgress;

	private GameObject root;
	private BoxCollider visibilityCollider;
	private BoxCollider scrollCollider;
	private List<Collider> worldColliders = new List<Collider>();
	private bool active = true;

	void Start () {
		Collider[] allCollider = GetComponentsInChildren<Collider>();
		// Expects a child named "Root"; this is what gets hidden when the entry is out of view.
		root = transform.FindChild("Root").gameObject;

		// Find visibility collider and scroll colliders
		visibilityCollider = GetComponent<BoxCollider>();
		// The scroll area's collider sits on the grandparent; the visibility collider is this
		// object's own.
		scrollCollider = transform.parent.parent.GetComponent<BoxCollider>();

		// Put world colliders in a list
		foreach(Collider col in allCollider) {
			// The entry's own collider is left out, so it stays enabled for the overlap test.
			if(col.gameObject != gameObject) {
				worldColliders.Add(col);
			}
		}

		// Check colliders
		CheckColliders();
	}

	void Update () {
		CheckColliders();
	}

	private void CheckColliders () {
		// Checked every frame. Because active starts true, an entry that begins off-screen is
		// switched off on the first check.
		bool intersects = visibilityCollider.bounds.Intersects(scrollCollider.bounds);

		// Toggle enable/disable gameObjects
		if(intersects && !active) {
			SetCollidersEnabled(true);
		}else if(!intersects && active) {
			SetCollidersEnabled(false);
		}
	}

	private void SetCollidersEnabled (bool enabled) {
		for(int i=0;i<worldColliders.Count;i++) {
			worldColliders[i].enabled = enabled;
		}

		root.SetActive(enabled);
		active = enabled;

		// The progress count-up restarts each time the entry comes back into view.
		if(countUpFill && enabled) {
			countUpFill.CountUpToTarget(worldProgress);
		}
	}
}
