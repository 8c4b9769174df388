using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Popup : MonoBehaviour
{
	public string popupID;                      // ID of the popup, needs to be unique and the same ID should be used for the popupbutton
	public float popInDelay;

	private float popInTime = 0.0f;				// Becomes larger than zero if the popup is currently popping in
	private float popOutTime = 0.0f;			// Becomes larger than zero if the popup is currently popping out
	private float delay; 

	private Animator popupAnimator;
	private List<PopupAnimation> popupAnimations = new List<PopupAnimation>();

	private string popInSound = "sfx_popup_open";

	#region MonoFunctions

	private void Awake()
	{
		popupAnimator = GetComponent<Animator>();
		PopupAnimation[] animations = GetComponentsInChildren<PopupAnimation>();

		foreach (PopupAnimation p in animations)
			popupAnimations.Add(p);
	}

	private void OnEnable()
	{
		popInTime = 0;
		popOutTime = 0;
		delay = popInDelay;
		
		if(delay > 0.0f && popupAnimator)
			popupAnimator.SetBool("active", false);
	}
	
	private void Update () 
	{
		if (delay <= 0.0f)
		{
			if (Time.realtimeSinceStartup > popInTime && popInTime != 0.0f)
			{
				UIManager.Instance.PopupHasPopedIn(this);
				popInTime = 0;
			}
			else if (Time.realtimeSinceStartup > popOutTime && popOutTime != 0.0f)
			{
				UIManager.Instance.PopupHasPopedOut(this);
				popOutTime = 0;
			}
		}
		else
		{
			delay -= Time.deltaTime;
			if(delay <= 0.0f)
			{
				if(popupAnimator)
					popupAnimator.SetBool("active", true);
			
				PopIn();
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape))		// Close popup when pressing Escape
		{
			PopOut();
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Make the popup pop in
	/// </summary>
	public void PopIn()
	{
		if(delay <= 0.0f)
		{
            // Make the fade in
            UIManager.Instance.popupFade.SetBool("active", true);

			popInTime = Time.realtimeSinceStartup;
			for (int i = 0; i < popupAnimations.Count; i++)
			{
				float time = popupAnimations[i].PlayAnimation(PopupAnimation.moveState.PopIn);
				popInTime = Mathf.Max(popInTime, Time.realtimeSinceStartup + time);
			}

			MasterAudio.PlaySound(popInSound);
		}
	}

	/// <summary>
	/// Make the popup pop out
	/// </summary>
	public void PopOut()
	{
		// Make the fade out
		UIManager.Instance.popupFade.SetBool("active", false);

		popOutTime = Time.realtimeSinceStartup;
		for (int i = 0; i < popupAnimations.Count; i++)
		{
			float time = popupAnimations[i].PlayAnimation(PopupAnimation.moveState.PopOut);
			popOutTime = Mathf.Max(popOutTime, Time.realtimeSinceStartup + time);
		}
	}

	#endregion
}
