using UnityEngine;

[ExecuteInEditMode]
public class ConnectTransform : MonoBehaviour
{
	public Transform targetTransform;
	public bool keepOffset = false;

	Vector3 offset;

	void Awake()
	{
		if (keepOffset)
		{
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

		if (keepOffset)
		{
			targetTransform.position = transform.position + offset;
		}
	}
}
