using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each frame, reads how far the pulled tongue end sits above the tongue start and turns that into
/// a 0–1 blend. It then moves every node's interpolation point toward the matching blend between
/// that node's two anchor points, at a capped speed.
/// </summary>
public class SplineInterpolateNodes : MonoBehaviour {
	
	public float interpolation;			// A percentage of how off the pancreas is located on the spline.
	public float speed;					// The speed that the nodes chase the interpolation (this is in world units)
	public List<Node> nodes;	// A list of nodes for the pancreas.
	public Transform handle;			// A handle for the spline.
	public Transform tongueStart;   	// Where the tongue starts.
	
	CordManager cordManager;
	
	void Start ()
	{
		cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
	}
	
	
	void Update ()
	{	
		Vector3 target = cordManager.ReturnTongueEnd(handle); // Where is the end of the tongue being pulled?
		float interestedDistance = target.y - tongueStart.position.y; // How far above the start of the tongue is it?
		// The range is ±0.1 world units: an end 0.05 above the start gives 0.75, and anything 0.1
		// or more above gives 1.
		interpolation = Mathf.InverseLerp(-0.1f, 0.1f, interestedDistance); // How far is the handle off it's relaxed position.
		
		float targetSpeed = speed; // How fast do we want the nodes to go.
		
		// Outside the update state the cap is so large that each node lands on its target in a
		// single frame.
		if (cordManager.GetState(handle) != CordManager.CordState.update)
			targetSpeed = 10000f; // Get to a stable position quickly.
		
		foreach (Node node in nodes)
		{
			// Where we think it should be
			Vector3 targetPosition = Vector3.Lerp(node.point1.position, node.point2.position, interpolation);
			// The actual "slow" point
			
			node.interpolationPoint.position = Vector3.MoveTowards(node.interpolationPoint.position, targetPosition, targetSpeed * Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Serializable so the node list can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class Node
	{
		public Transform point1;
		public Transform point2;
		public Transform interpolationPoint;
	}
}
