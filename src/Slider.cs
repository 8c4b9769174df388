/*
 * Lays out a slider track between two end markers and moves a target along it. Start and the
 * restart and death events put the target at startAlpha of the way from left to right, one unit
 * lower in z. SetSlider stretches and rotates the middle piece to span the ends and sizes an
 * optional child named Locked. UpdateSlider projects a snap point, or the mouse, onto the track
 * and moves the target toward it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Slider : MonoBehaviour 
{
	public Transform target;
	public float startAlpha = 0.5f;
	public Transform sliderLeft;
	public Transform sliderRight;
	public Transform sliderMiddle;

	float distance;
	SliderLocked sliderLocked;

	void Start ()
	{
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);
		target.position = Vector3.Lerp (sliderLeft.position, sliderRight.position, startAlpha);
		target.position += new Vector3 (0, 0, -1);

		Transform lockedState = transform.Find ("Locked");
		if (lockedState) {
			sliderLocked = lockedState.GetComponent<SliderLocked> ();
		}
		SetSlider ();
	}

	public void UpdateSlider (Vector3? snapPoint)
	{
		Vector3 mousePos = Vector3.zero;

		if (snapPoint != null) {
			mousePos = (Vector3)snapPoint;
		} else {
			mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}

		float xSegmentLength = sliderRight.position.x - sliderLeft.position.x;
		float ySegmentlength = sliderRight.position.y - sliderLeft.position.y;

		float posX = mousePos.x - sliderLeft.position.x;
		float posY = mousePos.y - sliderLeft.position.y;

		// Projects the point onto the left-to-right segment. With the ends at (0,0) and (4,0) and
		// the point at (1,3), dot is 4 and the squared length is 16, so the target heads a quarter
		// of the way, to (1,0). Points past either end clamp to that end.
		float dot = xSegmentLength * posX + ySegmentlength * posY;

		float sqrLength = xSegmentLength * xSegmentLength + ySegmentlength * ySegmentlength;

		float newPos = dot / sqrLength;

		newPos = Mathf.Clamp (newPos, 0, 1);

		float updateXpos = sliderLeft.position.x + xSegmentLength * newPos;

		float updateYpos = sliderLeft.position.y + ySegmentlength * newPos;

		// The target moves at most 10 * fixedDeltaTime per call instead of jumping to the point.
		target.position = Vector3.MoveTowards (target.position, new Vector3 (updateXpos, updateYpos, -1), Time.fixedDeltaTime * 10f);
	}

	void SetSlider ()
	{
		distance = Vector3.Distance (sliderLeft.position, sliderRight.position);

		Vector3 scale = sliderMiddle.transform.localScale;

		// The middle piece's x scale is ten times the track length, so ends 2 units apart give a
		// scale of 20.
		scale.x = distance * 10;

		sliderMiddle.localScale = scale;

		sliderMiddle.position = (sliderLeft.position + sliderRight.position) * 0.5f;
		// LookRotation with forward as the view axis turns each piece's up axis toward the given
		// end; the extra 90 or -90 degree turn lays the piece along the track.
		sliderMiddle.rotation = Quaternion.LookRotation (Vector3.forward, sliderRight.position - sliderMiddle.position);
		sliderMiddle.Rotate (0, 0, 90);

		sliderRight.rotation = Quaternion.LookRotation (Vector3.forward, sliderLeft.position - sliderRight.position);
		sliderRight.Rotate (0, 0, -90);

		sliderLeft.rotation = Quaternion.LookRotation (Vector3.forward, sliderRight.position - sliderLeft.position);
		sliderLeft.Rotate (0, 0, 90);

		if (sliderLocked) {
			sliderLocked.SetLength (sliderRight.position, sliderLeft.position);
		}
	}

	void OnGameEvent (GameplayState state)
	{
		if (this == null) {
			return;
		}

		if (state == GameplayState.restart || state == GameplayState.died) {
			target.position = Vector3.Lerp (sliderLeft.position, sliderRight.position, startAlpha);
			target.position += new Vector3 (0, 0, -1);
		}
	}
}
