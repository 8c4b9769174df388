/*
 * Hides this object's sprite on start and keeps a reference to the renderer.
 */
using UnityEngine;


public class EditorSprite : MonoBehaviour {

	private SpriteRenderer sprite;
	
	void Start () {
		sprite = GetComponent<SpriteRenderer>();
		sprite.enabled = false;
	}
}
