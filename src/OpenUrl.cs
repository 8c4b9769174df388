/*
 * Opens url when a press is released. If the object has an Animation, it plays that animation
 * first and opens the link once the clip's length has elapsed, counted down in Update.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {

	public string url;
	public Animation clickAnimation;

	private bool waitForAnim;
	private float clickLength;
	
	void Start () {
		Init();
	}

	void Update() {
		if (clickLength > 0f) {
			clickLength -= Time.deltaTime;
			if (clickLength <= 0f) {
				OpenThisUrl();
				clickLength = 0f;
			}
		}
	}

	void OnPress(bool down) {
		if (!down) {
			Click();
		}
	}

	private void Click() {
		if (waitForAnim) {
			clickLength = clickAnimation.clip.length;
			clickAnimation.Play();
		}
		else {
			OpenThisUrl();
		}
	}

	private void Init() {
		// Falls back to an Animation on this object when none is assigned.
		if (!clickAnimation) {
			clickAnimation = GetComponent<Animation>();
		}

		if (clickAnimation) {
			waitForAnim = true;
		}
	}

	private void OpenThisUrl() {
		Application.OpenURL(url);
	}
}
