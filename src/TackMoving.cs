/*
 * In the editor, dragging the tack moves its target with it. In play, the tack follows the
 * target's position sampled at each physics step.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TackMoving : Tack {
	public Transform target;

	private Vector3 position;

	private void LateUpdate () {
		if (Application.isPlaying) {
			transform.position = position;
		}
		else {
			if (target) {
				target.position = transform.position;
			}
		}
	}

	private void FixedUpdate () {
		if (Application.isPlaying) {
			position = target.position;
		}
	}
}
