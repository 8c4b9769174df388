/*
 * Fills the description with the number of medals a bonus level needs, read from GameManager each
 * time the popup is enabled.
 */
using UnityEngine;

public class Popup_CollectMedalToUnlock : MonoBehaviour 
{
	public UILabel descriptionLabel;
	private int medalsNeeded;
	private Popup popup;  
	private string oneStarID = "POPUP_MEDALTOUNLOCK_ONE";
	private string multipleStarsID = "POPUP_MEDALTOUNLOCK_MULTIPLE";

	#region MonoFunctions

	void Start ()
	{
		popup = GetComponent<Popup>();
	}

	void OnEnable ()
	{
		medalsNeeded = GameManager.Instance.bonusLevelClickedStarsNeeded;
		// Only counts above 1 use the plural text, so 1, 0 or a negative count uses the singular
		// text.
		if(medalsNeeded > 1)
		{
			descriptionLabel.text = Language.Get(multipleStarsID);
		}
		else
		{
			descriptionLabel.text = Language.Get(oneStarID);
		}
		descriptionLabel.text = descriptionLabel.text.Replace("<AMOUNT>", "" + medalsNeeded);
	}
	
	#endregion
	
	#region Public Functions

	public void OnClickClose()
	{
		popup.PopOut();
	}
	
	#endregion
}
