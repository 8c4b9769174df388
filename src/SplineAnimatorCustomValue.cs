/*
 * Moves an object along a spline over time, like the regular animator, and also tints its material
 * by the spline's custom value at the same parameter. The value blends the colour linearly from
 * red at 0 to blue at 1.
 */
using UnityEngine;

/// <summary>
/// Simple runtime animator that moves an object along a spline's path.
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(MeshRenderer))]
public class SplineAnimatorCustomValue : MonoBehaviour
{
	public Spline spline;						// The spline being animated along.
	/// <summary>
	/// Once clamps the parameter, so the object stops at the end of the spline. Loop restarts it
	/// and PingPong sends it back and forth.
	/// </summary>
	public WrapMode wrapMode = WrapMode.Once;		// How parameter values will be clamped.
	public float offSet;				// An offset, in parameter value, that is added to the animator's passedTime.
	public float speed = 1f;			// The speed of the animator (the higher, the faster the object moves along the path).
	/// <summary>
	/// Public, so setting it from outside jumps the object to a new point on the next frame.
	/// </summary>
	public float passedTime;			// The amount of time, in seconds, that has passed since the animator was activated.
	
	
	void Update()
	{
		passedTime += Time.deltaTime * speed;		// update the passed time with every frame.
		
		float targetValue = WrapValue(passedTime + offSet, 0f, 1f, wrapMode);	// apply the passed time, multiplied by the given speed and the specified offset.
		
		// The position, orientation and colour below all use the same wrapped parameter, so they
		// stay in step.
		float value = spline.GetCustomValueOnSpline(targetValue);
		
		transform.position    = spline.GetPositionOnSpline(targetValue);				// apply the position on the spline at given value.
		transform.rotation    = spline.GetOrientationOnSpline(targetValue);			// apply the orientation on the spline at given value.
		
		// A custom value of 0.25 gives 0.75 red plus 0.25 blue. Values outside 0–1 push the
		// channels past those ends.
		GetComponent<Renderer>().material.color = Color.red * (1.0f - value) + Color.blue * (value);
	}
	
	
	/// <summary>
	/// Wraps the specified float value to be between specified start and end.
	/// </summary>
	/// <param name="v">
	/// The value to wrap.
	/// </param>
	/// <param name="start">
	/// The value to wrap after.
	/// </param>
	/// <param name="end">
	/// The value to wrap before.
	/// </param>
	float WrapValue(float v, float start, float end, WrapMode wMode)
	{
		// Wraps v into start–end. Clamp for Once and ClampForever, Repeat for Loop and Default,
		// PingPong for PingPong, and v unchanged otherwise.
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
