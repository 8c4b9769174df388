/*
 * Slides a boss body along a spline toward the point nearest the end of a pulled tongue, which it
 * reads from the CordManager. Start snaps the body to the spline point nearest the target and
 * stores that position and parameter as the reset pose. Each LateUpdate then eases the parameter
 * toward the tongue end's closest point, places the body, pins the tongue joint to the start cap,
 * and turns the joint by a curve sampled at the current parameter. Restart and death events
 * restore the stored pose.
 */
using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour
{
	public Spline spline;						// The spline being animated along.
	public Transform target;						// The target that the spline is moving towards
	public Transform tongueJoint;				// Where the tongue meets the body of the pancreas.
	public Transform startCap;					// What is the start location of the spline.
	public WrapMode wMode = WrapMode.Once;		// How parameter values will be clamped.
	public float speed = 1f;					// The speed of the animator. (The speed that the spline will chase the target).
	public int iterations = 5;					// The amount to search for the closest point.
	public float diff = 0.5f;					// An offset added to the target
	public Vector3 offset;
	/// <summary>
	/// Wrapped spline parameter closest to the tongue end on the latest non-forced step.
	/// </summary>
	float alpha;	// The current position in the spline to move to.
	
	/// <summary>
	/// Parameter actually applied last. Later steps ease from it, and GetAlpha and the joint-angle
	/// curve read it.
	/// </summary>
	float lastPos; 				// The last position that the alpha was at.
	Vector3 pullPoint;			// When the tongue is moving, what is its end position.
	float startTime;			// What was the time at start.
	float defaultAlpha = 0;		// Where the pop starts from.
	Vector3 defaultPos = Vector3.zero;	// Where the pop starts from.
	CordManager cordManager;

	SplineCurveValue tongueJointAngle;
	
	
	void Start()
	{
		// find the curves that control the direction of the tongue based on the tongue length.
		tongueJointAngle = GetComponent<SplineCurveValue>();
		cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		startTime = Time.time;
		// Must run before the two reads below, because the forced call sets both the position and
		// lastPos that they capture.
		SetPos(true);
		defaultPos = transform.position;
		defaultAlpha = lastPos;
	}
	
	
	void LateUpdate()
	{
		SetPos(false);
		if (tongueJoint)
		{
			Vector3 direction;
			// Only the x angle varies, taken from the curve at lastPos. The y and z angles are
			// fixed.
			direction.y = -90;
			direction.z = 0;
			direction.x = tongueJointAngle.GetAngle(lastPos);
			tongueJoint.rotation = Quaternion.Euler(direction);
		}
	}	
	
	void SetPos(bool forcePos)
	{
		if (target == null || spline == null)
			return;
		
		float targetA = 0f;
		if (!forcePos)
		{
			// Grows with time since Start, so for the same gap the allowed step keeps widening
			// until the clamp below caps it.
			float timePassed = (Time.time - startTime) * speed;
			pullPoint = cordManager.ReturnTongueEnd(target);
			float targetDist = Vector3.Distance(transform.position, pullPoint); // How far away the tongue is
			
			alpha = WrapValue(spline.GetClosestPointParam(pullPoint, iterations), 0f, 1f, wMode); // The closest point on the spline from the tongue end.
			
			float tongueLength = cordManager.GetTongueLength(target); // How long the tongue currently is
			// Maps tongue length 2–8 onto 0–1. A tongue of 5 gives 0.5, so the body may move at
			// most 0.02 of the way to alpha per frame, and a tongue of 2 or shorter gives 0, which
			// holds the body still.
			float mod = Mathf.InverseLerp(2f, 8f, tongueLength); // What modifier should we go by that is based on the tongue length.
			
			Vector3 movingTo = spline.GetPositionOnSpline(alpha); // Where the closest point is on the spline to the end of the tongue
			float speedModifier = timePassed / Vector3.Distance(transform.position, movingTo); // an average speed modifier
			
			// The lerp fraction is never negative and never above 0.04 × mod, so each frame the
			// body closes only a small share of the gap between lastPos and alpha.
			targetA = Mathf.Lerp(lastPos, alpha, Mathf.Clamp (speedModifier * targetDist, 0, 0.04f * mod));
			
		}
		else 
			targetA = WrapValue(spline.GetClosestPointParam(target.position, iterations), 0f, 1f, wMode);

		// set the positions
		transform.position    = spline.GetPositionOnSpline(targetA);
		if (tongueJoint)
			tongueJoint.position = startCap.position;
		// The offset is added in local space after the spline position is set.
		transform.localPosition += offset; // adjust for the full body.
		transform.rotation    = spline.GetOrientationOnSpline(targetA);
		lastPos = targetA;
	}
	
	
	void OnGameEvent(GameplayState state)
	{
		// Unity compares a destroyed component equal to null, so the handler returns early if it
		// is called after destruction.
		if (this == null)
		{
			return;
		}
		
		if (state == GameplayState.restart || state == GameplayState.died)
		{	// Reset the cord and body to normal when the player died or the level restarts.
			transform.position = defaultPos;
			lastPos = defaultAlpha;
			// The reset pose is written first, then the body is re-snapped onto the target's
			// closest point.
			SetPos(true);
		}
	}
	
	
	public void ResetTongue()
	{	// Tell the CordManager to reset the tongue.
		cordManager.ResetCordLength(target);
	}
	
	
	// Called by the character controller when boosting downwards
	public Vector3 GetDirection()
	{
		// Points from the body to the tongue end recorded on the latest non-forced step.
		return pullPoint - transform.position;
	}
	
	public float GetAlpha()
	{
		return lastPos;
	}
	
	
	/// <summary>
	/// Wraps the specified float value to be between specified start and a specified end. 
	/// Same as in SplineAnimator.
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
		// Same mapping as the animator: for v = 1.3 on 0–1, Once and ClampForever give 1, Loop and
		// Default give 0.3, and PingPong gives 0.7.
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
