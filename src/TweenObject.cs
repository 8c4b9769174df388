/*
 * Drives whichever NGUI position, scale and rotation tweens sit on this object. Activate plays
 * them forward, Deactivate plays them in reverse, and start, restart or death rewinds them.
 * SetTimeScale sets a speed that Update copies onto every present tween, and Restart sets it back
 * to 1.
 */
using UnityEngine;

public class TweenObject : MonoBehaviour {
	TweenPosition tweenPosition;
	TweenScale tweenScale;
	TweenRotation tweenRotation;
	float speed = 1;

	void Start () {
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		tweenPosition = GetComponent<TweenPosition>();
		tweenScale = GetComponent<TweenScale>();
		tweenRotation = GetComponent<TweenRotation>();

		// Setting the direction to forward first makes ResetToBeginning rewind to the start of the
		// forward run.
		if (tweenPosition) {
			tweenPosition.PlayForward();
			tweenPosition.ResetToBeginning();
		}
		if (tweenScale) {
			tweenScale.PlayForward();
			tweenScale.ResetToBeginning();
		}
		if (tweenRotation) {
			tweenRotation.PlayForward();
			tweenRotation.ResetToBeginning();
		}
	}

	void Update () {
		// The speed is copied every frame, so a SetTimeScale call takes effect on the next Update.
		if (tweenPosition) {
			tweenPosition.speed = speed;
		}
		if (tweenScale) {
			tweenScale.speed = speed;
		}
		if (tweenRotation) {
			tweenRotation.speed = speed;
		}
	}

	void OnGameEvent (GameplayState state) {
		if (this == null)
			return;
		if (state == GameplayState.restart || state == GameplayState.died) {
			Restart();
		}
	}

	void TweenIn () {
		if (tweenPosition) {
			tweenPosition.PlayForward();
		}
		if (tweenScale) {
			tweenScale.PlayForward();
		}
		if (tweenRotation) {
			tweenRotation.PlayForward();
		}
	}

	void TweenOut () {
		if (tweenPosition) {
			tweenPosition.PlayReverse();
		}
		if (tweenScale) {
			tweenScale.PlayReverse();
		}
		if (tweenRotation) {
			tweenRotation.PlayReverse();
		}
	}

	public void SetTimeScale (float timeScale) {
		speed = timeScale;
	}

	void Activate () {
		TweenIn();
	}

	void Deactivate () {
		TweenOut();
	}

	void Restart () {
		speed = 1;

		if (tweenPosition) {
			tweenPosition.PlayForward();
			tweenPosition.ResetToBeginning();
		}
		if (tweenScale) {
			tweenScale.PlayForward();
			tweenScale.ResetToBeginning();
		}
		if (tweenRotation) {
			tweenRotation.PlayForward();
			tweenRotation.ResetToBeginning();
		}
	}
}
