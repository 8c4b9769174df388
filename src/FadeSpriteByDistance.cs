using UnityEngine;

public class FadeSpriteByDistance : MonoBehaviour {

	public Transform target; //target transform for distance comparison
	public float offset; //distance at which the sprite will be fully opaque
	public float fadeOutDistance; //distance at which dude will be completely transparent

	private SpriteRenderer spriteRenderer;

	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>(); //grab spriterenderer component
	}

	void Update () {
		float distance = Vector2.Distance (transform.position, target.position); //calculate distance
		distance = Mathf.InverseLerp (fadeOutDistance, offset, distance); //dude will be completely transparent at given distance -> InverseLerp to calculate alpha of given distance
		Color c = spriteRenderer.color;
		c.a = distance;
		spriteRenderer.color = c;
	}
}
