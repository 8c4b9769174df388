/*
 * Plays this object's Animation when a press starts.
 */
using UnityEngine;

public class PlayAnimationClipOnTap : MonoBehaviour {
	
	private Animation tapAnimation;

	void Start () {
		tapAnimation = GetComponent<Animation>();
	}

	void OnPress(bool down) {
		if (down) {
			tapAnimation.Play();
		}
	}
}
