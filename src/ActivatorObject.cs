/*
 * Hub behind a button: ButtonIn and ButtonOut send each linked target an Activate, Deactivate or
 * Toggle message, switch the on and off lights, and report presses to SolutionManager. At Start
 * every target with a cableTarget gets a copy of the child Cable plus a free middle body hung on
 * springs from the cable's two caps, and the template is then destroyed. Update redraws each cable
 * through start, middle and target every frame. Gameplay events reset it, and after reachedPopcorn
 * presses are dropped unless sendMessageOnGameOver is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivatorObject : MonoBehaviour
{
	[System.Serializable]
	public class Target
	{
		public GameObject target;
		public Transform cableTarget;
		public bool inverseFunctionality;
		public bool toggleFunctionality;

		[HideInInspector]
		public RoundedCurveRenderer cable;
		[HideInInspector]
		public GameObject cableMiddlePoint;
		[HideInInspector]
		public Vector3 cableTargetLastPos;
		[HideInInspector]
		public List<Vector3> cablePoints = new List<Vector3>(3);
	}
	[System.Serializable]
	public class Lights
	{
		public SpriteRenderer on;
		public SpriteRenderer off;
	}

	public List<Target> targets;
	public Lights activatorLights;
	public Transform antenna;

	public bool forceAntenna;
	public bool dontSendButtonUp;
	public bool skipResetMessage;
	public bool sendMessageOnGameOver;
	public bool forceSkipAllRestarts;
	public bool skipAntenna;

	/// <summary>
	/// Set by reachedPopcorn and cleared only at the end of Restart.
	/// </summary>
	bool gameOver;
	UniqueId uniqueid;

	Vector3 cordMiddleYOffset = new Vector3(0, -0.5f, 0);

	void Awake()
	{
		uniqueid = gameObject.GetComponent<UniqueId>();
	}

	void Start()
	{
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

		// Keeps the antenna upright and offsets it from this object in world axes: this object at
		// (2,0) with local (0,1) puts it at (2,1) whatever this object's rotation.
		antenna.rotation = Quaternion.identity;
		antenna.position = transform.position + antenna.localPosition;

		for (int i = 0; i < targets.Count; i++)
		{
			Target t = targets[i];

			// setup cable
			if (t.cableTarget != null)
			{
				// instantiate cable
				var cable = Instantiate<GameObject>(transform.Find("Cable").gameObject);
				cable.transform.parent = transform;
				cable.transform.localPosition = Vector3.zero;
				cable.transform.localScale = Vector3.one;

				t.cable = cable.GetComponent<RoundedCurveRenderer>();

				// cable middle point
				t.cableMiddlePoint = new GameObject();
				t.cableMiddlePoint.name = "MiddlePoint";
				t.cableMiddlePoint.transform.localScale = Vector3.one;
				// Halfway to the cable target and half a unit lower, so from (0,0) to (4,2) gives
				// (2,0.5); the object has no parent.
				t.cableMiddlePoint.transform.position = Vector3.Lerp(transform.position, t.cableTarget.position, 0.5f);
				t.cableMiddlePoint.transform.position += cordMiddleYOffset;

				// add components to make the middle point interact with the cable
				for (int j = 0; j < 2; j++)
				{
					SpringJoint2D joint = t.cableMiddlePoint.AddComponent<SpringJoint2D>();
					joint.dampingRatio = 1;
					joint.distance = .5f;
					joint.autoConfigureDistance = false;

					string bodypart = "StartCap";
					if (j == 1) { bodypart = "EndCap"; }
					joint.connectedBody = t.cable.transform.Find(bodypart).GetComponent<Rigidbody2D>();
				}

				// Adding a SpringJoint2D also adds the Rigidbody2D it requires, so this lookup
				// finds it; gravity and drag make the midpoint sag and settle.
				Rigidbody2D rb = t.cableMiddlePoint.GetComponent<Rigidbody2D>();
				rb.gravityScale = 3;
				rb.drag = 2;

				// update cable
				antenna.gameObject.SetActive(false);
				UpdateCord(i);
			}
			else
			{
				antenna.gameObject.SetActive(true);
			}
		}

		if (forceAntenna && !antenna.gameObject.activeSelf)
		{
			antenna.gameObject.SetActive(true);
		}

		if (skipAntenna)
		{
			antenna.gameObject.SetActive(false);
		}

		// destroy the orginal cable
		Destroy(transform.Find("Cable").gameObject);
	}

	void Update()
	{
		for (int i = 0; i < targets.Count; i++)
		{
			Target t = targets[i];

			if (t.cableTarget != null)
			{
				UpdateCord(i);
			}
		}
	}

	/// <summary>
	/// Points are offsets from the cable's position in world axes, rebuilt from scratch on each
	/// call.
	/// </summary>
	void UpdateCord(int index)
	{
		Target t = targets[index];
		t.cablePoints.Clear();
		// start
		t.cablePoints.Add(transform.position - t.cable.transform.position);
		// middle
		t.cablePoints.Add(t.cableMiddlePoint.transform.position - t.cable.transform.position);
		// end
		t.cablePoints.Add(t.cableTarget.position - t.cable.transform.position);

		t.cable.ClearVertices();
		t.cable.SetVertices(t.cablePoints);

		t.cable.Rebuild();

		t.cableTargetLastPos = t.cableTarget.position;
	}

	void OnGameEvent(GameplayState state)
	{
		// forceSkipAllRestarts ignores every event, including reachedPopcorn.
		if (this == null || forceSkipAllRestarts)
			return;

		switch (state)
		{
			case GameplayState.restart:
			case GameplayState.died: {
				Restart();
			}
			break;
			case GameplayState.start: {
				if (!skipResetMessage)
				{
					Restart();
				}
			}
			break;
			case GameplayState.reachedPopcorn:
			{
				gameOver = true;
			}
			break;
		}
	}

	public void ButtonIn()
	{
		if (gameOver && !sendMessageOnGameOver)
		{
			return;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			Target t = targets[i];

			SendButtonMessage(i, t.target, true);
		}

		if (activatorLights.on)
			activatorLights.on.enabled = true;
		if (activatorLights.off)
			activatorLights.off.enabled = false;

		SolutionManager.Instance.CustomInput(SolutionManager.SolutionStepType.ButtonPress, uniqueid.GetId());
	}

	public void ButtonOut()
	{
		if ((gameOver && !sendMessageOnGameOver) || dontSendButtonUp)
		{
			return;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			Target t = targets[i];

			SendButtonMessage(i, t.target, false);
		}

		if (activatorLights.on)
			activatorLights.on.enabled = false;
		if (activatorLights.off)
			activatorLights.off.enabled = true;
	}

	/// <summary>
	/// ButtonOut runs once, so each target gets one release message; while gameOver is still true
	/// and sendMessageOnGameOver is false, it returns early.
	/// </summary>
	void Restart()
	{
		if (!skipResetMessage)
		{
			ButtonOut();
		}
		for (int i = 0; i < targets.Count; i++)
		{
			Target t = targets[i];
			if (t.cableTarget != null)
			{
				UpdateCord(i);
			}
		}
		gameOver = false;
	}

	void SendButtonMessage(int sourceIndex, GameObject target, bool buttonIn)
	{
		string command;

		// Toggle wins over inverseFunctionality and is sent for both press and release, so a press
		// then release flips the target twice unless dontSendButtonUp drops the release.
		if (targets[sourceIndex].toggleFunctionality)
		{
			command = "Toggle";
		}
		else if (targets[sourceIndex].inverseFunctionality)
		{
			if (buttonIn)
			{
				command = "Deactivate";
			}
			else
			{
				command = "Activate";
			}
		}
		else
		{
			if (buttonIn)
			{
				command = "Activate";
			}
			else
			{
				command = "Deactivate";
			}
		}

		if (target)
		{
			target.SendMessage(command);
		}
	}
}
