/*
 * Drives a legacy Animation or an Animator after an optional delay, setting playback speed each
 * physics step to currentSpeed times timeScale. Activate pauses by zeroing currentSpeed,
 * Deactivate resumes and Toggle flips, matching the messages ActivatorObject sends. Reaching the
 * popcorn pauses playback when pauseOnGameOver is set, and restart or death rewind to the first
 * frame and rearm the delay.
 */
using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
	public bool startDisabled;
	public float delay;
	public bool playManually;
	public bool pauseOnGameOver = true;

	float timeScale = 1;
	float currentSpeed = 1;
	float waitToPlay;
	bool playing;
	string clipName;
	float currentNormalizedTime;

	Animation objectAnimation;
	Animator objectAnimator;

	void Start()
	{
		objectAnimation = GetComponent<Animation>();
		objectAnimator = GetComponent<Animator>();

		if (objectAnimation)
		{
			objectAnimation.playAutomatically = false;
			clipName = objectAnimation.clip.name;

			if (playManually)
			{
				objectAnimation.Stop();
			}
		}
		else if (objectAnimator)
		{
			objectAnimator.StopPlayback();
		}

		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

		waitToPlay = delay;
		if (!startDisabled && waitToPlay == 0)
		{
			Play();
		}
	}

	void FixedUpdate()
	{
		// The countdown may overshoot below zero and is snapped to zero one step later: a delay of
		// 0.05 with 0.02 steps gives 0.03, 0.01, -0.01, then 0 and Play.
		if (waitToPlay > 0)
		{
			waitToPlay -= Time.deltaTime;
		}
		else if (waitToPlay < 0)
		{
			waitToPlay = 0;
		}

		if (waitToPlay == 0 && !playing && !startDisabled)
		{
			Play();
		}

		if (objectAnimation)
		{
			// advance frame manually
			if (playManually && playing)
			{
				// Manual mode accumulates clip time in seconds and samples the pose itself, so a
				// speed of zero freezes it exactly.
				currentNormalizedTime = currentNormalizedTime + Time.fixedDeltaTime * currentSpeed * timeScale;
				objectAnimation.clip.SampleAnimation(this.gameObject, currentNormalizedTime);
			}
			// speed parameter
			else if (!playManually)
			{
				objectAnimation[clipName].speed = currentSpeed * timeScale;
			}
		}
		else if (objectAnimator)
		{
			objectAnimator.speed = currentSpeed * timeScale;
		}
	}

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
			return;

		switch (state)
		{
			case GameplayState.restart:
			case GameplayState.died:
			{
				Restart();
			}
			break;
			case GameplayState.reachedPopcorn:
			{
				if (pauseOnGameOver)
				{
					Activate();
				}
			}
			break;
		}
	}

	void Restart()
	{
		if (objectAnimation)
		{
			if (playManually)
			{
				objectAnimation.clip.SampleAnimation(this.gameObject, 0);
			}
			else
			{
				objectAnimation.enabled = true;
				objectAnimation.Rewind();
				objectAnimation.Sample();
				objectAnimation.Stop();
			}
		}
		else if (objectAnimator)
		{
			objectAnimator.Play(0, 0, 0);
		}

		currentNormalizedTime = 0;
		currentSpeed = 1;
		timeScale = 1;

		waitToPlay = delay;
		// Clearing playing lets FixedUpdate call Play again once the delay runs out.
		playing = false;
	}

	void Play()
	{
		// Resets speed, so an Activate received during the delay is undone once playback starts.
		currentSpeed = 1;
		if (objectAnimation && !playManually)
		{
			objectAnimation.Play();
		}
		if (objectAnimator)
		{
			objectAnimator.Play(0, 0, 0);
		}
		playing = true;
	}

	void Activate()
	{
		currentSpeed = 0;
	}

	void Deactivate()
	{
		currentSpeed = 1;
	}

	void Toggle()
	{
		if (currentSpeed == 1)
		{
			currentSpeed = 0;
		}
		else
		{
			currentSpeed = 1;
		}
	}

	public void SetTimeScale(float scale)
	{
		timeScale = scale;
	}
}
