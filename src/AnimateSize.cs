/*
 * Copies the size field into the sprite's dimensions every frame, truncating any fractions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateSize : MonoBehaviour 
{
	public Vector2 size;

	UISprite sprite;

	void Start()
	{
		sprite = GetComponent<UISprite>();
	}
	
	void Update () 
	{
		if (sprite)
		{
			sprite.SetDimensions((int)size.x, (int)size.y);
		}
	}
}
