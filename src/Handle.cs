/*
 * Turns touches on this handle into cord states on CordManager. Update starts a drag when a touch
 * lands on the handle's collider, recording the finger id and setting the update state. While that
 * finger stays down it does nothing; once the finger is gone it sets pullBack or waiting depending
 * on tongue length. The local moving flag also clears when the cord returns to waiting, and on
 * restart, death or reaching the goal.
 */
using UnityEngine;

public class Handle : MonoBehaviour 
{
	public float cordLength = 10f;

	bool moving;
	int activeFingerID;
	Collider2D handleCollider;
	CordManager cordManager;
	GameplayManager gameplayManager;

	void Start () 
	{
		cordManager = GameObject.Find ("_CordManager").GetComponent<CordManager> ();
		gameplayManager = GameObject.Find ("_GameplayManager").GetComponent<GameplayManager> ();
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);
		handleCollider = GetComponent<Collider2D> ();
	}

	void Update () 
	{
		if (UIManager.Instance.popupActive) {
			return;
		}

		if (moving) {
			if (cordManager.GetState (transform) == CordManager.CordState.waiting) {
				moving = false;
			}
		}

		if (!Camera.main) {
			return;
		}

		if (!handleCollider.enabled || cordManager.GetState (transform) == CordManager.CordState.gameOver || !Camera.main.enabled) {
			return;
		}

		for (int i = 0; i < Input.touchCount; i++) {
			if (!moving) {
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint (Input.GetTouch (i).position);
				Vector2 touchPoint = new Vector2 (worldPoint.x, worldPoint.y);

				// OverlapPoint returns a single collider, so the touch counts only if that
				// collider is this handle's.
				if (handleCollider == Physics2D.OverlapPoint (touchPoint)) {
					gameplayManager.InteractedWithLevel ();
					cordManager.SetTouchID (transform, Input.touches [i].fingerId);
					cordManager.SetState (CordManager.CordState.update, transform);
					moving = true;
					// Returning skips the release check below in the frame the drag starts.
					return;
				}
			} else if (Input.touches[i].fingerId == cordManager.GetTouchID(transform)) {
				// The dragging finger is still down, so the release check is skipped.
				return;
			}
		}

		// Reached only when no current touch has the recorded finger id, which counts as release.
		if (moving) {
			if (cordManager.GetState (transform) == CordManager.CordState.update) {
				float tongueLength = cordManager.GetTongueLength (transform);

				// A tongue longer than 1.5 units is pulled back and a shorter one returns to
				// waiting; for example, 1.2 ends in waiting.
				if (tongueLength > 1.5f) {
					cordManager.SetState (CordManager.CordState.pullBack, transform);
				} else {
					cordManager.SetState (CordManager.CordState.waiting, transform);
				}

				moving = false;
			}
		}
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
		} else if (state == GameplayState.reachedPopcorn) {
			Restart ();
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		// Stars are collected only once the cord is in the gameOver state.
		if (col.CompareTag ("Star") && cordManager.GetState(transform) == CordManager.CordState.gameOver) {
			Transform t = col.transform;
			gameplayManager.StarCollected (t);
			t.GetComponent<Animator> ().SetBool ("collected", true);
		}
	}

	void Restart ()
	{
		moving = false;
	}
}
