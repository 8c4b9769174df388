/*
 * Turns a value between 0 and 1 into an angle by sampling an editable AnimationCurve. The
 * closest-point animator calls it with its spline parameter to turn the tongue joint.
 */
using UnityEngine;

// This class is used for the Cords for the pancreas boss, but could have a wider existence.
public class SplineCurveValue : MonoBehaviour
{
	public AnimationCurve curve;				// A curve that goes from 0 - 1 based on input from 0 to 1.
	
	/* Returns a single number from the graph that correlates with the given value */ 
	public float GetAngle (float value)
	{
		return curve.Evaluate(value); // value will be between 0 and 1
	}
	
}
