/*
 * Relays contact, clicks and presses on the fly's trigger area to Fly.TongueEnteredTrigger.
 */
using UnityEngine;

public class FlyTrigger : MonoBehaviour {

	public Fly fly;
	public LayerMask clickMask;
	
	private CordManager cordManager;
	
	void Start() {																  
		cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>(); //get CordManager
	}

	void OnTriggerEnter2D(Collider2D col) {
		// Zapper colliders always scare the fly, while cords and handles do so only when the cord
		// manager reports them outside the waiting state.
		if (col.CompareTag("Zapper")) { //when collider enters trigger zone
			fly.TongueEnteredTrigger();
		}
		else if (col.CompareTag("Cord") || col.CompareTag("Handle")) {
			if (cordManager.GetState(col.transform) != CordManager.CordState.waiting) {
				fly.TongueEnteredTrigger();
			}
		}
	}

	void Update() {
		if (Input.GetMouseButtonDown(0) && Camera.main) {
			// A raycast with a zero direction tests only the clicked point, limited to the layers
			// in clickMask.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, clickMask);

			if (hit && hit.collider.gameObject == gameObject) {
				fly.TongueEnteredTrigger();
			}
		}
	}

	void OnMouseDownAsButton() {
		fly.TongueEnteredTrigger();
	}

	void OnPress(bool down) {
		if (down) {
			fly.TongueEnteredTrigger();
		}
	}
}
