/*
 * Marks the goal as collected when a live handle touches it, and puts it back in place on restart
 * or death. Start caches the starting parent and local position so Restart can reattach the object
 * after CordManager.MoveToEnd has moved it. The Animator's Collected bool is the only record of
 * collection; IsCollected reads it and ResetCollect clears it.
 */
using UnityEngine;

public class GoalObject : MonoBehaviour
{
	public BoxCollider2D steamCollider;

	Animator popcornAnimator;
	CordManager cordManager;
	Transform myTransform;
	CircleCollider2D exitCollider;
	Transform startParent;
	Vector3 startPos;

	string collectedId = "Collected";

    void Start()
    {
		cordManager = GameObject.Find ("_CordManager").GetComponent<CordManager> ();
		popcornAnimator = GetComponent<Animator> ();
		exitCollider = GetComponent<CircleCollider2D> ();
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);
		myTransform = transform;
		startParent = myTransform.parent;
		startPos = myTransform.localPosition;
    }

	void OnTriggerEnter2D (Collider2D col)
	{
		// Only handles whose death state is none count; a handle in any other death state passes
		// through without collecting.
		if (col.CompareTag ("Handle") && cordManager.GetHandleDeathState (col.transform) == CordManager.DeathType.none) {
			cordManager.MoveToEnd (myTransform, exitCollider, col.transform);
			popcornAnimator.SetBool (collectedId, true);
			steamCollider.enabled = false;
		}
	}

	public void Restart ()
	{
		popcornAnimator.SetBool ("Active", true);
		popcornAnimator.SetBool (collectedId, false);
		exitCollider.enabled = true;
		// Parent, scale, position and rotation are all reset, since MoveToEnd may have changed any
		// of them.
		myTransform.parent = startParent;
		myTransform.localScale = Vector3.one;
		myTransform.localPosition = startPos;
		myTransform.localRotation = Quaternion.identity;
		steamCollider.enabled = true;
	}

	void OnGameEvent (GameplayState state)
	{
		// A destroyed Unity object compares equal to null, so an event reaching a destroyed
		// component stops here.
		if (this == null) {
			return;
		}

		if (state == GameplayState.restart) {
			Restart ();
		} else if (state == GameplayState.died) {
			Restart ();
		}
	}

	public void ResetCollect ()
	{
		popcornAnimator.SetBool (collectedId, false);
	}

	public bool IsCollected ()
	{
		return popcornAnimator.GetBool (collectedId);
	}
}
