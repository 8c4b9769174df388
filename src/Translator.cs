/*
 * Moves or rotates an object in fixed steps when sent Activate or Deactivate, and snaps it back to
 * the start step on a restart or death event. SetStep turns a direction into a new currentStep and
 * target, and FixedUpdate then eases the object toward that target.
 */
using UnityEngine;

public class Translator : MonoBehaviour {
	public float speed = 0.1f;
	public Vector3 translateOffset;
	public Vector3 rotationOffset;
	public int maxSteps;
	public int startStep;
	public bool inverseMovement;
	public bool oneWayOnly;
	public bool skipButtonUp;

	private Vector3 startPosition;
	private Vector3 startRotation;
	private Vector3 targetPosition;
	private Vector3 targetRotation;
	private int currentStep;

	void Start () {
		// startPosition is where the object stands at startStep. Example: local x 0, translateOffset
		// (1,0,0) and startStep 2 give startPosition x 0. Stepping to 3 sets target x to
		// 0 + 1*(2-3) = -1, so a higher step moves by minus the offset.
		startPosition = transform.localPosition;
		startRotation = transform.localEulerAngles;

		targetPosition = transform.localPosition;
		targetRotation = transform.localEulerAngles;

		currentStep = startStep;

		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
	}

	void FixedUpdate () {
		if (targetPosition != transform.position && translateOffset != Vector3.zero) {
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, Time.deltaTime * speed);
		}

		if (targetRotation != transform.localEulerAngles && rotationOffset != Vector3.zero) {
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(targetRotation), Time.deltaTime * speed);
		}
	}

	void Activate () {
		SetStep(true);
	}

	void Deactivate () {
		if (!skipButtonUp) {
			SetStep(false);
		}
	}

	void SetStep (bool positiveMovement) {
		if (inverseMovement)
			positiveMovement = !positiveMovement;

		// maxSteps 0 means no limit. Otherwise a step happens only while currentStep is strictly
		// inside the bounds, so once it reaches ±maxSteps, further calls change nothing in either
		// direction.
		if ((currentStep > -maxSteps && currentStep < maxSteps) || maxSteps == 0) {
			if (positiveMovement && !oneWayOnly) {
					currentStep++;
			}
			else if (!oneWayOnly) {
					currentStep--;
			}

			// oneWayOnly ignores the requested direction: each call steps +1, or -1 when
			// inverseMovement is set.
			if (oneWayOnly && !inverseMovement) {
				currentStep++;
			}
			else if (oneWayOnly && inverseMovement) {
				currentStep--;
			}

			if (translateOffset != Vector3.zero) {
				targetPosition = startPosition + (translateOffset * (startStep - currentStep));
			}

			if (rotationOffset != Vector3.zero) {
				targetRotation = startRotation + (rotationOffset * (startStep - currentStep));
			}
		}
	}

	void Toggle () {
		Debug.LogError("Translator: Toggle not yet implemented");
	}

	void Reset () {
		transform.localEulerAngles = startRotation;
		transform.localPosition = startPosition;
		targetRotation = transform.localEulerAngles;
		targetPosition = transform.localPosition;

		currentStep = startStep;
	}

	void OnGameEvent (GameplayState state) {
		if (this == null)
			return;
		if (state == GameplayState.restart || state == GameplayState.died)
			Reset();
	}
}
