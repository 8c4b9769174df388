/*
 * A star that lights up while a cord passes through it and counts as collected when the cord ends
 * the level nearby. After the play event, Enable arms its collider. Update then waits two seconds
 * and runs a countdown of timer seconds, shown by a UV offset, and removes the star if time runs
 * out first. Trigger enter and exit report activation to GameplayManager, which returns the active
 * count used to pick a sound. Activate, Deactivate and Toggle switch the collider and the
 * 'deactivated' animator state, and a restart or death event resets everything.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Star : MonoBehaviour {
	public bool startActive = true;
	public float timer;
	public ParticleSystem glareParticle, setToActiveParticle;
	public float glareTimer, glareStartDelay;

	[HideInInspector]
	public bool starActive;

	string star1ActivatedSound = "sfx_star_activated01";
	string star2ActivatedSound = "sfx_star_activated02";
	string star3ActivatedSound = "sfx_star_activated03";
	string starDeactivedSound = "sfx_star_deactivated";

	AnimateUV starCounterUV;
	CircleCollider2D myCollider;
	Animator animator;
	CordManager cordManager;
	GameplayManager gameplayManager;
	float delay, duration;
	int colliders;
	bool paused;
	/// <summary>
	/// pauseTime totals the seconds the collider was off or the star was paused since the countdown
	/// started. It is subtracted from the elapsed time, so the UV countdown stands still meanwhile.
	/// </summary>
	float startTime, timeSinceStart, pauseTime;
	bool removed;
	float glareDelay;

	void Start () {
		myCollider = GetComponent<CircleCollider2D>();
		animator = GetComponent<Animator>();
		starCounterUV = GetComponent<AnimateUV>();
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		cordManager = GameObject.Find("_CordManager").GetComponent<CordManager>();
		gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();

		starActive = false;
		duration = timer;
		startTime = Time.time;
		glareDelay = glareTimer + glareStartDelay;
		removed = false;
		if (!startActive) {
			myCollider.enabled = false;
			animator.SetBool("deactivated", true);
		}
	}

	public void Restart () {
		paused = false;
		colliders = 0;
		starActive = false;
		animator.SetBool("collected", false);
		animator.SetBool("active", false);
		animator.Play("Start");
		myCollider.enabled = false;
		duration = timer;
		delay = 0;
		glareDelay = glareTimer + glareStartDelay;
		pauseTime = 0;
		removed = false;
		if (starCounterUV) {
			starCounterUV.UVOffset.x = 0;
		}
	}

	public void Enable () {
		if (!animator.GetBool("deactivated")) {
			myCollider.enabled = true;
		}
		else {
			myCollider.enabled = false;
		}
		duration = timer;
		startTime = Time.time;
		delay = 0;
		if (!startActive) {
			myCollider.enabled = false;
			animator.SetBool("deactivated", true);
		}
	}

	public void Pause (bool pause) {
		paused = pause;
	}

	void Update () {
		if (myCollider.enabled && !paused) {
			// The first two seconds with an enabled collider are a grace period. startTime is
			// taken when it ends, so the countdown starts from there.
			if (delay > 2f) {
				if (duration > 0) {
					timeSinceStart = Time.time - (startTime + pauseTime);

					// This is the fraction of the timer used: with timer 10, 5 seconds since the
					// grace period and no pause, p is 0.5 and the UV offset is -0.25.
					float p = timeSinceStart / timer;

					if (starCounterUV) {
						starCounterUV.UVOffset.x = Mathf.Lerp(0, -0.5f, p);
					}

					duration -= Time.deltaTime;
				}
				else if (duration < 0f) {
					TimeIsUp();
				}
			}
			else {
				delay += Time.deltaTime;
				if (delay > 2f) {
					startTime = Time.time;
					pauseTime = 0;
				}
			}
		}
		else {
			pauseTime += Time.deltaTime;
		}

		// The glare first fires after glareTimer plus glareStartDelay, then every glareTimer
		// seconds. It plays only while the star is idle, meaning not active, not deactivated and
		// not collected.
		if (!removed) {
			glareDelay -= Time.deltaTime;
			if (glareDelay <= 0f) {
				if (!starActive && !animator.GetBool("deactivated") && !animator.GetBool("collected")) {
					glareParticle.Play();
				}
				glareDelay = glareTimer;
			}
		}
	}

	void TimeIsUp () {
		if (!animator.GetBool("collected")) {
			duration = 0;
			myCollider.enabled = false;
			animator.Play("Removed");
			removed = true;
		}
	}

	void OnGameEvent (GameplayState state) {
		if (this == null)
			return;
		if (state == GameplayState.restart || state == GameplayState.died) {
			Restart();
		}
		else if (state == GameplayState.play) {
			Enable();
		}
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.CompareTag("Cord")) {
			colliders = 1;
			if (colliders > 0) {
				animator.SetBool("active", true);
				setToActiveParticle.Play();
				starActive = true;
				int activeCount = gameplayManager.StarActivated(starActive);

				PlayActivatedSound(activeCount);
			}
		}
	}

	void OnTriggerExit2D (Collider2D col) {
		if (col.CompareTag("Cord")) {
			if (colliders > 0) {
				colliders = 0;
			}

			if (colliders <= 0) {
				// Collection needs the cord to be in gameOver state with its handle within 3
				// units. Any other exit turns the star off again and reports it as inactive.
				var distance = Vector2.Distance(cordManager.GetHandlePosition(col.transform), transform.position);
				if (cordManager.GetState(col.transform) == CordManager.CordState.gameOver && distance < 3) {
					gameplayManager.StarCollected(transform);
					animator.SetBool("collected", true);
				}
				else {
					animator.SetBool("active", false);
					starActive = false;
					gameplayManager.StarActivated(starActive);
					MasterAudio.PlaySound(starDeactivedSound);
				}
			}
		}
	}

	/// <summary>
	/// A count of 1 or 2 picks its own sound; any other count, including 0, plays the third.
	/// </summary>
	void PlayActivatedSound (int stars) {
		if (stars == 1) {
			MasterAudio.PlaySound(star1ActivatedSound);
		}
		else if (stars == 2) {
			MasterAudio.PlaySound(star2ActivatedSound);
		}
		else {
			MasterAudio.PlaySound(star3ActivatedSound);
		}
		
	}

	void Activate () {
		if (!removed) {
			myCollider.enabled = true;
			animator.SetBool("deactivated", false);
		}
	}

	void Deactivate () {
		myCollider.enabled = false;
		animator.SetBool("deactivated", true);
	}

	void Toggle () {
		if (myCollider.enabled) {
			myCollider.enabled = false;
			animator.SetBool("deactivated", true);
		}
		else {
			myCollider.enabled = true;
			animator.SetBool("deactivated", false);
		}
	}
}
