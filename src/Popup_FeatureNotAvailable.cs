/*
 * Closes this notice through its Popup component when the close button is clicked.
 */
using UnityEngine;

public class Popup_FeatureNotAvailable : MonoBehaviour 
{
	private Popup popup;  
	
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
