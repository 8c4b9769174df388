/*
 * Rope-driven button that counts Cord colliders in its trigger and slides between the off and on
 * heights. It calls ButtonIn or ButtonOut on the parent ActivatorObject when it reaches or leaves
 * the on height. Its child outer collider feeds the same count through OuterColliderChanged, and
 * each trigger exit schedules a recheck in FixedUpdate. Restart and death events put it back at
 * the off height with an empty count.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ActivatorButton : MonoBehaviour
{
	public float OnPosition;
	public float OffPosition;

	string buttonInSound = "sfx_activator_button_in";
	string buttonOutSound = "sfx_activator_button_out";

	/// <summary>
	/// Cord contacts; trigger entries stop adding at 2, but OuterColliderChanged can raise it
	/// further.
	/// </summary>
	int colliders;
	Vector3 onPos;
	Vector3 offPos;
	bool on;
	Collider2D outerCollider;
	bool checkOuterTouch;
	Collider2D touchCollider;
	int skipFrame;

	ActivatorObject activator;

	GameplayManager gameplayManager;
	bool usedOnce;

	void Start()
	{
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

		onPos = new Vector3(0, OnPosition, 0);
		offPos = new Vector3(0, OffPosition, 0);

		GameObject gameplayManagerObj = GameObject.Find("_GameplayManager");
		if (gameplayManagerObj)
			gameplayManager = gameplayManagerObj.GetComponent<GameplayManager>();

		outerCollider = transform.Find("OuterCollider").GetComponent<Collider2D>();
		activator = transform.parent.GetComponent<ActivatorObject>();
	}

	void Update()
	{
		// With exactly one contact neither branch runs, so the button holds wherever it is;
		// movement is one unit per second.
		if (colliders > 1)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, onPos, Time.deltaTime);
		}
		else if (colliders == 0)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, offPos, Time.deltaTime);
		}

		// check for on/off transform changed
		float dist = Vector2.Distance(transform.localPosition, onPos);

		// The on flag makes each crossing of the 0.01 threshold fire once, and usedOnce reports
		// only the first press per attempt.
		if (dist < 0.01f && !on)
		{
			on = true;
			activator.ButtonIn();

			if (!usedOnce)
			{
				usedOnce = true;
				if (gameplayManager)
					gameplayManager.UsedButton();
			}

			MasterAudio.PlaySound(buttonInSound);
		}
		else if (dist > 0.01f && on)
		{
			on = false;
			activator.ButtonOut();

			MasterAudio.PlaySound(buttonOutSound);
		}
	}

	// The fixedUpdate is used to get a delay on the check if the collider is still there while
	// the trigger exit is being called before it's frame is grabbed
	void FixedUpdate()
	{
		if (touchCollider == null)
			return;

		// The first physics step after an exit raises skipFrame to 1; the second checks whether
		// the outer collider still touches the leaving Cord and zeroes the count if not.
		if (checkOuterTouch && skipFrame == 1)
		{
			if (!outerCollider.IsTouching(touchCollider))
			{
				colliders = 0;
			}

			checkOuterTouch = false;
			skipFrame = 0;
		}
		else if (checkOuterTouch)
		{
			skipFrame++;
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Cord") && colliders < 2)
		{
			colliders++;
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.CompareTag("Cord") && colliders > 0)
		{
			colliders--;
			checkOuterTouch = true;
			touchCollider = col;
		}
	}

	public void OuterColliderChanged(bool entered)
	{
		if (entered)
		{
			colliders++;
		}
		else
		{
			colliders = 0;
		}
	}

	public Transform GetLastCollider()
	{
		return touchCollider.transform;
	}

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
			return;

		switch (state)
		{
			case GameplayState.restart:
			case GameplayState.died: {
				transform.localPosition = offPos;
				on = false;
				colliders = 0;
				usedOnce = false;
			}
			break;
		}
	}
}
