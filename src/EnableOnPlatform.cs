/*
 * In Awake, sets this object active or inactive from the flag for the running platform: Android,
 * iPhone, or the Windows or macOS editor.
 */
using UnityEngine;

public class EnableOnPlatform : MonoBehaviour {

	public bool enableOnIos;
	public bool enableOnAndroid;
	public bool enableInEditor;

	void Awake() {
		bool androidPlatform = Application.platform == RuntimePlatform.Android;
		bool iOSPlatform = Application.platform == RuntimePlatform.IPhonePlayer;
		bool editorPlatform = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;

		// Any other platform falls through every branch and leaves the object's active state
		// unchanged.
		if (androidPlatform) {
			gameObject.SetActive(enableOnAndroid);
		}
		else if (iOSPlatform) {
			gameObject.SetActive(enableOnIos);
		}
		else if (editorPlatform) {
			gameObject.SetActive(enableInEditor);
		}
	}
}
