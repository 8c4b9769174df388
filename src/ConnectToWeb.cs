/*
 * Keeps this object attached to its parent SpiderWeb: it registers itself in Start, then each
 * frame moves to the weighted sum of the three triangle points the web returns. Frames with no
 * triangle leave it where it is.
 */
using UnityEngine;

public class ConnectToWeb : MonoBehaviour 
{
	private SpiderWeb spiderWeb;

	// Use this for initialization
	void Start () 
	{
		spiderWeb = transform.parent.GetComponent<SpiderWeb>();

		spiderWeb.SaveSpiderPosition(transform);
	}
	
	// Update is called once per frame
	void Update () 
	{
		SpiderWeb.Triangle triangle = spiderWeb.GetSpiderTriangle(transform);
		if (triangle != null)
		{
			Vector2 vecSum = Vector2.zero;

			vecSum += (Vector2)triangle.points[0].position * triangle.weights[0];
			vecSum += (Vector2)triangle.points[1].position * triangle.weights[1];
			vecSum += (Vector2)triangle.points[2].position * triangle.weights[2];

			transform.position = vecSum;
		}
	}
}
