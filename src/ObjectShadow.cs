/*
 * Keeps a translucent black shadow sprite a small distance below a target, optionally copying the
 * target's rotation and local scale each frame.
 */
using UnityEngine;

public class ObjectShadow : MonoBehaviour 
{
	public Transform target;
	public bool connectRotation;
	public bool connectScale;
	public float offsetPercentage = 1f;

	Vector3 offset;
	SpriteRenderer sprite;

	void Start ()
	{
		offset = new Vector3 (0, -0.07f * offsetPercentage, 0);
		Vector3 pos = transform.position + offset;
		transform.position = pos;
		sprite = GetComponent<SpriteRenderer> ();
		if (sprite) {
			sprite.color = new Color (0, 0, 0, 0.196f);
		}
	}

	void Update () 
	{
		if (target) {
			// The offset is multiplied by this object's world scale, so a shadow at scale 2 sits
			// 0.14 * offsetPercentage below the target.
			Vector3 pos = target.transform.position + Vector3.Scale (offset, transform.lossyScale);
			transform.position = pos;

			if (connectRotation) {
				transform.rotation = target.transform.rotation;
			}

			if (connectScale) {
				transform.localScale = target.transform.localScale;
			}
		}
	}
}
