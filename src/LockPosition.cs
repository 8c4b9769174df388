/*
 * Pins this object to the world origin every frame.
 */
using UnityEngine;

public class LockPosition : MonoBehaviour {
	
	void Update () {
		transform.position = Vector3.zero;
	}
}
