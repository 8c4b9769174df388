/*
 * Lets the player tap, pull or scratch the part of a character under this object's collider.
 * Update keeps the object on its follow point, then CheckInput tracks mouse press and release, the
 * pull direction and the scratch motion. It then acts by mode: a tap fires once, a scratch drives
 * an intensity parameter and the FADEBUS volume, and a pull feeds a direction. Activate succeeds
 * only while the base layer is in requiredStateToActivate, and Deactivate clears the bool and
 * stops sounds. A hold is cancelled once CordManager reports the handle in the update state.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class CharacterInteraction : MonoBehaviour 
{
	public enum NeededToActivate
	{
		Tap,
		Pull,
		Scratch
	}

	public string requiredStateToActivate = "Idles";

	public NeededToActivate neededToActivate;
	public string boolToActivate;
	public string soundToPlay;
	public Animator characterAnimator;
	public Transform characterHandle;
	public Transform followPoint;

	string scratchIntensity = "Scratch Intensity";

	float scratchBlend = 0.0f;
	private float scratchCooldown = 0.0f;

	private bool holdingCollider = false;

	private bool scratching = false;

	private bool active = false;

	private float dirY = 0.0f;
	private float dirX = 0.0f;

	Vector3 startPos;

	Camera activeCamera;

	GameplayManager gameplayManager;

	CordManager cordManager;

	string tailPullSound = "sfx_character_pulltail";
	string scratchBackSound = "sfx_character_scratchback";

	//This should be the name of the group the song containing our song-part is in.
	private string FADEBUS = "FADEBUS";

	// Use this for initialization
	void Start () 
	{
		GameObject managerObject = GameObject.Find ("_GameplayManager");
		if (managerObject)
		{
			gameplayManager = managerObject.GetComponent<GameplayManager>();
		}

		managerObject = GameObject.Find ("_CordManager");
		if (managerObject)
		{
			cordManager = managerObject.GetComponent<CordManager>();
		}

		GetCamera ();

		// A new child is created under the original followPoint at this object's position and
		// becomes the follow point, so this object moves with that parent. startPos keeps the
		// initial world position as the origin for pull direction.
		GameObject point = new GameObject();
		point.name = gameObject.name+"_root";
		point.transform.position = transform.position;
		point.transform.parent = followPoint;
		followPoint = point.transform;

		startPos = followPoint.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While a popup is open, nothing runs, not even following.
		if (UIManager.Instance.popupActive)
		{
			return;
		}
		transform.position = followPoint.position;

		CheckInput ();

		// should not be able to interact with the character while the rope is in play
		if(cordManager && holdingCollider && cordManager.GetState(characterHandle) == CordManager.CordState.update)
		{
			holdingCollider = false;
			Deactivate ();
		}

		// holdingCollider is cleared in the same frame, so a tap calls Activate once per press and
		// the mouse release never reaches Deactivate.
		if (neededToActivate == NeededToActivate.Tap && holdingCollider)
		{
			if (!active)
			{
				Activate();
			}
			else if (!holdingCollider && active)
			{
				active = false;
			}

			holdingCollider = false;
		}
		else if (neededToActivate == NeededToActivate.Scratch && holdingCollider)
		{
			if (!active)
			{
				Activate();
			}

			float cur = characterAnimator.GetFloat(scratchIntensity);

			// A scratchCooldown of 0.1 or less means little recent motion, and intensity drops 1
			// per second. Above 0.3 it rises 1 per second, and in between it holds.
			if (scratchCooldown <= 0.1f)
			{
				scratchBlend = cur - Time.deltaTime;
			}
			else if (scratchCooldown > 0.3f)
			{
				scratchBlend = cur + Time.deltaTime;
			}

			scratchBlend = Mathf.Clamp01(scratchBlend);

			MasterAudio.SetBusVolumeByName(FADEBUS, scratchBlend);

			characterAnimator.SetFloat(scratchIntensity, scratchBlend);
		}
		else if (neededToActivate == NeededToActivate.Pull && holdingCollider)
		{
			if (!active)
			{
				Activate();
			}

			characterAnimator.SetFloat("DirX", dirX);
			characterAnimator.SetFloat("DirY", dirY);
		}
	}

	void CheckInput()
	{
		if (!activeCamera)
		{
			GetCamera();
		}
		else if (!activeCamera.enabled)
		{
			GetCamera();
		}

		if (Input.GetMouseButtonDown(0) && !holdingCollider)
		{
			// A zero-direction raycast tests only the point under the cursor.
			RaycastHit2D hit = Physics2D.Raycast(activeCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

				if (hit && hit.collider.gameObject == this.gameObject)
				{
					holdingCollider = true;
				}
		}
		else if (Input.GetMouseButtonUp(0) && holdingCollider)
		{
			holdingCollider = false;
			Deactivate();
		}

		if (!holdingCollider)
		{
			return;
		}


		float x = Input.GetAxis("Mouse X");
		float y = Input.GetAxis("Mouse Y");

		Vector3 pos = activeCamera.ScreenToWorldPoint(Input.mousePosition);
		// The unit offset from startPos is scaled by 2.5 and clamped: x 0.6 gives 1.5, clamped to
		// 1. Outside the main menu it is multiplied by 5, giving a range of -5 to 5.
		dirX = Mathf.Clamp((pos-startPos).normalized.x*2.5f, -1.0f, 1.0f);
		dirY = Mathf.Clamp((pos-startPos).normalized.y*2.5f, -1.0f, 1.0f);

		if (!GameManager.Instance.inMainMenu)
		{
			dirX *= 5.0f;
			dirY *= 5.0f;
		}

		if (x < 0.0f)
		{
			x = -x;
		}

		if (y < 0.0f)
		{
			y = -y;
		}

		// Any mouse movement above 0.01 per frame counts as scratching. scratchCooldown rises or
		// falls by deltaTime and stays within 0 to 1.
		float combined = x + y;

		if (combined > 0.01f)
		{
			scratching = true;
		}
		else
		{
			scratching = false;
		}

		if (scratching)
		{
			scratchCooldown += Time.deltaTime;
		}
		else
		{
			scratchCooldown -= Time.deltaTime;
		}

		scratchCooldown = Mathf.Clamp01(scratchCooldown);
	}

	void GetCamera()
	{
		if (gameplayManager)
		{
			activeCamera = gameplayManager.GetActiveCamera();
		}
		else
		{
			// Falls back to an object named BackgroundCamera when there is no GameplayManager.
			activeCamera = GameObject.Find("BackgroundCamera").GetComponent<Camera>();
		}

	}

	void Activate()
	{
		if (!characterAnimator.GetCurrentAnimatorStateInfo(0).IsName(requiredStateToActivate))
		{
			return;
		}

		// Only Scratch and Pull set active, so Tap calls Activate again on every press.
		scratchBlend = 0.0f;
		if (neededToActivate == NeededToActivate.Scratch)
		{
			MasterAudio.PlaySound(scratchBackSound);
			characterAnimator.SetFloat(scratchIntensity, scratchBlend);
			active = true;
		}
		if (neededToActivate == NeededToActivate.Pull)
		{
			MasterAudio.PlaySound(tailPullSound);
			active = true;
		}

		// The bool and soundToPlay fire only when the bool goes from false to true.
		if (!String.IsNullOrEmpty(boolToActivate) && !characterAnimator.GetBool(boolToActivate))
		{
			characterAnimator.SetBool(boolToActivate, true);
			if (!String.IsNullOrEmpty(soundToPlay))
			{
				MasterAudio.PlaySound(soundToPlay);
			}
		}
	}

	void Deactivate()
	{
		if (!String.IsNullOrEmpty(boolToActivate))
		{
			characterAnimator.SetBool(boolToActivate, false);
		}

		if (neededToActivate == NeededToActivate.Scratch)
		{
			MasterAudio.StopAllOfSound(scratchBackSound);
		}

		// Stops the fade bus in every mode, not only Scratch.
		MasterAudio.StopBus(FADEBUS);

		active = false;
	}
}
