/*
 * Forwards a request to switch the score count goal to the linked end screen.
 */
using UnityEngine;

public class CountScoreSwitchTitle : MonoBehaviour {

	public Menu_EndScreen endscreen;
	
	public void SwitchGoal()
	{
		endscreen.SwitchCountGoal();
	}
}
