/*
 * Fades the materials of this object's SkinnedMeshRenderer and of two tongue renderers through a
 * "_Blend" shader float as the tongue runs out of length. Start sets the body materials to 10.
 * Each Update asks CordManager for the remaining length and the cord state. Within blendFrom and
 * in the update or stuck state, SetBlend maps the length onto both sets of materials; otherwise
 * FadeDown eases them back to body 10 and tongue 0. Restart or death messages snap them there at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterBlend : MonoBehaviour 
{
	public float blendFrom = 2.0f;
	public SpriteRenderer tongueCapBlend;
	public MeshRenderer tongueBlend;
	public Transform handleTransform;

	List<Material> blendMaterials = new List<Material>();
	List<Material> tongueMaterials = new List<Material>();

	private CordManager cordManager;

	string blendId = "_Blend";

	// Use this for initialization
	void Start () 
	{
		GameObject cordManagerObject = GameObject.Find ("_CordManager");
		if (cordManagerObject)
		{
			cordManager = cordManagerObject.GetComponent<CordManager>();
		}

		Messenger.AddListener<GameplayState>("Gameplay Event", new Callback<GameplayState>(OnGameEvent));

		// Renderer.materials returns per-renderer instances, so these edits stay on this body.
		Material[] mats = GetComponent<SkinnedMeshRenderer>().materials;

		for (int i = 0; i < mats.Length; i++)
		{
			blendMaterials.Add(mats[i]);
		}

		if (blendMaterials.Count != 0)
		{
			for (int i = 0; i < blendMaterials.Count; i++)
			{
				blendMaterials[i].SetFloat(blendId, 10.0f);
			}
		}

		// sharedMaterial edits change the material asset itself, so every renderer using it is
		// affected.
		tongueMaterials.Add (tongueBlend.sharedMaterial);
		tongueMaterials.Add (tongueCapBlend.sharedMaterial);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (blendMaterials.Count != 0 && cordManager)
		{
			float lengthLeft = cordManager.GetTongueLengthleft(handleTransform);
			CordManager.CordState state = cordManager.GetState(handleTransform);
			if (lengthLeft < blendFrom && state == CordManager.CordState.update)
			{
				SetBlend (lengthLeft);
			}
			else if (lengthLeft < blendFrom && state == CordManager.CordState.stuck)
			{
				SetBlend (lengthLeft);
			}
			else
			{
				FadeDown();
			}
		}
	}

	void SetBlend(float lengthLeft)
	{
		// Trace with blendFrom 2 and lengthLeft 1.1: body alpha 0.5 gives blend 5. Tongue alpha
		// InverseLerp(0, 0.5, 1.0) is 1, giving blend 0. At lengthLeft 0.35 the tongue blend
		// becomes 0.5 and the body blend 1.25.
		float alpha = Mathf.InverseLerp(0.0f, blendFrom, lengthLeft - 0.1f);

		float blend = Mathf.Lerp (0.0f, 10.0f, alpha);

		for (int i = 0; i < blendMaterials.Count; i++)
		{
			blendMaterials[i].SetFloat(blendId, blend);
		}

		alpha = Mathf.InverseLerp(0.0f, blendFrom * 0.25f, lengthLeft - 0.1f);

		blend = Mathf.Lerp (1.0f, 0.0f, alpha);
		for (int i = 0; i < tongueMaterials.Count; i++)
		{
			tongueMaterials[i].SetFloat(blendId, blend);
		}
	}

	void FadeDown()
	{
		for (int i = 0; i < blendMaterials.Count; i++)
		{
			float current = blendMaterials[i].GetFloat(blendId);
			// Body blend climbs 5 per second and stops once it reaches 10, possibly overshooting
			// by one step. Tongue blend falls 5 per second and is clamped at 0.
			if (current < 10.0f)
			{
				blendMaterials[i].SetFloat(blendId, current + Time.deltaTime * 5.0f);
			}
		}

		for (int i = 0; i < tongueMaterials.Count; i++)
		{
			float current = tongueMaterials[i].GetFloat(blendId);
			if (current > 0.0f)
			{
				tongueMaterials[i].SetFloat(blendId, current - Time.deltaTime * 5.0f);
			}
			else
			{
				tongueMaterials[i].SetFloat(blendId, 0.0f);
			}
		}
	}

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
		{
			return;
		}

		if (state == GameplayState.restart || state == GameplayState.died)
		{
			for (int i = 0; i < blendMaterials.Count; i++)
			{
				blendMaterials[i].SetFloat(blendId, 10.0f);
			}

			for (int i = 0; i < tongueMaterials.Count; i++)
			{
				tongueMaterials[i].SetFloat(blendId, 0.0f);
			}
		}
	}
}
