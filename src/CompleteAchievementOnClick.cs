/*
 * Reports an achievement as complete about 1.5 seconds after a press is released on this object,
 * then waits for another press.
 */
using UnityEngine;

public class CompleteAchievementOnClick : MonoBehaviour {

	public string achievementID;
	private bool completed;
	private float delay = 1.5f;

	void Update()
	{
		if(completed)
		{
			// A second release during the countdown changes nothing, so only one report is sent
			// per countdown.
			if(delay >= 0f)
			{
				delay -= Time.deltaTime;
			}
			else
			{
				GameServiceManager.Instance.UpdateAchievementProgress(achievementID, true);
				delay = 1.5f;
				completed = false;
			}
		}
	}

	//Touch Interaction
	void OnPress (bool down) {
		//Notification of press
		if( !down) {
			completed = true;
		}
	}
}
