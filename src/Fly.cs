/*
 * Randomly places an animated fly on a tack or activator object in the level and makes it fly off
 * when disturbed. Start gathers candidate perches once and then rolls a spawn, and the roll
 * repeats on every restart or death event. Update watches the chosen perch and triggers the
 * fly-out when the perch moves or turns. FlyTrigger calls TongueEnteredTrigger on direct contact.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Fly : MonoBehaviour {

	public Animator flyAnimator;
	/// <summary>
	/// Percent chance, out of 100, that a fly appears on each roll; 5 means about one roll in
	/// twenty.
	/// </summary>
	public float spawnChance = 5f;
	/// <summary>
	/// Percent chance that a spawned fly starts in the Idle state instead of playing Fly In.
	/// </summary>
	public float startOnLandingChance = 50f;
	
	private List <LandingObject> landingObjects = new List <LandingObject>();
	private Transform landingObject;
	private Vector3 landingObjectPos;
	private Quaternion landingObjectRot;

	void Start() {
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		FindAllObjects();
		CheckSpawn();
	}
	
	void Update() {
		if (landingObject) {
			// A perch that drifts more than 0.01 units in the plane, or whose rotation changes at
			// all, scares the fly off.
			if (Vector2.Distance(landingObjectPos, landingObject.position) > 0.01f) {
				if (flyAnimator.isInitialized) {
					flyAnimator.SetBool("FlyOut", true);
				}
			}
			else if (landingObjectRot != landingObject.rotation) {
				if (flyAnimator.isInitialized) {
					flyAnimator.SetBool("FlyOut", true);
				}
			}
		}
	}

	public void TongueEnteredTrigger() {
		flyAnimator.SetBool("FlyOut", true);
	}

	private void OnGameEvent(GameplayState state) {
		// Unity's equality makes a destroyed component compare equal to null, so a destroyed fly
		// that still receives the event returns early.
		if (this == null) {
			return;
		}
		if (state == GameplayState.restart || state == GameplayState.died) {
			CheckSpawn();
		}
	}

	private void CheckSpawn() {
		// With no perches in the scene, the fly stays hidden.
		if (landingObjects.Count == 0) {
			flyAnimator.gameObject.SetActive(false);
			return;
		}

		bool spawnFly = Random.Range(0f, 100f) <= spawnChance;

		if (spawnFly) {
			bool spawnAnimated = Random.Range(0f, 100f) <= startOnLandingChance;

			flyAnimator.gameObject.SetActive(true);

			if (flyAnimator.isInitialized) {
				if (spawnAnimated) {
					flyAnimator.SetBool("FlyOut", false);
					flyAnimator.Play("Idle", 0, 0f);
				}
				else {
					flyAnimator.SetBool("FlyOut", false);
					flyAnimator.Play("Fly In", 0, 0f);
				}
			}

			// The int overload of Random.Range excludes its maximum, so every list index can be
			// picked.
			int index = Random.Range(0, landingObjects.Count);

			if (landingObjects[index] != null) {
				landingObject = landingObjects[index].landingObject;
				landingObjectPos = landingObject.position;
				landingObjectRot = landingObject.rotation;
				// The perch position and rotation recorded here are the baseline that Update
				// compares against; the fly sits at that position plus the perch's offset.
				transform.position = landingObjectPos + landingObjects[index].offset;
			}
			else {
				flyAnimator.gameObject.SetActive(false);
			}
		}
		else {
			flyAnimator.gameObject.SetActive(false);
		}
	}

	private void FindAllObjects() {
		Tack[] tacks = GameObject.FindObjectsOfType<Tack>();
		for (int i = 0; i < tacks.Length; i++) {
			LandingObject newObject = new LandingObject();
			newObject.landingObject = tacks[i].transform;
			newObject.offset = Vector3.zero;

			if (newObject.landingObject != null) {
				landingObjects.Add(newObject);
			}
		}

		ActivatorObject[] activatorObjects = GameObject.FindObjectsOfType<ActivatorObject>();
		for (int i = 0; i < activatorObjects.Length; i++) {
			LandingObject newObject = new LandingObject();
			newObject.landingObject = activatorObjects[i].transform;
			
			// Activator perches sit slightly left of and above their pivot, while tacks use their
			// pivot directly.
			newObject.offset = new Vector3(-0.08f, 0.1f, 0f);

			landingObjects.Add(newObject);
		}
	}

	public class LandingObject {
		public Transform landingObject;
		public Vector3 offset;
	}
}
