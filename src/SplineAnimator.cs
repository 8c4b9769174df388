/*
 * Moves and turns this object along a spline by feeding accumulated, speed-scaled time through a
 * wrap function each frame.
 */
using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Regular Animator")]
public class SplineAnimator : MonoBehaviour
{
	public Spline spline;			// The spline being animated along.
	public WrapMode wrapMode = WrapMode.Once;	// How parameter values will be clamped.
	public float offSet;			// An offset, in parameter value, that is added to the animator's passedTime.
	public float speed = 1f;		// The speed of the animator (this is independent from the camera or the player)
	public float passedTime;		// The passed time in seconds since this script activated.
	
	void Update()
	{
		// At speed 1 one pass over the 0–1 parameter range takes one second, and at speed 0.5 it
		// takes two.
		passedTime += Time.deltaTime * speed;
		
		float targetValue = WrapValue(passedTime + offSet, 0f, 1f, wrapMode);
		transform.position    = spline.GetPositionOnSpline(targetValue);
		transform.rotation    = spline.GetOrientationOnSpline(targetValue);
	}
	
	/// <summary>
	/// Wraps the specified float value to be between specified start and a specified end.
	/// </summary>
	/// <param name="v">
	/// The float value to wrap.
	/// </param>
	/// <param name="start">
	/// The value to wrap after.
	/// </param>
	/// <param name="end">
	/// The value to wrap before.
	/// </param>
	float WrapValue(float v, float start, float end, WrapMode wMode)
	{
		// With v = 1.3 on 0–1, Once and ClampForever give 1, Loop and Default give 0.3, and
		// PingPong gives 0.7. Any other mode returns v unchanged, so a parameter outside the
		// spline range can reach the spline.
		switch (wMode)
		{
			case WrapMode.Once :
				return Mathf.Clamp(v, start, end);
			case WrapMode.ClampForever :
				return Mathf.Clamp(v, start, end);
			case WrapMode.Default :
			case WrapMode.Loop :
				return Mathf.Repeat(v, end - start) + start;
			case WrapMode.PingPong :
				return Mathf.PingPong(v, end - start) +start;
			default :
				return v;
		}
	}
}
