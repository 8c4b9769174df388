/*
 * Animates a button press and runs its onClick delegates. Pressing down sets the animator's
 * Clicked flag. Releasing blocks all UI unless dontBlock is set or a cancel is pending, then
 * clears the flag. Clicked plays a generic click sound when no EventSounds component exists and
 * executes every delegate; CancelClick makes the next Clicked only consume the cancel. Start can
 * also add an overlay sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
 
public class PlayAnimationOnClick : MonoBehaviour {

	public List <EventDelegate> onClick = new List <EventDelegate>();
	
    public string overlaySpriteName = "button_round_overlay";
	public bool addOverlay = true;
	public UISprite overlayTarget;
	public bool dontBlock;

    private UISprite overlaySprite;
    private string buttonClick = "sfx_generic_button";
	private bool initialized;
	private bool cancelClick;
	private EventSounds eventSound;

	private Animator buttonAnimation;
 
	void Start () {
		buttonAnimation = GetComponent<Animator>();
		eventSound = GetComponent<EventSounds>();

		if (overlayTarget && addOverlay && !initialized) {
			SetupOverlay();
		}

		// Turning the object off and on again restarts its animator from the default state.
		if (buttonAnimation) {
			buttonAnimation.gameObject.SetActive(false);
			buttonAnimation.gameObject.SetActive(true);
		}
	}
 
	void OnPress(bool down) {
		if (down) {
			buttonAnimation.SetBool("Clicked", true);
		}
		else {
			if (!dontBlock && !cancelClick) {
				UIManager.Instance.BlockAll();
			}
			buttonAnimation.SetBool("Clicked", false);
		}
	}

	public void Clicked() {
		if (!cancelClick) {
			//if no specific eventsound is present, play generic button click sound
			if (!eventSound) {
				MasterAudio.PlaySound(buttonClick);
			}

			//loops trough event delegates set on this button and performs all actions
			for (int i = 0; i < onClick.Count; i++) {
				onClick[i].Execute();
			}
		}
		else {
			// A cancel swallows only one click.
			cancelClick = false;
		}
	}
	
	private void SetupOverlay() {
		// The check for an existing Overlay child keeps repeated setup from adding a second
		// overlay.
		if (!overlayTarget.transform.Find("Overlay")) {					
			overlayTarget.name = "Sprite";

			GameObject overlayObj = new GameObject();
			overlayObj.name = "Overlay";
			overlayObj.layer = overlayTarget.gameObject.layer;
			overlayObj.transform.parent = overlayTarget.transform;
			// The overlay sits 20 units above the target and two depth steps over it, with the
			// same atlas, sprite type and size.
			overlayObj.transform.localPosition = new Vector3(0, 20f, 0);
			overlayObj.transform.localRotation = Quaternion.identity;
			overlayObj.transform.localScale = Vector3.one;
			overlaySprite = overlayObj.AddComponent<UISprite>();
			overlayObj.AddComponent<AnimatedAlpha>();
			overlaySprite.atlas = overlayTarget.atlas;
			overlaySprite.spriteName = overlaySpriteName;
			overlaySprite.depth = overlayTarget.depth + 2;
			overlaySprite.type = overlayTarget.type;
			overlaySprite.SetDimensions((int)overlayTarget.localSize.x, (int)overlayTarget.localSize.y);			
		}
		initialized = true;
	}

	public void CancelClick() {
		cancelClick = true;
	}
}
