/*
 * Moves a shadow sprite to follow a target horizontally, keeps it within a local x range, and
 * shrinks and fades it as the target moves farther away.
 */
using UnityEngine;

public class CharacterLegShadow : MonoBehaviour {

	public Transform followTarget;
	public float offset;
	public Vector2 clampPositionX;
	public Vector2 maxMinDist;
	public float dist;
	
	SpriteRenderer sprite;
	
	// Use this for initialization
	void Start () {
	
		sprite = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
	
		Vector3 targetPosition = transform.position;
		targetPosition.x = followTarget.position.x;
		transform.position = targetPosition;
		
		Vector3 offsetVector = transform.localPosition;
		offsetVector.x += offset;
		
		offsetVector.x = Mathf.Clamp(offsetVector.x, clampPositionX.x, clampPositionX.y);
		
		transform.localPosition = offsetVector;
		
		dist = Vector2.Distance(followTarget.position, transform.position);

		// InverseLerp maps the distance to a clamped 0..1 value. With maxMinDist (2, 0.5), a
		// distance of 1.25 gives 0.5, so scale and alpha are both halved. At 2 or more the shadow
		// disappears, and at 0.5 or less it is full size.
		dist = Mathf.InverseLerp(maxMinDist.x, maxMinDist.y, dist);
		
		transform.localScale = Vector3.one * dist;
		
		Color color = sprite.color;
		color.a = dist;
		sprite.color = color;
	}
}
