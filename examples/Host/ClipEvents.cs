// The host's part of the animation clips that the scenes would hold: when an Animator's bool parameter
// turns to a value (or from the start, for a clip that plays by itself), the clip's event fires after the
// clip's time, scaled by the animator's speed; Animator.Play of the state it is in starts its clips over.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClipEvents : MonoBehaviour
{
	class Clip
	{
		public string parameter;
		public bool value;
		public float length;
		public Action fire;
		public float time;
		public bool fired;
		public bool armed;
	}

	public Animator animator;
	readonly List<Clip> clips = new List<Clip>();

	/// <summary>Fires once each time the bool parameter turns to the value (null parameter: once, from the start) or a Play starts the clip over.</summary>
	public ClipEvents On(string parameter, bool value, float length, Action fire)
	{
		clips.Add(new Clip { parameter = parameter, value = value, length = length, fire = fire, armed = parameter == null });
		return this;
	}

	void Update()
	{
		float dt = (animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * animator.speed;
		foreach (Clip clip in clips.ToArray())
		{
			bool playing = clip.parameter == null || animator.GetBool(clip.parameter) == clip.value;
			if (!playing) { clip.time = 0; clip.fired = false; clip.armed = true; continue; }
			if (clip.fired || !clip.armed) continue;
			clip.time += dt;
			if (clip.time < clip.length) continue;
			clip.fired = true;
			// the clip has ended; a Play of the same state from its event starts the clip over, so its events fire again
			string state = animator.CurrentState();
			animator.Play(state, 0, 1f);
			clip.fire();
			if (animator.CurrentState() == state && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
				foreach (Clip c in clips) { c.time = 0; c.fired = false; }
		}
	}

	public static ClipEvents For(Animator animator)
	{
		ClipEvents events = animator.gameObject.AddComponent<ClipEvents>();
		events.animator = animator;
		return events;
	}
}
