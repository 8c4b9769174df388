/*
 * Gives this object public methods that forward score counting, the medal check and the in-game
 * camera shutdown to the linked Menu_EndScreen.
 */
using UnityEngine;

public class CountScore : MonoBehaviour
{
	public Menu_EndScreen endScreen;
	
	public void StartCount()
	{
		endScreen.StartScoreCount();
	}

	public void CheckMedal()
	{
		endScreen.ShowMedalIfCollected();
	}

	public void DeactivateIngameCamera()
	{
		endScreen.DeactivateIngameCamera();
	}
}
