/*
 * Forwards a cord entering or leaving this collider to the Tutorial on its parent object.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {
	Tutorial tutorial;

	void Start () {
		tutorial = transform.parent.GetComponent<Tutorial>();
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.CompareTag("Cord")) {
			tutorial.ChangeVisibility(true);
		}
	}

	void OnTriggerExit2D (Collider2D col) {
		if (col.CompareTag("Cord")) {
			tutorial.ChangeVisibility(false);
		}
	}
}
