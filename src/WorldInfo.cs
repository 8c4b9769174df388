/*
 * Shows a world-selection tile only while its own box collider overlaps the scroll area's box
 * collider, two levels up the hierarchy. Start gathers every child collider except the tile's own,
 * and each frame CheckColliders compares the bounds. SetCollidersEnabled runs at Start and then only
 * when visibility flips: it toggles those colliders and the "Root" child, restarts the progress fill
 * and loads the icon from Resources on show, and on hide clears and unloads the icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldInfo : MonoBehaviour
{
	public UITexture icon;
	public GameObject playButton;
	public GameObject lockedRoot;
	public UILabel starsNeeded;
	public GameObject allStarsCollected;
	public GameObject allMedalsCollected;
	public CountUpFill countUpFill;
	public float worldProgress;
	public string iconTextureName;
	
	GameObject root;
	
	BoxCollider visibilityCollider;
	BoxCollider scrollCollider;
	
	List<Collider> worldColliders = new List<Collider>();

	/// <summary>
	/// Whether the tile is shown; Start sets it by showing or hiding the tile as it begins.
	/// </summary>
	bool active = true;
	
	void Start()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		root = transform.Find("Root").gameObject;
		visibilityCollider = GetComponent<BoxCollider>();
		// The scroll area must be the grandparent's BoxCollider. Visibility is an overlap of
		// world-space bounds, so a tile that is only partly in view still counts as visible.
		scrollCollider = transform.parent.parent.GetComponent<BoxCollider>();
		
		foreach (Collider collider in colliders)
		{
			// The tile's own collider is skipped so it keeps working as the visibility probe while
			// everything else is switched off.
			if (collider.gameObject != this.gameObject)
			{
				worldColliders.Add(collider);
			}
		}
		SetCollidersEnabled(visibilityCollider.bounds.Intersects(scrollCollider.bounds));
	}
	
	
	void Update()
	{
		CheckColliders();
	}
	
	
	void CheckColliders()
	{
		bool visible = visibilityCollider.bounds.Intersects(scrollCollider.bounds);
		if (visible && !active)
		{
			SetCollidersEnabled(true);
		}
		else if (!visible && active)
		{
			SetCollidersEnabled(false);
		}
	}
	
	
	void SetCollidersEnabled(bool enabled)
	{
		for (int i = 0; i < worldColliders.Count; i++)
		{
			worldColliders[i].enabled = enabled;
		}
		
		root.SetActive(enabled);
		active = enabled;
		if (countUpFill && enabled)
		{
			countUpFill.CountUpToTarget(worldProgress);
		}
		
		if (enabled)
		{
			if (icon && !string.IsNullOrEmpty(iconTextureName))
			{
				icon.mainTexture = Resources.Load(iconTextureName) as Texture;
			}
		}
		else if (icon)
		{
			// The texture is detached from the widget before it is unloaded.
			Texture2D tex = (Texture2D)icon.mainTexture;
			if (tex)
			{
				icon.mainTexture = null;
				Resources.UnloadAsset(tex);
			}
		}
	}
}
