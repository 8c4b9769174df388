/*
 * Hides the sprite renderer on this object when it starts.
 */
using UnityEngine;


public class DisableSpriteOnStart : MonoBehaviour {
	
	void Start () {
		GetComponent<SpriteRenderer>().enabled = false;
	}
}
