/*
 * Each FixedUpdate, and in Awake, pins targetTransform to this object, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConnectTransform : MonoBehaviour
{
	public Transform targetTransform;
	public bool keepOffset = false;

	Vector3 offset;

	void Awake()
	{
		if (keepOffset && targetTransform)
		{
			// With keepOffset, the target keeps the offset it had from this object in Awake.
			offset =  targetTransform.position - transform.position;
		}

		SetPos();
	}

	void FixedUpdate()
	{
		SetPos ();
	}

	void SetPos()
	{
		if (targetTransform)
		{
			targetTransform.position = transform.position;
		}

		if (keepOffset && targetTransform)
		{
			targetTransform.position = transform.position + offset;
		}
	}
}
