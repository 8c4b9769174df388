/*
 * Bends and sways the steam animation when handles pass through it. A handle entering sets a
 * target direction from its CordManager velocity and a sway strength from its speed. Update eases
 * the animator's direction parameters and layer 1 weight toward these values.
 */
using UnityEngine;

public class PopcornSteam : MonoBehaviour 
{
	public Animator steamAnimator;

	private CordManager cordManager;
	Vector2 currentDirection;
	Vector2 targetDirection;

	float swayTimer;
	float currentLayerWeight;

	void Start () 
	{
		cordManager = GameObject.Find ("_CordManager").GetComponent<CordManager> ();
	}

	void Update ()
	{
		if (swayTimer > 0f) {
			swayTimer -= Time.deltaTime;
		} else {
			swayTimer = 0f;
		}
		currentDirection = Vector2.Lerp (currentDirection, targetDirection.normalized, Time.deltaTime * 5f);
		float x = -Mathf.Clamp (currentDirection.x, -1f, 1f);
		float y = Mathf.Clamp (currentDirection.y, -1f, 1f);

		steamAnimator.SetFloat ("DirX", x);
		steamAnimator.SetFloat ("DirY", y);

		currentLayerWeight = Mathf.Lerp (currentLayerWeight, swayTimer, Time.deltaTime * 5f);

		steamAnimator.SetLayerWeight (1, currentLayerWeight);
	}

	void OnTriggerEnter2D (Collider2D col) 
	{
		if (col.CompareTag ("Handle")) 
		{
			targetDirection = cordManager.GetHandleVelocity (col.transform);

			// Speed maps to 0..1 over 0 to 15, so 7.5 gives 0.5. The timer then counts down by
			// frame time, and the layer weight eases toward it.
			float swayPercentage = Mathf.InverseLerp (0, 15f, targetDirection.magnitude);
			swayTimer = swayPercentage;
		}
	}
}
