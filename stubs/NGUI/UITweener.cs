// Stand-in for NGUI's UITweener with TweenPosition, TweenScale and TweenRotation: while enabled, a tween
// runs its factor from 0 to 1 (or back) over duration seconds after a delay, times speed, once, looping
// or ping-ponging, and sets its transform's local value; a Once tween then disables itself and runs
// onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public float speed = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;
	float direction = 1f;
	bool started;
	float startTime;

	public float tweenFactor
	{
		get => factor;
		set => factor = Mathf.Clamp01(value);
	}

	float Now => ignoreTimeScale ? Time.unscaledTime : Time.time;

	void Start()
	{
		Update();
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			started = true;
			startTime = Now + delay;
			delta = 0f;
		}
		if (Now < startTime) return;
		factor += (duration > 0f ? delta / duration : 1f) * direction * speed;
		if (style == Style.Loop && (factor > 1f || factor < 0f))
			factor -= Mathf.Floor(factor);
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		if (style == Style.Once && (duration == 0f || factor > 1f || factor < 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(factor);
	}

	public void PlayForward() => Play(true);
	public void PlayReverse() => Play(false);

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		if (!enabled)
		{
			enabled = true;
			started = false;
		}
		Update();
	}

	public void ResetToBeginning()
	{
		started = false;
		factor = direction < 0f ? 1f : 0f;
		Sample(factor);
	}

	/// <summary>
	/// The subclasses here lerp straight from "from" to "to" by the raw factor. NGUI's UITweener
	/// first shapes the factor with its easing method and animation curve, and this stub has
	/// neither.
	/// </summary>
	protected abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float f) => transform.localPosition = Vector3.LerpUnclamped(from, to, f);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float f) => transform.localScale = Vector3.LerpUnclamped(from, to, f);
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float f) => transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, f));
}
