/*
 * Lets a handle that is being pulled back stick to a gum object, which then stretches a tongue
 * toward the handle and drags it with a spring until the hold breaks. Stick, called on trigger
 * exit, hands a follow rigidbody to CordManager.StickToGum and plays the scale tweens forward.
 * FixedUpdate calls FollowHandle each physics step while stuck, and otherwise shrinks the base
 * sprite back to full size. The hold ends on distance, angle or an exhausted tongue, the tweens
 * reverse, and FinishedTween hides the tongue once they end; restart and death events clear all of
 * this.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Gum : MonoBehaviour 
{
	public Transform baseSprite;
	public Transform root;
	public Transform sway1;
	public Transform sway2;
	public Transform sway3;
	public Transform tongueTop;
	public Transform handleFollowPoint;

	/// <summary>
	/// Spring and rigidbody on handleFollowPoint; the rigidbody is passed to CordManager.StickToGum
	/// when a handle sticks.
	/// </summary>
	SpringJoint2D handleFollowSpring;
	Rigidbody2D handleFollowRigidbody;

	/// <summary>
	/// Parent of root; its rotation aims the gum at the handle, and its scale shows the tongue at
	/// one or hides it at zero.
	/// </summary>
	Transform rotateRoot;
	bool stuck;
	Transform activeHandle;
	/// <summary>
	/// Rest local positions of the sway segments, restored each time a handle sticks.
	/// </summary>
	Vector3 sway1Start;
	Vector3 sway2Start;
	Vector3 sway3Start;
	/// <summary>
	/// Set on the first stick after a restart, so GameplayManager.UsedGum is called at most once
	/// per attempt.
	/// </summary>
	bool usedOnce;

	TweenScale[] tweenScales;
	CordManager cordManager;
	GameplayManager gameplayManager;

	string attachSound = "sfx_gum_attach";
	string detachSound = "sfx_gum_detach";

    // Use this for initialization
    void Start ()
    {
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);
		rotateRoot = root.parent;
		tweenScales = rotateRoot.GetComponentsInChildren<TweenScale> ();
		handleFollowSpring = handleFollowPoint.GetComponent<SpringJoint2D> ();
		handleFollowRigidbody = handleFollowPoint.GetComponent<Rigidbody2D> ();

		// Both managers are found by name; the component is fetched only if the object exists.
		GameObject cordObject = GameObject.Find ("_CordManager");
		if (cordObject) {	
			cordManager = cordObject.GetComponent<CordManager> ();
		}

		GameObject gameplayObject = GameObject.Find ("_GameplayManager");
		if (gameplayObject) {
			gameplayManager = gameplayObject.GetComponent<GameplayManager> ();
		}

		for (int i = 0; i < tweenScales.Length; i++) {
			tweenScales [i].ResetToBeginning ();
		}

		handleFollowPoint.gameObject.SetActive (false);

		sway1Start = sway1.localPosition;
		sway2Start = sway2.localPosition;
		sway3Start = sway3.localPosition;
    }

	void FixedUpdate ()
	{
		if (stuck) {
			// The handle's distance from the gum root and the angle between the gum's backward
			// axis and the tongue tip decide whether the hold breaks.
			float handleDistance = Vector2.Distance (activeHandle.position, root.position);
			float angleOffset = Vector3.Angle (-rotateRoot.right, tongueTop.position - root.position);

			CordManager.CordState state = cordManager.GetState(activeHandle);

			// Releases when the handle is more than 1.5 units away, less than 0.25 units away, or
			// more than 40 degrees off the gum's facing while the cord is not stuck; for example,
			// a handle 1.6 units away releases whatever the angle.
			if (handleDistance > 1.5f || handleDistance < 0.25f || (angleOffset > 40f && state != CordManager.CordState.stuck)) {
				stuck = false;
				for (int i = 0; i < tweenScales.Length; i++) {
					tweenScales [i].PlayReverse ();
				}
				SolutionManager.Instance.CustomInput (SolutionManager.SolutionStepType.GumLetGo);
				DarkTonic.MasterAudio.MasterAudio.PlaySound (detachSound);
			} else if (state == CordManager.CordState.stuck && cordManager.GetTongueLengthleft(activeHandle) <= 0) {
				//if the cord is stuck and the full length of the tongue is used then
				//we want to continue pulling the cord (let go of the object) in order to get it working again
				stuck = false;
				for (int i = 0; i < tweenScales.Length; i++) {
					tweenScales [i].PlayReverse ();
				}
				// Unlike the first branch, no GumLetGo step is reported to SolutionManager here.
				cordManager.SetState(CordManager.CordState.pullBack, activeHandle);
				DarkTonic.MasterAudio.MasterAudio.PlaySound (detachSound);
			} else {
				FollowHandle ();
			}
		} else {
			// While free, the base sprite eases back toward scale one, moving at most
			// Time.deltaTime per step and undoing the squash set in FollowHandle.
			Vector3 localScale = baseSprite.localScale;
			baseSprite.localScale = Vector3.MoveTowards (localScale, Vector3.one, Time.deltaTime);
		}
	}

	void FollowHandle ()
	{
		// Point the tongue pulls toward, from CordManager; its z is set to the gum's depth so the
		// distances and angles below are planar.
		Vector3 tongueEnd = cordManager.ReturnGumPullPoint (activeHandle);

		tongueEnd.z = root.position.z;

		// The tongue tip sits 0.1 units past the handle, on the side away from tongueEnd.
		Vector3 stickPoint = activeHandle.position - (tongueEnd - activeHandle.position).normalized * 0.1f;
		stickPoint.z = root.position.z;

		float tongueDist = Vector2.Distance (sway3.position, sway1.position);
		// Lerp clamps its t to 0..1. With sway1 and sway3 0.6 apart, tongueSize is Lerp(1, 0.2,
		// 0.5) = 0.6 and gumSize is Lerp(1, 0.9, 0.3) = 0.97; a tongue of 1.1 or longer bottoms
		// out at 0.2.
		float tongueSize = Mathf.Lerp (1f, 0.2f, tongueDist-0.1f);
		float gumSize = Mathf.Lerp (1f, 0.9f, tongueDist - 0.3f);

		Vector3 tongueScale = new Vector3 (tongueSize, tongueSize, tongueSize);
		Vector3 gumScale = new Vector3 (gumSize, gumSize, gumSize);

		sway2.localScale = tongueScale;
		baseSprite.localScale = gumScale;

		tongueTop.position = stickPoint;
		sway3.position = stickPoint;
		// sway2 sits 60% of the way from root to the tip, and sway1 sits 30% of the way from root
		// to sway2, which is 18% of the whole length, so the tongue curves between gum and tip.
		sway2.position = Vector3.Lerp (root.position, sway3.position, 0.6f);
		sway1.position = Vector3.Lerp (root.position, sway2.position, 0.3f);

		Vector3 dist = tongueEnd - rotateRoot.position;
		// Atan2 gives the direction from the gum to tongueEnd in degrees. The -90 and -180 offsets
		// align the tip and last segment with it, and the inner segments blend 20% and 50% back
		// toward the gum's own rotation.
		float angle = Mathf.Atan2 (dist.y, dist.x) * Mathf.Rad2Deg - 90f;
		tongueTop.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
		float angle2 = Mathf.Atan2 (dist.y, dist.x) * Mathf.Rad2Deg - 180f;
		sway3.rotation = Quaternion.AngleAxis (angle2, Vector3.forward);
		sway2.rotation = Quaternion.Lerp (sway3.rotation, rotateRoot.rotation, 0.2f);
		sway1.rotation = Quaternion.Lerp (sway3.rotation, rotateRoot.rotation, 0.5f);

		// An impulse of 10 * fixedDeltaTime toward tongueEnd is added only while the follow body's
		// angular velocity is below 0.5.
		if (handleFollowRigidbody.angularVelocity < 0.5f) {
			Vector2 followForce = (tongueEnd - activeHandle.position).normalized * Time.fixedDeltaTime * 10f;
			handleFollowRigidbody.AddForce (followForce, ForceMode2D.Impulse);
		}

		float tongueLengthLeft = cordManager.GetTongueLengthleft (activeHandle);
		// Spring frequency grows with the tongue left: 0 gives 0.1, 0.5 gives 1.55, and 1 or more
		// gives 3, since Lerp clamps.
		handleFollowSpring.frequency = Mathf.Lerp (0.1f, 3f, tongueLengthLeft);
	}

	void OnGameEvent (GameplayState state)
	{
		if (this == null) {
			return;
		}

		if (state == GameplayState.restart) {
			Restart ();
		} else if (state == GameplayState.died) {
			Restart ();
		}
	}

	void Restart ()
	{
		stuck = false;
		activeHandle = null;

		for (int i = 0; i < tweenScales.Length; i++) {
			tweenScales [i].ResetToBeginning ();
		}

		handleFollowPoint.gameObject.SetActive (false);
		usedOnce = false;
		// Hides the tongue at once instead of waiting for a reverse tween to reach FinishedTween.
		rotateRoot.localScale = Vector3.zero;
	}

	/// <summary>
	/// Sticking happens on exit, so a handle attaches only once it passes back out of the gum's
	/// trigger.
	/// </summary>
	void OnTriggerExit2D (Collider2D col)
	{
		Stick (col);
	}

	void Stick (Collider2D col)
	{
		if (col.CompareTag ("Handle")) {
			if (cordManager.GetState (col.transform) == CordManager.CordState.pullBack) {
				if (cordManager.GetHandleDeathState (col.transform) == CordManager.DeathType.none) {
					handleFollowPoint.gameObject.SetActive (true);
					stuck = true;
					activeHandle = col.transform;
					// The follow body starts at the handle with no velocity, so motion left over
					// from an earlier hold does not carry over.
					handleFollowRigidbody.position = activeHandle.position;
					handleFollowRigidbody.angularVelocity = 0f;
					handleFollowRigidbody.velocity = Vector2.zero;
					cordManager.StickToGum (handleFollowRigidbody, col.transform, transform.position);
					Vector3 dist = transform.position - activeHandle.position;
					float angle = Mathf.Atan2 (dist.y, dist.x) * Mathf.Rad2Deg;
					// Aims rotateRoot's right axis from the handle toward the gum, so its negative
					// right axis, used in the angle check in FixedUpdate, faces the handle.
					rotateRoot.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
					for (int i = 0; i < tweenScales.Length; i++) {
						tweenScales [i].PlayForward ();
					}
					rotateRoot.localScale = Vector3.one;
					sway1.localPosition = sway1Start;
					sway2.localPosition = sway2Start;
					sway3.localPosition = sway3Start;
					if (!usedOnce) {
						if (gameplayManager)
							gameplayManager.UsedGum ();
						usedOnce = true;
					}
					DarkTonic.MasterAudio.MasterAudio.PlaySound (attachSound);
					// Runs once right away so the tongue is posed in the same step it attaches.
					FollowHandle ();
				}
			}
		}
	}

	public void FinishedTween ()
	{
		// If a handle has stuck again before the tween ends, the tongue is left visible.
		if (!stuck) {
			if (rotateRoot) {
				rotateRoot.localScale = Vector3.zero;
				handleFollowPoint.gameObject.SetActive (false);
			}
		}
	}
}
