/*
 * Confirms quitting: "Stay" closes the popup, and "Leave" quits the application.
 */
using UnityEngine;

public class Popup_ReallyQuit : MonoBehaviour 
{
	private Popup popup;
	
	void Start()
	{
		popup = GetComponent<Popup>();
	}
	
	public void ClickedStay()
	{
		popup.PopOut();
	}
	
	public void ClickedLeave()
	{
		Application.Quit();
	}
}
