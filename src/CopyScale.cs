/*
 * Copies another transform's local scale onto this one on every physics step.
 */
using UnityEngine;

public class CopyScale : MonoBehaviour {

	public Transform targetScale;
	
	void FixedUpdate()
	{
		transform.localScale = targetScale.localScale;
	}
}
