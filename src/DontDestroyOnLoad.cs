/*
 * Keeps the whole hierarchy, from its root object, alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {
	
	void Awake() {
		DontDestroyOnLoad (transform.root.gameObject);
	}
}
