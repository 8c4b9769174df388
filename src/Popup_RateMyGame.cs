/*
 * Handles the three buttons of a rate prompt. "Later" postpones the prompt by 24 hours UTC, while
 * "No thanks" and "Rate now" mark this version as rated, and every button closes the popup.
 */
using UnityEngine;

public class Popup_RateMyGame : MonoBehaviour 
{
	private Popup popup;
	
	void Start()
	{
		popup = GetComponent<Popup>();
	}
	
	public void OnClickLater()
	{
		System.DateTime currentTime = System.DateTime.UtcNow;
		GameManager.Instance.rateTime = currentTime.AddHours(24.0);
		popup.PopOut();
	}
	
	public void OnClickNoThanks()
	{
		GameManager.Instance.hasRatedThisVersion = true;
		popup.PopOut();
	}
	
	public void OnClickRateNow()
	{
		GameManager.Instance.hasRatedThisVersion = true;
		Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
		popup.PopOut();
	}
}
