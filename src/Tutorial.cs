/*
 * Shows a tutorial panel whose child animations play one by one, after which the panel fades in or
 * out depending on whether a cord is inside its trigger. It can also ask SolutionManager to draw
 * the level solution after a delay. A restart or death event rewinds the sequence, the fade and
 * the label.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Tutorial : MonoBehaviour {
	public bool deactivateOnTriggerEnter = true;
	public bool resetOnTriggerExit = true;
	public bool showSolution = true, hideOnSolutionShowing;
	public float solutionDelay = 2f;

	public bool changeLabelOnAnimatorState;
	public string animatorState;
	public UILabel labelToChange;
	public string textIdToChangeTo, defaultTextId;
	public Animator objectAnimator;
	bool changedToState;

	List<Animation> animations = new List<Animation>();
	int playIndex;
	float playDelay;
	bool active;
	float delay;
	UIPanel uiPanel;

	void Start () {
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		uiPanel = GetComponent<UIPanel>();
		Animation[] tutorialAnimations = GetComponentsInChildren<Animation>();
		foreach (Animation anim in tutorialAnimations) {
			animations.Add(anim);
		}
		active = true;
		uiPanel.alpha = 0;
		playDelay = solutionDelay;

		if (showSolution) {
			delay = solutionDelay;
		}
	}

	void Update () {
		if (hideOnSolutionShowing && active) {
			bool showingSolution = SolutionManager.Instance.showingSolution;

			if (showingSolution) {
				active = false;
			}
		}

		// After solutionDelay seconds, the solution is requested on any frame where it is not
		// already showing.
		if (showSolution) {
			if (delay > 0) {
				delay -= Time.deltaTime;
			}
			else if (delay <= 0 && !SolutionManager.Instance.showingSolution) {
				delay = 0;
				SolutionManager.Instance.DrawLevelSolution();
			}
		}

		// Child animations start 0.2 seconds apart after an initial wait, which is solutionDelay
		// at start and 2 seconds after a restart. Until all have started, Update returns here and
		// skips the fade and the label check.
		if (playIndex < animations.Count && playDelay <= 0) {
			animations[playIndex].Play();
			playDelay = 0.2f;
			playIndex++;
			return;
		}
		else if (playIndex < animations.Count) {
			playDelay -= Time.deltaTime;
			return;
		}
		else if (active && uiPanel.alpha < 0.99f) {
			uiPanel.alpha += Time.deltaTime * 2;
		}
		else if (!active && uiPanel.alpha > 0.01f) {
			uiPanel.alpha -= Time.deltaTime * 2;
		}

		if (changeLabelOnAnimatorState && !changedToState) {
			if (objectAnimator.GetCurrentAnimatorStateInfo(0).IsName(animatorState)) {
				labelToChange.text = Language.Get(textIdToChangeTo);
				changedToState = true;
			}
		}
	}

	public void ChangeVisibility (bool entered) {
		// With deactivateOnTriggerEnter set, the panel hides while a cord is inside and shows
		// again on exit; with it clear, the panel shows on entry and hides on exit. With
		// resetOnTriggerExit clear, exits are ignored.
		if (!entered && !resetOnTriggerExit) {
			return;
		}

		if (deactivateOnTriggerEnter) {
			if (entered) {
				active = false;
			}
			else {
				active = true;
			}
		}
		else if (!deactivateOnTriggerEnter) {
			if (entered) {
				active = true;
			}
			else {
				active = false;
			}
		}
	}

	void OnGameEvent (GameplayState state) {
		if (this == null)
			return;
		if (state == GameplayState.restart || state == GameplayState.died) {
			Restart();
		}
	}

	void Restart () {
		active = true;
		playIndex = 0;
		playDelay = 2f;
		uiPanel.alpha = 0;

		if (showSolution) {
			delay = solutionDelay;
		}

		if (changeLabelOnAnimatorState) {
			labelToChange.text = Language.Get(defaultTextId);
			changedToState = false;
		}
	}
}
