/*
 * Drives an end-screen medal whose mesh is shown only once its animator has left the Waiting
 * state. MoveIn resets it: it shows the mesh, picks a MedalFollow target when not in the main
 * menu, connects the spring joint, zeroes the anchor's motion and restarts from Waiting. Update
 * then keeps the medal on the follow target and feeds a direction to the animator. MoveOut lowers
 * the Active flag.
 */
using UnityEngine;

public class EndscreenMedal : MonoBehaviour {

	public Vector3 offset;
	public Transform gravityPoint;
	public Transform gravityAnchor;
	public Transform follow;
	public Animator medalAnimator;
	public SpringJoint2D springJoint;
	public Rigidbody2D springAnchor;
	public SkinnedMeshRenderer meshRenderer;

	private Vector3 medalDefaultPos;
	private Vector3 gravityOffset;
	private string waiting = "Waiting";
	
	void Update() {
		// Counts as waiting only while the base layer is in Waiting and not in a transition, so
		// the mesh reappears as soon as a transition begins.
		bool waiting = medalAnimator.GetCurrentAnimatorStateInfo(0).IsName(this.waiting) && !medalAnimator.IsInTransition(0);
		if (!waiting) {
			if (!meshRenderer.enabled) {
				meshRenderer.enabled = true;
			}
			if (follow) {
				// The rest point sits 0.7 units below the anchor, and DirX and DirY are the offset
				// from there to gravityPoint; an anchor at (0,0) and gravityPoint at (1,0) give
				// (1, 0.7).
				medalDefaultPos = gravityAnchor.position + new Vector3(0f, -0.7f, 0f);

				Vector3 dir = (gravityPoint.position) - (medalDefaultPos);

				medalAnimator.SetFloat("DirX", dir.x);
				medalAnimator.SetFloat("DirY", dir.y);

				medalAnimator.transform.position = follow.position + offset;
			}
		}
		else {
			if (meshRenderer.enabled) {
				meshRenderer.enabled = false;
			}
		}
	}

	public void MoveIn() {
		meshRenderer.enabled = true;
		meshRenderer.gameObject.layer = 13;

		if (medalAnimator && medalAnimator.gameObject.activeSelf) {
			medalAnimator.SetBool("Active", true);
		}

		if (!GameManager.Instance.inMainMenu) {
			MedalFollow m = GameObject.FindObjectOfType<MedalFollow>();
			GameObject medalFollow = m ? m.gameObject : null;
			if (medalFollow) {
				follow = medalFollow.transform;
			}
		}
		
		if (springJoint && !springJoint.connectedBody) {
			springJoint.connectedBody = springAnchor;
		}

		// The gravity point's offset from this object is captured so that the spring anchor can be
		// placed at the same relative spot.
		gravityOffset = gravityPoint.position - transform.position;

		medalAnimator.transform.position = (follow.position + offset);
		springAnchor.position = transform.position + (Vector3)gravityOffset;
		springAnchor.velocity = Vector3.zero;
		springAnchor.angularVelocity = 0f;

		medalAnimator.Play("Waiting");
	}

	public void MoveOut(bool removingCharacter) {

		if (removingCharacter) {
			meshRenderer.gameObject.layer = 18;
		}

		// Skips the flag when the animator is missing, inactive or not yet initialized.
		if (medalAnimator && medalAnimator.gameObject.activeSelf && medalAnimator.isInitialized) {
			medalAnimator.SetBool("Active", false);
		}
	}

}
