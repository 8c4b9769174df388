/*
 * Copies the local scale, the AnimatedAlpha value, or both from a scene object found by name onto
 * this object every frame.
 */
using UnityEngine;

public class CopyAnimation : MonoBehaviour
{
	public bool copyScale;
	public bool copyAlpha;
	public string objectToCopy;

	private Transform animationObjectTransform;
	private AnimatedAlpha animationObjectAlpha;
	private AnimatedAlpha animatedAlpha;
	
	void Start ()
	{
		// GameObject.Find only searches active objects, so the named object must be active when
		// Start runs.
		GameObject found = GameObject.Find(objectToCopy);
		Transform source = found ? found.transform : null;
		if(copyScale)
		{
			if(source)
				animationObjectTransform = source;
		}
		
		if(copyAlpha)
		{
			if(source)
			{
				animationObjectAlpha = source.gameObject.GetComponent<AnimatedAlpha>();
				animatedAlpha = gameObject.GetComponent<AnimatedAlpha>();
			}
		}
	}

	void Update()
	{
		if(copyScale)
		{
			if(animationObjectTransform)
			{
				transform.localScale = animationObjectTransform.localScale;
			}
		}
		
		if(copyAlpha)
		{
			// Alpha is copied only when both objects carry an AnimatedAlpha; otherwise that part
			// does nothing.
			if(animationObjectAlpha && animatedAlpha)
			{
				animatedAlpha.alpha = animationObjectAlpha.alpha;
			}
		}
	}
}
