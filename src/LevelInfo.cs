/*
 * Holds per-level setup and gathers the level's objects in Awake. Awake writes the configured cord
 * lengths onto their handles. It collects the handles under this object, plus goal objects,
 * animated objects, tween objects and stars from the whole scene, and fills each unique object's
 * slider, spider and wheel references from its transform. SetTimeScale then pauses or rescales
 * those collections as SolutionInfo directs. GatherIds is an editor context-menu tool that numbers
 * UniqueId components and rebuilds the list.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Linq;
using System.Collections.Generic;

public class LevelInfo : MonoBehaviour 
{
	public List<TongueLength> tongueLengths;
	public List<UniqueObject> uniqueObjects = new List<UniqueObject> ();
	public SolutionInfo solutionInfo;

	List<AnimatedObject> animatedObjects = new List<AnimatedObject>();
	List<TweenObject> tweenObjects = new List<TweenObject>();
	List<Handle> cords = new List<Handle>();
	List<GoalObject> outlets = new List<GoalObject>();
	private List<Star> stars = new List<Star>();

	[System.Serializable]
	public class TongueLength
	{
		public Handle tongueHandle;
		public float length;
	}

	[System.Serializable]
	public class SolutionInfo 
	{
		public bool pauseAllTimedObjectsAtOnce;
		public bool pauseOnlyTimedStars;
		public bool showEachButtonPress;
		public bool registerAllEvents;
	}

	[System.Serializable]
	public class UniqueObject
	{
		public Transform transform;
		public SliderHandle sliderHandle;
		public Spider spider;
		public Wheel wheel;
		public int id;
	}

	void Awake ()
	{
		for (int i = 0; i < tongueLengths.Count; i++) {
			tongueLengths [i].tongueHandle.cordLength = tongueLengths [i].length;
		}

		// Only cords under this object are gathered; the other lists come from the whole scene.
		cords.AddRange (gameObject.GetComponentsInChildren<Handle> ());
		outlets.AddRange (GameObject.FindObjectsOfType<GoalObject> ());
		animatedObjects.AddRange (GameObject.FindObjectsOfType<AnimatedObject> ());
		tweenObjects.AddRange (GameObject.FindObjectsOfType<TweenObject> ());
		// Stars sorted left to right get staggered glare delays: the leftmost gets 0, the second
		// 0.2 and the third 0.4.
		stars.AddRange (GameObject.FindObjectsOfType<Star> ().OrderBy (star => star.transform.position.x).ToList ());

		for (int i = 0; i < stars.Count; i++) {
			stars [i].glareStartDelay = i * 0.2f;
		}

		for (int i = 0; i < uniqueObjects.Count; i++) {
			SliderHandle sliderHandle = uniqueObjects [i].transform.GetComponent<SliderHandle> ();
			// If a component is missing from the transform, any reference already set in the
			// inspector stays as it is.
			if (sliderHandle) {
				uniqueObjects [i].sliderHandle = sliderHandle;
			}

			Spider spider = uniqueObjects [i].transform.GetComponent<Spider> ();
			if (spider) {
				uniqueObjects [i].spider = spider;
			}

			Wheel wheel = uniqueObjects [i].transform.GetComponent<Wheel> ();
			if (wheel) {
				uniqueObjects [i].wheel = wheel;
			}
		}
	}

	[ContextMenu ("Gather Unique Ids")]
	public void GatherIds ()
	{
		// Existing entries are discarded and ids are assigned from 100 in array order, so three
		// UniqueId objects get 100, 101 and 102.
		uniqueObjects.Clear ();

		UniqueId[] ids = GameObject.FindObjectsOfType<UniqueId> ();
		int startId = 100;

		for (int i = 0; i < ids.Length; i++) {
			int uniqueId = startId + i;
			UniqueObject uniqueObject = new UniqueObject ();
			uniqueObject.transform = ids [i].transform;
			uniqueObject.id = uniqueId;
			ids [i].SetId (uniqueId);
			uniqueObjects.Add (uniqueObject);
		}
	}

	public List<GoalObject> GetLevelOutlets ()
	{
		return outlets;
	}

	public List<Handle> GetLevelCords ()
	{
		return cords;
	}

	public List<UniqueObject> GetUniqueObjects ()
	{
		return uniqueObjects;
	}

	public void SetTimeScale (float timeScale)
	{
		// pauseOnlyTimedStars takes priority; if neither flag is set, nothing changes.
		if (solutionInfo.pauseOnlyTimedStars) {
			Stars (timeScale);
		} else if (solutionInfo.pauseAllTimedObjectsAtOnce) {
			Stars (timeScale);
			TweenObjects (timeScale);
			AnimatedObjects (timeScale);
		}
	}

	void Stars (float timeScale)
	{
		// Stars are only paused or resumed: any scale below 0.05 pauses them, and 0.05 or above
		// resumes them.
		bool pause = timeScale < 0.05f;

		for (int i = 0; i < stars.Count; i++) {
			stars [i].Pause (pause);
		}
	}

	void TweenObjects (float timeScale)
	{
		for (int i = 0; i < tweenObjects.Count; i++) {
			tweenObjects [i].SetTimeScale (timeScale);
		}
	}

	void AnimatedObjects (float timeScale)
	{
		for (int i = 0; i < animatedObjects.Count; i++) {
			animatedObjects [i].SetTimeScale (timeScale);
		}
	}
}
