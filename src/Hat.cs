/*
 * Attaches an animated hat to a head joint and lets the listed joints trail behind it with springy
 * lag. ScaleIn with a joint must come first: it records each follow joint's rest offset from the
 * root and starts the animator. Update then snaps the root to the head and eases each follow joint
 * toward its rest point. DestroyHat raises an animator flag, and HatAnimationEvent calls
 * ReadyForDestruction to remove the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hat : MonoBehaviour {

	[System.Serializable]
	public class FollowJoint {
		public Transform joint;
		public float speed;

		[HideInInspector]
		public Vector3 velocity;

		[HideInInspector]
		public Vector3 targetOffset;
	}

	public Renderer hatRenderer;
	public List <FollowJoint> followJoints;
	public Animator hatAnimator;
	public Transform rootJoint;

	private Transform headJoint;
	private bool initialized;

	void Update() {
		if (headJoint) {
			rootJoint.position = headJoint.position;
			rootJoint.up = headJoint.up;

			// While Hat In plays, the follow joints are left to the animation.
			if (!hatAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hat In")) {
				for (int i = 0; i < followJoints.Count; i++) {
					Vector3 lastPos = followJoints[i].joint.position;
					Vector3 target = rootJoint.position + followJoints[i].targetOffset;
					// Each joint lerps toward its rest point plus last frame's movement, which
					// gives overshoot; with speed 10 and a 0.02 second frame it closes 20% of the
					// gap.
					followJoints[i].joint.position = Vector3.Lerp(lastPos, target + followJoints[i].velocity, Time.deltaTime * followJoints[i].speed);
					followJoints[i].velocity = followJoints[i].joint.position - lastPos;
				}
			}
		}
	}
	
	void OnEnable() {
		// Re-enabling raises Active again, but only after the first ScaleIn.
		if (initialized) {
			hatAnimator.SetBool("Active", true);
		}
	}
	
	public void ScaleIn(Transform followJoint, LayerMask layerMask, int sortOrder) {
		headJoint = followJoint;
		transform.position = headJoint.position;
		hatRenderer.gameObject.layer = layerMask;
		hatRenderer.sortingOrder = sortOrder;

		for (int i = 0; i < followJoints.Count; i++) {
			followJoints[i].targetOffset = followJoints[i].joint.position - rootJoint.position;
			followJoints[i].velocity = Vector3.zero;
		}

		hatAnimator.Play("Waiting");
		hatAnimator.SetBool("Active", true);
		initialized = true;
	}

	public void ScaleIn() {
		hatAnimator.Play("Waiting");
		hatAnimator.SetBool("Active", true);
	}

	public void ScaleOut() {
		hatAnimator.SetBool("Active", false);
	}

	public void DestroyHat() {
		hatAnimator.SetBool("Destroy", true);
	}

	public void ReadyForDestruction() {
		Destroy(this.gameObject);
	}
}
