/*
 * Stores a 2D anchor offset set in the inspector; its Awake method is empty.
 */
using UnityEngine;

public class iPhoneXAnchorOffset : MonoBehaviour {

	public Vector2 anchorOffset;

	void Awake() {
	}
}
