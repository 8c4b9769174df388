/*
 * Debug menu whose buttons change game state directly and report each result in titleLabel. They
 * grant premium, unlock levels and hats, add solutions, open the rate popup or the mediation test
 * suite, or wipe progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Heyzap;

public class Popup_DebugMenu : MonoBehaviour 
{
	public UILabel titleLabel;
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

	void OnEnable()
	{
		titleLabel.text = "Debug Menu.";
	}

	public void OnClickBuyPremium()
	{
		GameManager.Instance.premiumPurchased = true;
		titleLabel.text = "Premium unlocked.";
	}

	public void OnClickUnlockAllLevels()
	{
		GameManager.Instance.UnlockAllWorldsAndLevels();
		Messenger.Broadcast<UIState> ("UI Event", UIState.RefreshWorldSelect);
		titleLabel.text = "Levels Unlocked.";
	}

	public void OnClickUnlockAllHats()
	{
		List<CustomizationManager.CustomizationCategory> categories = CustomizationManager.Instance.GetAllCustomizationItems();
		
		for (int categoryIndex = 0; categoryIndex < categories.Count; categoryIndex++)
		{
			// Only hat categories are walked and items that are already unlocked are skipped, so a
			// second press unlocks nothing again.
			if(categories[categoryIndex].type == CustomizationManager.CustomizationType.hat)
			{
				for (int itemIndex = 0; itemIndex < categories[categoryIndex].items.Count; itemIndex++)
				{
					if(!categories[categoryIndex].items[itemIndex].unlocked)
					{		
						CustomizationManager.Instance.UnlockItem(categories[categoryIndex].items[itemIndex].itemId, CustomizationManager.CustomizationType.hat, false);
					}
				}
			}
		}
		titleLabel.text = "All Hats Unlocked.";
	}

	public void OnClickShowRatePopup()
	{
		UIManager.Instance.PopIn("RateMyGame", false);
	}

	public void OnClickShowDebugMessage()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

	public void OnClickAddSolutions()
	{
		// Each press credits a fixed 10 solutions.
		Unibiller.CreditBalance("solutions", 10);
		titleLabel.text = "10 Solutions Added.";
	}

	public void OnClickDeleteProgress()
	{
		// Debits exactly the current balance so the solutions currency ends at zero, then clears
		// the stored transactions and the premium flag.
		decimal currentAmount = Unibiller.GetCurrencyBalance ("solutions");
		Unibiller.DebitBalance ("solutions", currentAmount);
		Unibiller.clearTransactions ();
		GameManager.Instance.premiumPurchased = false;

		// Deletes the ES2 default save folder, then broadcasts ClearProgress so that listeners can
		// reset their state.
		ES2.DeleteDefaultFolder();
		Messenger.Broadcast<UIState>("UI Event", UIState.ClearProgress);
		titleLabel.text = "Progress cleared.";
	}
	
	#endregion
}
