/*
 * Plays restart and next-level transition animations, and through animation events finishes them
 * by telling the gameplay manager the restart is complete or by loading the next level. It also
 * toggles a zapped overlay, which starts hidden.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
	#region Variables

	//Public
	public GameObject zappedFade;

	//Private
	private Animator animator;
	private GameplayManager gameplayManager;

	#endregion

	#region Setup

	public enum TransitionType
	{
		restart,
		nextLevel,

	}

	public static TransitionManager Instance { get; private set;}
	
	#endregion

	#region MonoBehaviour

	void Start()
	{
		animator = GetComponent<Animator>();
		Instance = this;
		zappedFade.SetActive (false);
	}

	#endregion

	#region Public methods

	public void Transition(TransitionType transition, GameplayManager manager)
	{
		// Without a passed manager, it looks up the object named _GameplayManager so that Event
		// can reach it later.
		if (manager  != null)
			gameplayManager = manager;
		else
			gameplayManager = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
		if (transition == TransitionType.restart)
		{
			animator.Play("Restart");
		}
		else if (transition == TransitionType.nextLevel)
		{
			animator.Play("NextLevel");
		}
	}

	public void StartZapp() {
		zappedFade.SetActive (true);
	}

	public void EndZapp() {
		zappedFade.SetActive (false);
	}

	#endregion

	#region Public animation events

	/// <summary>
	/// Called from animation events with the transition type; the overlay is hidden after either
	/// type, and a restart with no manager only logs.
	/// </summary>
	public void Event(TransitionType type)
	{
		if (type == TransitionType.restart)
		{
			if (gameplayManager != null)
				gameplayManager.SetState(GameplayState.restartComplete);
			else
				Debug.Log("TransitionManager: Event: gameplayManager was null");
		}
		else if (type == TransitionType.nextLevel)
		{
			GameManager.Instance.LoadNextLevel(true);
		}
		zappedFade.SetActive (false);
	}


	#endregion
}
