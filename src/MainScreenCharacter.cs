/*
 * Drives the main-screen character's idle animations. Each IDLEENDED event flips IdleIndex between
 * 0 and 1 and picks a new random clip for the newly chosen slot. Update then blends the animator's
 * IdleIndex from the other slot to it. Update also hides the tongue and keeps the parent on
 * followPoint, and RESETINTERACTIONS clears the interaction flags.
 */
using UnityEngine;

public class MainScreenCharacter : MonoBehaviour {

	public float idleLerpSpeed = .2f;
	public int idleAnimations;
	public Transform tongue;
	public Transform followPoint;

	private float idleIndex;
	private float lastIndex0Idle;
	private float lastIndex1Idle;
	private float lerpParam;
	private bool tween;
	private Transform root;
	private Animator characterAnimator;

	void Start () {
		// Expects a sibling named Animator under the same parent.
		characterAnimator = transform.parent.Find("Animator").GetComponent<Animator>();
		root = transform.parent;
		characterAnimator.Play("Idles");
	}

	void OnEnable() {
		if (characterAnimator) {
			characterAnimator.Play("Idles");
		}
	}
	
	void Update () {
		if (tween) {
			if (lerpParam < 1f) {
				// With idleLerpSpeed 0.2 the blend takes about five seconds; Lerp clamps its
				// factor, so going past 1 is harmless.
				lerpParam += Time.deltaTime * idleLerpSpeed;

				int idleFrom = 0;
				if (idleIndex == 0f) {
					idleFrom = 1;
				}

				float newIndex = Mathf.Lerp(idleFrom, idleIndex, lerpParam);
				characterAnimator.SetFloat("IdleIndex", newIndex);
			}
			else {
				tween = false;
			}
		}

		tongue.localScale = Vector3.zero;

		if (followPoint) {
			root.transform.position = followPoint.transform.position;
		}
	}

	public void SendEvent(string eventID) {
		if (eventID == "RESETINTERACTIONS") {
			characterAnimator.SetBool("Poke Right Eye", false);
			characterAnimator.SetBool("Poke Left Eye", false);
			characterAnimator.SetBool("Pull Tail", false);
			characterAnimator.SetBool("Scratch Belly", false);
		}
		else if (eventID == "IDLEENDED") {
			RandomizeIdle();
		}
	}

	private void RandomizeIdle() {
		// A new idle is ignored while a blend is still running.
		if (!tween) {
			if (idleIndex == 0f) {
				idleIndex = 1f;

				lastIndex1Idle = characterAnimator.GetFloat("IdleIndex1Random");
				characterAnimator.SetFloat("IdleIndex1Random", RandomizeUnique(lastIndex1Idle));
			}
			else {
				idleIndex = 0f;

				lastIndex0Idle = characterAnimator.GetFloat("IdleIndex0Random");
				characterAnimator.SetFloat("IdleIndex0Random", RandomizeUnique(lastIndex0Idle));
			}

			lerpParam = 0f;
			tween = true;
		}
	}

	private float RandomizeUnique(float lastValue) {
		float newRandomValue = lastValue;
		
		// Integer division: 6 idle animations give the values 0, 1 or 2, because the int
		// Random.Range excludes its maximum.
		int randomRange = (idleAnimations / 2);

		int retryCount = 10;
		// Makes up to ten tries to differ from the last value; after that the last value may
		// repeat.
		while (newRandomValue == lastValue && retryCount > 0) {
			newRandomValue = Random.Range(0, randomRange);
			retryCount--;
		}

		return newRandomValue;
	}
}
