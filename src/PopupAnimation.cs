/*
 * Plays a pop-in or pop-out transition on its GameObject, using a legacy Animation component if
 * one is present and otherwise an Animator's "active" bool. Awake registers both clips on the
 * Animation. PlayAnimation either starts the transition at once or arms a countdown that Update
 * drains before calling PopIn or PopOut, and it returns an estimated total duration. OnEnable
 * clears both countdowns, so a pending transition does not carry over once the object is
 * re-enabled.
 */
using UnityEngine;

public class PopupAnimation : MonoBehaviour 
{
	public enum moveState{ PopIn, PopOut }
	public AnimationClip popInAnimation;
	public bool popInReversed = false;
	public float popInDelay = 0.0f;
	public AnimationClip popOutAnimation;
	public bool popOutReversed = false;
	public float popOutDelay = 0.0f;
	private float popInTimer;
	private float popOutTimer;
	private Animation myAnimation;
	private Animator myAnimator;
	 	
	/// <summary>
	/// When an Animation is found, the Animator is never looked up, so myAnimator stays null and
	/// the "myAnimation &amp;&amp; !myAnimator" checks elsewhere take the Animation path. Both
	/// clips are set to play once, and autoplay is off, so nothing plays until PopIn or PopOut asks
	/// for it.
	/// </summary>
	private void Init()
	{
		myAnimation = gameObject.GetComponent<Animation>();
		if (myAnimation){
			myAnimation.playAutomatically = false;
			myAnimation.AddClip (popInAnimation, popInAnimation.name);
			myAnimation[popInAnimation.name].wrapMode = WrapMode.Once;
			myAnimation.AddClip (popOutAnimation, popOutAnimation.name);
			myAnimation[popOutAnimation.name].wrapMode = WrapMode.Once;
		}else{
			myAnimator = gameObject.GetComponent<Animator>();
			if (!myAnimator){
				Debug.Log("Menu doesn't have animator or animation component required: " + this);	
			}else{
				myAnimator.SetBool("active", false);
			}
		}
	}
	
	void Awake()
	{
		Init();
	}
	
	void OnEnable()
	{
		popInTimer = 0.0f;
		popOutTimer = 0.0f;
	}
	
	void Update () 
	{
		// The pop-in countdown takes priority: while it runs, a pending pop-out countdown is not
		// decremented.
		if (popInTimer > 0.0f){
			popInTimer -= Time.deltaTime;
			if (popInTimer <= 0.0f){
				PopIn();
				// Reset to exactly zero so that later frames see no pending pop-in, even if the
				// subtraction went below zero.
				popInTimer = 0.0f;
			}
		}else if (popOutTimer > 0.0f){
			popOutTimer -= Time.deltaTime;
			if (popOutTimer <= 0.0f){
				PopOut();
				popOutTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Returns the delay plus the estimated length. Example on the Animation path: popInDelay 0.5
	/// with a 1.2 s clip returns 1.7. With zero delay, the estimate comes from PopIn, which adds
	/// the (zero) delay itself.
	/// </summary>
	public float PlayAnimation(moveState state)
	{
		float estimatedTime = 0.0f;
		if (state == moveState.PopIn){
			if (popInDelay == 0.0f){
				estimatedTime = PopIn();
			}else{
				popInTimer = popInDelay;
				// On the Animator path this reads the length of the state playing now, before the
				// transition starts, plus 0.1 s.
				estimatedTime = (myAnimation && !myAnimator) ? popInAnimation.length : myAnimator.GetCurrentAnimatorStateInfo(0).length + 0.1f;
			}
			return popInDelay + estimatedTime;
		}else if (state == moveState.PopOut){
			if (popOutDelay == 0.0f){
				estimatedTime = PopOut();
			}else{
				popOutTimer = popOutDelay;
				estimatedTime = (myAnimation && !myAnimator) ? popOutAnimation.length : myAnimator.GetCurrentAnimatorStateInfo(0).length + 0.1f;
			}
			return popOutDelay + estimatedTime;
		}else{
			Debug.Log("Something went wrong in PopupAnimation: " + gameObject.name);
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Reversed playback starts at the clip's end (normalizedTime 1) and runs at speed -1.
	/// Otherwise it starts at the beginning at normal speed. This is used only on the Animation
	/// path.
	/// </summary>
	private void ResetAnimation(string animationName, bool reversed)
	{
		if (reversed){
			myAnimation[animationName].normalizedTime = 1.0f;
			myAnimation[animationName].speed = -1f;
		}else{
			myAnimation[animationName].normalizedTime = 0.0f;
			myAnimation[animationName].speed = 1f;	
		}
	}
	
	private float PopIn()
	{
		float estimatedTime = 0.0f;
		if (myAnimation && !myAnimator){
			ResetAnimation(popInAnimation.name, popInReversed);
			myAnimation.Play(popInAnimation.name);
			// When PopIn is reached through the Update countdown, this returned estimate is
			// discarded.
			estimatedTime = popInDelay + popInAnimation.length;
		}else{
			myAnimator.SetBool("active", true);
			estimatedTime = popInDelay + myAnimator.GetCurrentAnimatorStateInfo(0).length + 0.1f;
		}
		return estimatedTime;
	}
	
	private float PopOut()
	{
		float estimatedTime = 0.0f;
		if (myAnimation && !myAnimator){
			ResetAnimation(popOutAnimation.name, popOutReversed);
			myAnimation.Play(popOutAnimation.name);
			estimatedTime = popOutDelay + popOutAnimation.length;
		}else{
			myAnimator.SetBool("active", false);
			estimatedTime = popOutDelay + myAnimator.GetCurrentAnimatorStateInfo(0).length + 0.1f;
		}
		return estimatedTime;
	}
}
