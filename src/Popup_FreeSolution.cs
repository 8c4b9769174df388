/*
 * Announces a gift of freeAmount solutions and grants the gift only when the popup is closed.
 */
using UnityEngine;

public class Popup_FreeSolution : MonoBehaviour 
{
	public UILabel title;
	private Popup popup;
	public int freeAmount = 3;

	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
	}
	
	void OnEnable ()
	{	
		title.text = Language.Get("POPUP_FREESOLUTION");
		title.text = title.text.Replace("<AMOUNT>", "" + freeAmount);
	}
	
	#endregion
	
	#region Public Functions
	
	public void OnClickClose()
	{
		// Each call credits the currency, adds to the free tally and broadcasts an inventory
		// refresh before popping out.
		Unibiller.CreditBalance("solutions", freeAmount);
		GameManager.Instance.freeSolutionsAccuired += freeAmount;
		Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
		popup.PopOut();
	}
	
	#endregion
}
