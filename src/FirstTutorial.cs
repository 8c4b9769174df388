/*
 * Drives a tutorial animator. After startDelay seconds it sets "active" and calls
 * DrawLevelSolution(0, false) once. Each frame it mirrors whether the handle's cord is in the
 * update state into "holding", and TriggerEntered with endTrigger sets "finished". Restart or
 * death messages clear the bools, play Waiting and re-arm the delay.
 */
using UnityEngine;

public class FirstTutorial : MonoBehaviour 
{
	public Transform tongueHandle;
	public BoxCollider2D endTrigger;
	public Animator tutorialAnimator;
	public float startDelay = 2.0f;

	private float delay;
	private bool active;

	private CordManager cordManager;

	// Use this for initialization
	void Start () 
	{
		Messenger.AddListener<GameplayState>("Gameplay Event", new Callback<GameplayState>(OnGameEvent));

		// GameObject.Find returns null when no object has this name, and GetComponent then throws.
		cordManager = GameObject.Find ("_CordManager").GetComponent<CordManager>();

		delay = startDelay;
		active = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (delay > 0.0f)
		{
			delay -= Time.deltaTime;
		}
		else if (delay <= 0.0f && !active)
		{
			delay = 0.0f;
			active = true;
			tutorialAnimator.SetBool("active", true);

			SolutionManager.Instance.DrawLevelSolution(0, false);
		}

		// transition between state strings
		CordManager.CordState state = cordManager.GetState(tongueHandle);
		// "holding" is written only when it differs from the cord state.
		bool isHolding = tutorialAnimator.GetBool("holding");
		// if holding collider; but isnt holding state
		if (state == CordManager.CordState.update && !isHolding)
		{
			tutorialAnimator.SetBool("holding", true);
		}
		// not holding collider; but holding state
		else if (state != CordManager.CordState.update && isHolding)
		{
			tutorialAnimator.SetBool("holding", false);
		}
	}

	public void TriggerEntered(BoxCollider2D trigger)
	{
		if (trigger == endTrigger)
		{
			tutorialAnimator.SetBool("finished", true);
		}
	}

	//events / event handling

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
		{
			return;
		}
		
		if (state == GameplayState.restart || state == GameplayState.died)
		{
			tutorialAnimator.SetBool("holding", false);
			tutorialAnimator.SetBool("active", false);
			tutorialAnimator.SetBool("finished", false);
			tutorialAnimator.Play("Waiting");
			active = false;
			// Resetting active lets the delay branch fire again and redraw the solution.
			delay = startDelay;
		}
	}
}
