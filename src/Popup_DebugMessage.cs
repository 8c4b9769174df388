/*
 * Shows AdManager's remote data when enabled and closes through its Popup.
 */
using UnityEngine;

public class Popup_DebugMessage : MonoBehaviour 
{
	public UILabel title;
	public UILabel message;
	private Popup popup;
	
	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
	}
	
	void OnEnable()
	{
		// Without an AdManager, both labels keep their previous text.
		if(AdManager.Instance)
		{
			title.text = "Remote Data";
			message.text = AdManager.Instance.GetRemoteData();
		}
	}
	
	#endregion
	
	#region Public Functions
	
	public void OnClickClose()
	{
		popup.PopOut();
	}
	
	#endregion
}
