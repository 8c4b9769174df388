/*
 * Runs the intro. It starts the music after a delay, keeps the listed transforms hidden, and hands
 * control to the level manager when the animator reaches Done or the player holds the mouse long
 * enough. introCompleted guards both paths, so IntroComplete is called once. SwitchFlyRenderQueue
 * and Pop are public steps for other callers.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio; 

public class IntroSequence : MonoBehaviour {

	public float skipTime = 2f;
	public float musicDelay = 1f;
	
	public Camera introCamera;
	public SkinnedMeshRenderer flyRenderer;
	public List <Transform> zeroScaleTransforms;
	public List <Animator> popAnimators;

	public UISprite skipSprite;
	public Animator skipAnimator;

	public Transform textAnchor;
	public Transform textYAnchor;

	public AudioSource introMusic;

	private float skipTimer;
	private bool musicPlaying;
	private bool introCompleted;

	private Animator introAnimator;
	private LevelManager levelManager;

	void Start() {
		GameObject levelManagerObject = GameObject.Find("_LevelManager");
		
		if (levelManagerObject) {
			levelManager = levelManagerObject.GetComponent<LevelManager>();
		}
		
		introAnimator = GetComponent<Animator>();

		// Screen point (0,0) is the bottom-left corner, so the text anchor moves to the left edge
		// while keeping its own depth and textYAnchor's height.
		Vector3 textAnchorPos = introCamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
		textAnchorPos.z = textAnchor.position.z;
		textAnchorPos.y = textYAnchor.position.y;
		textAnchor.position = textAnchorPos;
	}

	void LateUpdate() {
		// This runs in LateUpdate, after the animator has written its values, so the zero scale
		// wins each frame.
		for (int i = 0; i < zeroScaleTransforms.Count; i++) {
			zeroScaleTransforms[i].localScale = Vector3.zero;
		}

		if (introAnimator.GetCurrentAnimatorStateInfo(0).IsName("Done") && levelManager && !introCompleted) {
			introCompleted = true;
			introMusic.Stop();
			levelManager.IntroComplete();
		}
	}

	void Update() {

		if (DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel > 0f) {
			// The delay counts down only while the master volume is above zero.
			if (musicDelay > 0f) {
				musicDelay -= Time.deltaTime;
			}
			else if (musicDelay <= 0f && !musicPlaying) {
				musicPlaying = true;
				introMusic.Play();
			}
		}

		if (Input.GetMouseButtonDown(0)) {
			skipSprite.fillAmount = 0f;
			skipAnimator.SetBool("active", true);
		}
		else if (Input.GetMouseButtonUp(0)) {
			skipAnimator.SetBool("active", false);
		}

		if (Input.GetMouseButton(0)) {
			skipTimer += Time.deltaTime;
			// The fill shows hold progress; with skipTime 2, one second of holding gives 0.5.
			skipSprite.fillAmount = Mathf.InverseLerp(0f, skipTime, skipTimer);

			if (skipTimer > skipTime && !introCompleted) {
				introCompleted = true;
				if (levelManager) {
					introMusic.Stop();
					levelManager.IntroComplete();
				}
			}
		}
		else {
			// Releasing resets the hold, so a skip needs one continuous press.
			skipTimer = 0f;
		}
	}

	public void SwitchFlyRenderQueue() {
		flyRenderer.sortingOrder += 30;
	}
	
	public void Pop(int index) {
		// Indices outside the list are ignored.
		if (index < popAnimators.Count && index >= 0) {
			popAnimators[index].SetBool("active", true);
		}
	}
}
