/*
 * Handles the two buttons of a prompt offering solutions: one opens the shop on its solutions
 * page, the other closes the popup.
 */
using UnityEngine;

public class Popup_BuySolutionsPrompt : MonoBehaviour 
{
	private Popup popup;  

	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
	}

	#endregion

	#region Public Functions

	public void OnClickGoToShop()
	{
		// Both buttons increment hasShownHintPrompt, so visiting the shop and closing are counted
		// the same way.
		GameManager.Instance.hasShownHintPrompt++;
		GameManager.Instance.shopState = Popup_Shop.ShopState.solutions;
		UIManager.Instance.PopIn("Shop", false);
	}

	public void OnClickClose()
	{
		GameManager.Instance.hasShownHintPrompt++;
		popup.PopOut();
	}

	#endregion
}
