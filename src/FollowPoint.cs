/*
 * Copies followPoint's world position onto this object every frame.
 */
using UnityEngine;

public class FollowPoint : MonoBehaviour {

	public Transform followPoint;

	void Update(){
		transform.position = followPoint.position;
	}
}
