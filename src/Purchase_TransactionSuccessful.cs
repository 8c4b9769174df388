/*
 * Fills the success screen. A restore gets a fixed title and description, while a purchase picks
 * its description from substrings of the item id.
 */
using UnityEngine;

public class Purchase_TransactionSuccessful : MonoBehaviour 
{
	public UILabel title;
	public UILabel description;
	private string restoreSuccessfulID = "PURCHASE_SUCCESSFUL_RESTORE";
	private string restoreSuccessfulDescID = "PURCHASE_SUCCESSFUL_RESTORE_DESC";
	private string purchaseSuccessfulID = "PURCHASE_SUCCESSFUL_PURCHASE";
	private string solutionsID = "PURCHASE_SUCCESSFUL_SOLUTIONS";
	private string unlockedID = "PURCHASE_SUCCESSFUL_UNLOCKED";
	private string premiumID = "PURCHASE_SUCCESSFUL_REMOVEADS";
	private string customizationID = "PURCHASE_SUCCESSFUL_CUSTOMIZATION";
	private string allWorldsID = "PURCHASE_SUCCESSFUL_ALLWORLDSADS";
	
	/// <summary>
	/// The checks run in order, and "unlockallworlds" is tested before "world" because it contains
	/// "world". A world id uses only its last character, so an id ending in 3 shows "World 3". Any
	/// unmatched id falls through to the currency text, which shows the current "solutions"
	/// balance.
	/// </summary>
	public void Initialize(bool restorePurchases, string itemID)
	{
		if (restorePurchases){
			title.text = Language.Get(restoreSuccessfulID);
			description.text = Language.Get(restoreSuccessfulDescID);
		}else{
			title.text = Language.Get(purchaseSuccessfulID);
			if (itemID.Contains("unlockallworlds")){
				description.text = Language.Get(allWorldsID);
			}else if (itemID.Contains("world")){
				string worldName = "World " + itemID.Substring(itemID.Length - 1);
				description.text = Language.Get(unlockedID).Replace("<NAME>", worldName);	
			}else if (itemID.Contains("premium")){
				description.text = Language.Get(premiumID);
			}else if (itemID.Contains("hat")){
				string hatName = CustomizationManager.Instance.GetItemNameByPurchaseId(itemID);
				description.text = Language.Get(customizationID).Replace("<ITEM>", hatName);
			}else{
				string amount = Unibiller.GetCurrencyBalance("solutions") + string.Empty;
				description.text = Language.Get(solutionsID).Replace("<AMOUNT>", amount);	
			}
		}
	}
}
