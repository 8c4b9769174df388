/*
 * Drives a character's body and tongue Animators from the cord state of its tongue handle, which
 * it reads each frame from a CordManager found by object name. Update turns that state and the
 * tongue length into animator parameters and layer weights: a startup delay, a tweened idle blend,
 * mouth and stretch blends, eye tracking with blinking, tongue direction, mouth offsets and a
 * smoothed food-progress layer. AnimationEvent maps string IDs to changes in animator booleans,
 * colliders and cord states, so the start, pull, reset, zap and eat sequences advance one event at
 * a time. Restart or death messages call Restart, which clears that state. RandomizeIdle
 * alternates the idle target between 0 and 1 and picks a fresh random clip for the side being
 * blended toward.
 */
using System;
using UnityEngine;

public class Character : MonoBehaviour
{
	/// <summary>
	/// RandomizeUnique halves these counts to get its random index range, e.g. 6 gives indices 0, 1
	/// or 2.
	/// </summary>
	public int idleAnimations = 0;
	public int idleHoldingAnimations = 0;
	public CircleCollider2D handleCollider;

	public Vector2 blinkRandomMinMax;
	public Transform rEye;
	public Transform lEye;

	private EdgeCollider2D tongueCollider;

	/// <summary>
	/// Target of the idle tween; RandomizeIdle only ever sets it to 0 or 1.
	/// </summary>
	private float idleIndex = 0.0f;
	/// <summary>
	/// Previous random values of IdleIndex0Random and IdleIndex1Random, read just before each is
	/// replaced.
	/// </summary>
	private float lastIndex0Idle = 0.0f;
	private float lastIndex1Idle = 0.0f;

	/// <summary>
	/// lerpParam grows by idleLerpSpeed per second while tween is true. RandomizeIdle sets tween,
	/// and Update clears it once lerpParam reaches 1; Restart also clears it. RandomizeIdle ignores
	/// calls while tween is set.
	/// </summary>
	private float lerpParam = 0.0f;
	private bool tween = false;

	/// <summary>
	/// blinkTimer counts up to nextBlink, a random number of seconds drawn from blinkRandomMinMax.
	/// </summary>
	private float nextBlink = 0.0f;
	private float blinkTimer = 0.0f;

	/// <summary>
	/// Counts up to just past 2.5 seconds and is fed to the StartDelay parameter; Restart sets it
	/// back to 0.
	/// </summary>
	private float firstStartDelay = 0.0f;

	private PlaySound sounds;

	private Animator characterAnimator;
	private Animator tongueAnimator;
	private CordManager cordManager;
	private SplineAnimatorClosestPoint tongueFollow;
	private CharacterZapped characterZapped;

	/// <summary>
	/// At 0.2 a full idle tween takes about 5 seconds.
	/// </summary>
	public float idleLerpSpeed = 0.2f;

	string holdingTongueId = "Holding Tongue";
	string pulledInId = "Pulled In";

	// Use this for initialization
	void Start()
	{
		// If no object has this name the field stays null.
		GameObject cordManagerObject = GameObject.Find ("_CordManager");
		if (cordManagerObject)
		{
			cordManager = cordManagerObject.GetComponent<CordManager>();
		}

		// Child objects named Animator, Zapped and Tongue are required, because transform.Find
		// returns null and GetComponent on null throws.
		characterAnimator = transform.Find("Animator").GetComponent<Animator>();
		characterZapped = transform.Find("Zapped").GetComponent<CharacterZapped>();
		tongueAnimator = transform.Find("Tongue").GetComponent<Animator>();

		sounds = GetComponent<PlaySound>();

		tongueFollow = tongueAnimator.transform.Find("TongueStart").GetComponent<SplineAnimatorClosestPoint>();

		// OnGameEvent calls Restart on restart or death messages.
		Messenger.AddListener<GameplayState>("Gameplay Event", new Callback<GameplayState>(OnGameEvent));
		tongueCollider = GetComponentInChildren<EdgeCollider2D>();

		// blink
		nextBlink = UnityEngine.Random.Range (blinkRandomMinMax.x, blinkRandomMinMax.y);

		// idleIndex starts at 0, so this first call tweens the idle blend from 0 to 1.
		RandomizeIdle ();
	}
	
	// Update is called once per frame
	void Update()
	{
		// start delay, so we have a nice sound
		if (firstStartDelay < 2.5f)
		{
			firstStartDelay += Time.deltaTime;
			characterAnimator.SetFloat("StartDelay", firstStartDelay);
		}

		if (tween)
		{
			if (lerpParam < 1.0f)
			{
				lerpParam += (Time.deltaTime * idleLerpSpeed);

				// The tween starts from the opposite end: toward 1 from 0, toward 0 from 1. With
				// idleIndex 1 and lerpParam 0.5, IdleIndex becomes 0.5. Mathf.Lerp clamps its t,
				// so a final step past 1 still lands exactly on the target.
				int startIdleIndex = 0;
				if(idleIndex == 0.0f)
				{
					startIdleIndex = 1;
				}

				float idle = Mathf.Lerp(startIdleIndex, idleIndex, lerpParam);

				characterAnimator.SetFloat("IdleIndex", idle);
			}
			else
			{
				tween = false;
			}
		}

		// The update state is treated as the player holding the tongue.
		CordManager.CordState state = cordManager.GetState(handleCollider.transform);
		if (state == CordManager.CordState.update)
		{
			characterAnimator.SetBool(holdingTongueId, true);
		}
		else
		{
			characterAnimator.SetBool(holdingTongueId, false);
		}

		// *HACK-ISH* collider mouth
		float length = cordManager.GetTongueLength(handleCollider.transform);

		// While held and shorter than 2 units, tongue layer 1 weight rises as the handle nears the
		// tongue start. A distance of 0 gives weight 1, 0.25 gives 0.5, and 0.5 or more gives 0.
		if (length < 2.0f && state == CordManager.CordState.update)
		{
			float blend = Vector2.Distance(handleCollider.transform.position, tongueFollow.transform.position);
			blend = Mathf.Clamp(blend, 0.0f, 0.7f);
			blend = Mathf.InverseLerp(0.0f, 0.5f, blend);

			blend = 1.0f - blend;

			tongueAnimator.SetLayerWeight(1, blend);
		}
		else
		{
			tongueAnimator.SetLayerWeight(1, 0.0f);
		}

		if (state != CordManager.CordState.disabled || tongueAnimator.GetCurrentAnimatorStateInfo(0).IsName(pulledInId))
		{
			// *HACK-ISH* tongue scaling
			length = cordManager.GetTongueLength (handleCollider.transform);
			float maxLength = cordManager.GetTongueMaxLength (handleCollider.transform);

			// InverseLerp clamps, so lengths of 2 or less give 0 stretch, and maxLength gives 1.
			float alpha = Mathf.InverseLerp (2.0f, maxLength, length);

			// Stretch is forced off during the Reset Tongue and Pulled In tongue states.
			if (tongueAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Reset Tongue") || tongueAnimator.GetCurrentAnimatorStateInfo (0).IsName (pulledInId))
			{
				tongueAnimator.SetLayerWeight (2, 0.0f);
			}
			else
			{
				tongueAnimator.SetLayerWeight (2, alpha);
			}
		}

		//// blink and eye movements
		if (state == CordManager.CordState.update && !characterAnimator.GetBool("Reached End"))
		{
			// The direction runs from the midpoint between the eyes to the handle and is not
			// normalized.
			Vector2 eyePos = Vector2.Lerp(rEye.position, lEye.position, 0.5f); 
			Vector2 handlePos = handleCollider.transform.position;
			Vector2 dir = handlePos-eyePos;

			characterAnimator.SetFloat("HandleDirX", dir.x);
			characterAnimator.SetFloat("HandleDirY", dir.y);

			// The eye layer fades in at 2 per second, taking 0.5 s, and fades out at 3 per second.
			if (characterAnimator.GetLayerWeight(3) < 1.0f)
			{
				float eyeWeight = Mathf.Clamp(characterAnimator.GetLayerWeight(3) + Time.deltaTime * 2.0f, 0.0f, 1.0f);
				characterAnimator.SetLayerWeight(3, eyeWeight);
			}

			// Blink turns true when the timer passes nextBlink. On the next frame the else branch
			// clears it and draws a new threshold, so Blink stays true for a single Update.
			if (!characterAnimator.GetBool("Blink"))
			{
				blinkTimer += Time.deltaTime;
				if (blinkTimer > nextBlink)
				{
					characterAnimator.SetBool("Blink", true);
				}
			}
			else if (characterAnimator.GetBool("Blink"))
			{
				nextBlink = UnityEngine.Random.Range (blinkRandomMinMax.x, blinkRandomMinMax.y);
				blinkTimer = 0.0f;
				characterAnimator.SetBool("Blink", false);
			}

		}
		else if (characterAnimator.GetLayerWeight(3) > 0.0f)
		{
			float eyeWeight = Mathf.Clamp(characterAnimator.GetLayerWeight(3) - Time.deltaTime * 3.0f, 0.0f, 1.0f);
			characterAnimator.SetLayerWeight(3, eyeWeight);
		}
		////


		//// set tongue rot-dir when holding
		if (state == CordManager.CordState.update || state == CordManager.CordState.pullBack)
		{
			Vector3 dir = tongueFollow.GetDirection().normalized;

			characterAnimator.SetFloat("DirX", dir.x);
			characterAnimator.SetFloat("DirY", dir.y);			
		}
		////

		//// pull front tongue up and down
		if (state != CordManager.CordState.died)
		{
			float alpha = tongueFollow.GetAlpha();
			// Maps 0 to -1, 0.5 to 0 and 1 to 1.
			alpha = alpha * 2.0f - 1.0f;
			characterAnimator.SetFloat("MouthLerpX", alpha);

			Vector3 dir = tongueFollow.GetDirection().normalized;
			length = cordManager.GetTongueLength(handleCollider.transform);
			// Length is scaled over 0 to 5 and multiplied by the direction's y, e.g. length 2.5
			// with dir.y -1 gives -0.5.
			float moveDownAlpha = Mathf.InverseLerp(0.0f, 5.0f, length);
			moveDownAlpha = Mathf.Clamp(moveDownAlpha * dir.y, -1.0f, 1.0f);
			characterAnimator.SetFloat("MouthLerpY", moveDownAlpha);
		}
		////


		//// set anim progress blend
		// 0.0f = open mouth - 0.5f = open highest
		float foodAnimationProgress = 0.0f;
		if (state != CordManager.CordState.died)
		{
			float maxLength = cordManager.GetTongueMaxLength (handleCollider.transform);
			length = cordManager.GetTongueLength(handleCollider.transform);
			bool reachedEnd = characterAnimator.GetBool("Reached End");

			// Uses a 0.2 margin: with maxLength 6, a length of 5.8 counts as the end. Sound 0
			// starts only on the frame Reached End turns true. While the tongue is short it is
			// told to stop every frame.
			if (length + 0.2f >= maxLength && !reachedEnd)
			{
				characterAnimator.SetBool("Reached End", true);
				// show object holding anim
				sounds.PlaySoundEffect (0);
				reachedEnd = true;
			}
			else if (length + 0.2f < maxLength)
			{
				characterAnimator.SetBool("Reached End", false);
				// stop showing object holding anim
				sounds.StopSoundEffect (0);
				reachedEnd = false;
			}

			if (reachedEnd)
			{
				foodAnimationProgress = 0.0f;
			}
			else
			{
				// With maxLength 5.5 and length 3.5, progress is 0.5.
				foodAnimationProgress = Mathf.InverseLerp(1.5f, maxLength, length);
			}
		}

		float animationProgress = characterAnimator.GetLayerWeight(1);
		// Each frame the layer weight moves deltaTime*15 of the way toward its target, a quarter
		// at 60 fps. Lerp clamps t, so at 15 fps or slower it snaps straight to the target. After
		// death the target is 0, so the layer eases out.
		foodAnimationProgress = Mathf.Lerp(animationProgress, foodAnimationProgress, Time.deltaTime * 15.0f);
		characterAnimator.SetLayerWeight(1, foodAnimationProgress);
		////
	}

	/// <summary>
	/// Each branch matches one exact event ID, and unknown IDs do nothing. Some come in pairs:
	/// RESETTONGUE begins a reset that TONGUERESET finishes, and ENABLETONGUE turns colliders off
	/// until TONGUEENABLED turns them back on.
	/// </summary>
	public void AnimationEvent(string eventID)
	{
		if (eventID == "RESETTONGUE")
		{
			characterAnimator.SetBool("Reset Tongue", true);
			characterAnimator.SetBool("Spiked", false);

			characterAnimator.SetBool("Pull Back", false);
			sounds.PlaySoundEffect (2);

			// When zapped, the tongue is pulled in instead and the colliders are left as they are.
			if (!characterAnimator.GetBool("Zapped"))
			{
				tongueAnimator.SetBool("Reset", true);
				tongueAnimator.SetLayerWeight(2, 0.0f); // yes, this is for "reset"

				// Both animators get the tongue's current direction, so the reset starts from
				// where the tongue points.
				Vector3 dir = tongueFollow.GetDirection().normalized;
				tongueAnimator.SetFloat("DirX", dir.x);
				tongueAnimator.SetFloat("DirY", dir.y);	
				characterAnimator.SetFloat("DirX", dir.x);
				characterAnimator.SetFloat("DirY", dir.y);			

				tongueCollider.enabled = false;
				handleCollider.enabled = false;
			}
			else
			{
				tongueAnimator.SetBool("Pull In", true);
			}
		}
		else if (eventID == "TONGUERESET")
		{
			characterAnimator.SetBool("Reset Tongue", false);
			characterAnimator.SetBool("Pull Back", false);
			tongueAnimator.SetBool("Reset", false);
			tongueCollider.enabled = true;
			handleCollider.enabled = true;

			tongueFollow.ResetTongue();
		}
		else if (eventID == "ENABLETONGUE")
		{
			// Puts the cord back in waiting and re-places the handle while the start animation
			// plays with colliders off.
			cordManager.SetState(CordManager.CordState.waiting, handleCollider.transform);
			tongueAnimator.SetBool("Start", true);
			tongueCollider.enabled = false;
			handleCollider.enabled = false;
			cordManager.ResetHandlePosition(this);
		}
		else if (eventID == "RESETHANDLEPOS")
		{
			cordManager.ResetHandlePosition (this);
		}
		else if (eventID == "TONGUEENABLED")
		{
			tongueAnimator.SetBool("Start", false);
			tongueCollider.enabled = true;
			handleCollider.enabled = true;
		}
		else if (eventID == "IDLEENDED")
		{
			RandomizeIdle();
		}
		else if (eventID == "CHEWPOPCORN")
		{
			characterAnimator.SetBool("Chew Popcorn", true);
			characterAnimator.SetBool("Pull Back", false);
			tongueAnimator.SetBool("Pull In", true);
		}
		else if (eventID == "ATEPOPCORN")
		{
			characterAnimator.SetBool("Chew Popcorn", false);
			// Only the handle collider is turned off; the tongue collider stays as it was.
			handleCollider.enabled = false;
		}
		else if (eventID == "RESETINTERACTIONS")
		{
			characterAnimator.SetBool("Poke Right Eye", false);
			characterAnimator.SetBool("Poke Left Eye", false);
			characterAnimator.SetBool("Pull Tail", false);
			characterAnimator.SetBool("Scratch Belly", false);
		}
		else if (eventID == "SPIKED")
		{
			characterAnimator.SetBool("Spiked", true);
			characterAnimator.SetBool("Start Pull", false);
			characterAnimator.SetBool("Pull Back", false);
		}
		else if(eventID == "ZAPPED")
		{
			characterAnimator.SetBool("Zapped", true);
			characterZapped.StartZapp();
		}
		else if (eventID == "ENDZAPP")
		{
			// The cord is handed back in pullBack, which Update treats like holding when it sets
			// tongue direction.
			cordManager.SetState(CordManager.CordState.pullBack, handleCollider.transform);
			characterZapped.EndZapp();
		}
		else if (eventID == "RESETZAPP")
		{
			cordManager.SetState(CordManager.CordState.waiting, handleCollider.transform);

			characterAnimator.SetBool("Zapped", false);
			characterAnimator.SetBool("Reset Tongue", false);
			tongueAnimator.SetBool("Pull In", false);
			// Jumps the tongue straight to Reset Tongue instead of waiting for a transition.
			tongueAnimator.Play("Reset Tongue");
			characterZapped.Reset();
		}
		else if (eventID == "PULLBACKTONGUE")
		{
			characterAnimator.SetBool("Pull Back", true);
		}
		else if (eventID == "PULLSTARTED")
		{
			characterAnimator.SetBool("Start Pull", true);
			sounds.PlaySoundEffect (1);
		}
		else if (eventID == "PULLSTARTEDDONE")
		{
			characterAnimator.SetBool("Start Pull", false);
		}
	}

	void OnGameEvent(GameplayState state)
	{
		// Unity's overloaded == is true once this component is destroyed, so the handler does
		// nothing for a dead object still subscribed.
		if (this == null)
		{
			return;
		}
		
		if (state == GameplayState.restart || state == GameplayState.died)
		{
			Restart ();
		}
	}

	void Restart()
	{
		tween = false;
		characterAnimator.SetBool("Reset Tongue", false);
		characterAnimator.SetBool("Chew Popcorn", false);
		characterAnimator.SetBool("Pull Back", false);
		characterAnimator.SetBool("Start Pull", false);
		characterAnimator.SetBool("Spiked", false);
		characterAnimator.SetBool("Zapped", false);
		characterAnimator.SetBool("Holding Tongue", false);
		tongueAnimator.SetBool("Reset", false);
		tongueAnimator.SetBool("Start", false);
		tongueAnimator.SetBool("Pull In", false);

		// Both animators restart their base layer at time 0. The colliders are turned off below,
		// and TONGUEENABLED and TONGUERESET are the branches that turn them back on.
		characterAnimator.Play("LevelStart", 0, 0.0f);
		tongueAnimator.Play("Start", 0, 0.0f);
		characterZapped.Reset();

		// tween was cleared above, so this call is not ignored.
		RandomizeIdle();

		tongueCollider.enabled = false;
		handleCollider.enabled = false;

		blinkTimer = 0.0f;
		firstStartDelay = 0.0f;
		nextBlink = UnityEngine.Random.Range (blinkRandomMinMax.x, blinkRandomMinMax.y);

		characterAnimator.SetBool("Blink", false);
	}
	
	void RandomizeIdle()
	{
		if (!tween)
		{
			// The holding clip count is used when the base layer is in Moving Idle.
			bool holdingAnim = characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Moving Idle");
			if (idleIndex == 0.0f)
			{
				// go from 0.0f to 1.0f
				idleIndex = 1.0f;
				// The side being blended toward gets a new random clip, different from its
				// previous one where possible.
				lastIndex1Idle = characterAnimator.GetFloat("IdleIndex1Random");
				characterAnimator.SetFloat("IdleIndex1Random", RandomizeUnique(lastIndex1Idle, holdingAnim));
			}
			else
			{
				// go from 1.0f to 0.0f
				idleIndex = 0.0f;
				lastIndex0Idle = characterAnimator.GetFloat("IdleIndex0Random");
				characterAnimator.SetFloat("IdleIndex0Random", RandomizeUnique(lastIndex0Idle, holdingAnim));
			}
			lerpParam = 0.0f;

			tween = true;
		}
	}

	float RandomizeUnique(float lastValue, bool holdingAnimation)
	{
		// Makes up to 10 draws in the range [0, animationCount) until one differs from lastValue.
		// With a count of 0 or 1 every draw is 0, so lastValue can come back unchanged.
		float retVal = lastValue;

		int animationCount = 0;
		if (holdingAnimation)
		{
			// holding animations is double the other animations 
			// because of sfx being the same for both
			animationCount = idleHoldingAnimations/2;
		}
		else
		{
			animationCount = idleAnimations/2;
		}

		// make sure we do not get the same idle animation twice
		for (int i = 10; retVal == lastValue && i > 0; i--)
		{
			retVal = UnityEngine.Random.Range(0, animationCount);
		}

		return retVal;
	}
}
