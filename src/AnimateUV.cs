/*
 * Writes a UV offset into the _MainTex of one material on this object, or on an optional target,
 * every frame. Start picks the material once and Update applies UVOffset, so changes to that field
 * show on the next frame.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour
{
	public Vector2   UVOffset;
	public GameObject target;
	public bool      sharedMaterial;
	public int       materialIndex;

	Material    offsetMaterial;

	void Start()
	{
		GameObject targetObject = gameObject;
		if (target)
			targetObject = target;
		
		// Index 0 uses the single material property, and other indices read the materials array.
		// The shared path alters the asset itself, while the non-shared path gets a per-renderer
		// instance.
		if (materialIndex == 0)
		{
			
			if (sharedMaterial)
				offsetMaterial = targetObject.GetComponent<Renderer>().sharedMaterial;
			else
				offsetMaterial = targetObject.GetComponent<Renderer>().material;

			return;
		}

		if (sharedMaterial)
			offsetMaterial = targetObject.GetComponent<Renderer>().sharedMaterials[materialIndex];
		else
			offsetMaterial = targetObject.GetComponent<Renderer>().materials[materialIndex];
	}

	void Update()
	{
		if (offsetMaterial)
		{
			offsetMaterial.SetTextureOffset("_MainTex", UVOffset);
		}

	}
}
