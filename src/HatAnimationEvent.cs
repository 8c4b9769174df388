/*
 * Forwards ReadyForDestruction to the linked hat, which destroys its own object.
 */
using UnityEngine;

public class HatAnimationEvent : MonoBehaviour {

	public Hat hat;

	public void ReadyForDestruction() {
		hat.ReadyForDestruction();
	}
}
