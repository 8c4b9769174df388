/*
 * Pushes the UVOffset field into a material's main texture offset each frame, on the target object
 * or else this one.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour 
{
	public Vector2 UVOffset;
	public GameObject target;
	public bool sharedMaterial;
	public int materialIndex;

	Material offsetMaterial;

	void Start()
	{
		GameObject refGameObject = gameObject;

		if (target)
		{
			refGameObject = target;
		}

		// Index 0 takes the renderer's primary material and other indices pick from its array;
		// non-shared access gives this renderer its own material instance, while shared access
		// changes every user of that material.
		if (materialIndex != 0)
		{
			if (sharedMaterial)
				offsetMaterial = refGameObject.GetComponent<Renderer>().sharedMaterials[materialIndex];
			else
				offsetMaterial = refGameObject.GetComponent<Renderer>().materials[materialIndex];
		}
		else 
		{
			if (sharedMaterial)
				offsetMaterial = refGameObject.GetComponent<Renderer>().sharedMaterial;
			else
				offsetMaterial = refGameObject.GetComponent<Renderer>().material;
		}
	}
	
	void Update () 
	{
		if (offsetMaterial)
		{
			offsetMaterial.SetTextureOffset("_MainTex", UVOffset);
		}
	}
}
