using UnityEngine;

public class ConnectBetweenPoints : MonoBehaviour 
{
	public Transform point1;
	public Transform point2;

	Vector3 offset;

	// Use this for initialization
	void Start () 
	{
		offset = (point1.position + point2.position) * 0.5f;
		offset = transform.position - offset;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = (point1.position + point2.position) * 0.5f + offset;
	}
}
