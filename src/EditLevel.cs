/*
 * When startedFromHere is set, pushes the Ingame screen on start; otherwise the object destroys
 * itself.
 */
using UnityEngine;

public class EditLevel : MonoBehaviour {

	public GameObject masterAudio;
	public GameObject playList;

	private bool startedFromHere;

	void Start() {
		if (startedFromHere) {
			UIManager.Instance.PushIn("Ingame");
		}
		else {
			Destroy(gameObject);
		}
	}
}
