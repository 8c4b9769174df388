/*
 * In Awake, optionally forces the local position to a stored start value.
 */
using UnityEngine;

public class BakeSettings : MonoBehaviour 
{
	public bool setPosition;
	public Vector3 startPosition;

	void Awake()
	{
		if (setPosition)
		{
			transform.localPosition = startPosition;
		}
	}
}
