/*
 * Resets the TweenPosition on this object to its start whenever a restart or death event arrives;
 * without one, nothing happens.
 */
using UnityEngine;

public class RestartTween : MonoBehaviour 
{
	TweenPosition tweenPos;

	void Start () 
	{
		tweenPos = GetComponent<TweenPosition> ();
		Messenger.AddListener<GameplayState> ("Gameplay Event", OnGameEvent);
	}

	void OnGameEvent (GameplayState state)
	{
		if (this == null) {
			return;
		}

		if (state == GameplayState.restart) {
			Restart ();
		} else if (state == GameplayState.died) {
			Restart ();
		}
	}

	void Restart ()
	{
		if (tweenPos) {
			tweenPos.ResetToBeginning ();
		}
	}
}
