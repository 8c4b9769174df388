/*
 * Draws a fixed three-point rope between two connected transforms, once at start. It places the
 * start and end markers at the connections plus their offsets, and the middle marker halfway
 * between the connections plus its own offset. It then passes their positions, relative to this
 * object with z zeroed, to RoundedCurveRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rope : MonoBehaviour 
{
	public Transform point1Connection;
	public Vector3 point1Offset;
	public Transform point2Connection;
	public Vector3 Point2Offset;
	public Vector3 middlePointOffset;

	public Transform startPoint;
	public Transform middlePoint;
	public Transform endPoint;

	RoundedCurveRenderer stringRenderer;
	List<Vector3> stringPoints = new List<Vector3> (3);

	void Start () 
	{
		stringRenderer = GetComponent<RoundedCurveRenderer> ();

		startPoint.position = point1Connection.position + point1Offset;
		endPoint.position = point2Connection.transform.position + Point2Offset;
		// The midpoint uses the raw connection positions, not the offset start and end markers.
		middlePoint.position = (Vector3.Lerp (point1Connection.position, point2Connection.position, 0.5f)) + middlePointOffset;

		Vector3 startPos = startPoint.position - transform.position;
		Vector3 middlePos = middlePoint.position - transform.position;
		Vector3 endPos = endPoint.position - transform.position;

		startPos.z = 0;
		middlePos.z = 0;
		endPos.z = 0;

		stringPoints.Clear ();
		stringPoints.Add (startPos);
		stringPoints.Add (middlePos);
		stringPoints.Add (endPos);
		stringRenderer.ClearVertices ();
		stringRenderer.SetVertices (stringPoints);
		stringRenderer.Rebuild ();
    }
}
