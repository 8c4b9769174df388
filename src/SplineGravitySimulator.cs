/*
 * Pulls a rigidbody toward its nearest point on a spline with an inverse-square force, in place of
 * Unity gravity. The force is recomputed every physics step.
 */
using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour
{
	public Spline spline;			// The spline being animated along.
	public float gravityConstant = 9.81f;
	public int iterations = 5;
	
	
	void Start()
	{
		GetComponent<Rigidbody>().useGravity = false; // Gravity will be handled by the spline.
	}
	
	
	void FixedUpdate()
	{
		if (GetComponent<Rigidbody>() == null || spline == null)
			return;
		
		// find the closest point on the spline to the rigidbodies current position
		Vector3 closestPoint = spline.GetPositionOnSpline(spline.GetClosestPointParam(GetComponent<Rigidbody>().position, iterations));
		
		Vector3 direction = closestPoint - GetComponent<Rigidbody>().position; // Find the direction from there current position to that point.
		if (direction == Vector3.zero)
			return;
		
		// Dividing by the cube of the distance leaves a force of gravityConstant × mass /
		// distance² along the direction. At distance 2 with mass 1 that is 9.81 / 4, about 2.45.
		Vector3 applyGravity = direction * Mathf.Pow(direction.magnitude, -3f) * gravityConstant * GetComponent<Rigidbody>().mass;
		GetComponent<Rigidbody>().AddForce(applyGravity);
	}
}
