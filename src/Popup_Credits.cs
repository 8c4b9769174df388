/*
 * Closes the credits popup through its Popup component when the close button is clicked.
 */
using UnityEngine;

public class Popup_Credits : MonoBehaviour 
{
	private Popup popup;  
	private string creditsAchievement = "ACHIEVEMENT_CREDITS";

	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
	}

	#endregion
	
	#region Public Functions
	
	public void OnClickClose()
	{
		popup.PopOut();
	}
	
	#endregion
}
