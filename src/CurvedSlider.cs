/*
 * Moves a handle along a Spline toward the point nearest the cursor or a given snap point, storing
 * its place as a spline parameter. In edit mode Update clamps startAlpha and re-places the handle
 * and end caps each frame. Restart or death messages return the handle to startAlpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CurvedSlider : MonoBehaviour 
{
	public float startAlpha;
	public Transform handle;
	public Transform startCap;
	public Transform endCap;

	public Spline spline;

	private float currentAlpha;

	// Use this for initialization
	void Start () 
	{
		Messenger.AddListener<GameplayState>("Gameplay Event", new Callback<GameplayState>(OnGameEvent));

		SetupCaps();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Application.isPlaying)
		{
			startAlpha = Mathf.Clamp01(startAlpha);

			handle.position = spline.GetPositionOnSpline(currentAlpha);

			SetupCaps();
		}
	}

	public void UpdateSlider(Vector3? snapPoint)
	{
		Vector3 pos = Vector3.zero;
		if (snapPoint.HasValue)
		{
			pos = snapPoint.Value;
		}
		else
		{
			pos = (Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}

		float splineLength = spline.Length;

		float setTo = spline.GetClosestPointParam(pos);
		// Step size is scaled by spline length: with length 5 and fixedDeltaTime 0.02, the
		// parameter moves at most 0.04 per call.
		float newAlpha = Mathf.MoveTowards(currentAlpha, setTo, Time.fixedDeltaTime * (10.0f/splineLength));

		handle.position = spline.GetPositionOnSpline(newAlpha);

		currentAlpha = newAlpha;
	}

	void SetupCaps()
	{
		Vector3 arcNormal = spline.GetNormalToSpline(0);
		startCap.up = spline.GetTangentToSpline(0);
		// After up is aligned with the tangent, a 90° turn about z leaves each cap's up
		// perpendicular to the spline.
		startCap.rotation *= Quaternion.Euler(0, 0, 90);

		endCap.up = spline.GetTangentToSpline(1);
		endCap.rotation *= Quaternion.Euler(0, 0, 90);

		currentAlpha = startAlpha;
	}

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
		{
			return;
		}

		if (state == GameplayState.restart || state == GameplayState.died)
		{
			handle.position = spline.GetPositionOnSpline(startAlpha);
			currentAlpha = startAlpha;
		}
	}
}
