/*
 * Holds this object's world rotation fixed every frame, in edit mode too, at its Awake value or at
 * identity.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LockRotation : MonoBehaviour 
{
	public bool setToZero;
	Quaternion rotation;

	void Awake ()
	{
		if (!setToZero) {
			rotation = transform.rotation;
		} else {
			rotation = Quaternion.identity;
		}
	}

	void Update () 
	{
		transform.rotation = rotation;
	}
}
