/*
 * Keeps a spike piece's drop shadows offset down-right of it, and switches which spike tips and
 * which shadow variant show for the piece's place in a spike row. SetType picks one of five
 * layouts. Update moves all four shadows whenever the piece rotates, in the editor as well as in
 * play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Spike : MonoBehaviour {
	public enum type {
		single,
		top,
		middle,
		bottom,
		disabled
	};
	public GameObject spikeLeft, spikeRight, spikeUp, spikeDown;
	public SpriteRenderer shadowSingle, shadowMiddle, shadowTop, shadowBottom;

	private Quaternion lastRotation;

	/// <summary>
	/// This runs only when the rotation has changed since the last frame. The offset is in world
	/// space, so the shadow stays down-right whichever way the spike turns.
	/// </summary>
	private void Update () {
		if (lastRotation != transform.rotation) {
			Vector3 pos = transform.position + new Vector3(0.05f, -0.05f, 0);
			shadowSingle.transform.position = pos;
			shadowMiddle.transform.position = pos;
			shadowTop.transform.position = pos;
			shadowBottom.transform.position = pos;
			lastRotation = transform.rotation;
		}
	}

	public void SetType (type newType) {
		if (newType == type.single) {
			gameObject.SetActive(true);
			spikeLeft.SetActive(true);
			spikeRight.SetActive(true);
			spikeUp.SetActive(true);
			spikeDown.SetActive(true);
		}
		else if (newType == type.top) {
			gameObject.SetActive(true);
			spikeLeft.SetActive(true);
			spikeRight.SetActive(true);
			spikeUp.SetActive(true);
			spikeDown.SetActive(false);
		}
		else if (newType == type.middle) {
			gameObject.SetActive(true);
			spikeLeft.SetActive(true);
			spikeRight.SetActive(true);
			spikeUp.SetActive(false);
			spikeDown.SetActive(false);
		}
		else if (newType == type.bottom) {
			gameObject.SetActive(true);
			spikeLeft.SetActive(true);
			spikeRight.SetActive(true);
			spikeUp.SetActive(false);
			spikeDown.SetActive(true);
		}
		else if (newType == type.disabled) {
			gameObject.SetActive(false);
		}

		// Exactly one shadow matches each non-disabled type; disabled turns all four off, for
		// example top shows the left, right and up tips and only shadowTop.
		shadowSingle.enabled = (newType == type.single);
		shadowMiddle.enabled = (newType == type.middle);
		shadowTop.enabled = (newType == type.top);
		shadowBottom.enabled = (newType == type.bottom);
	}
}
