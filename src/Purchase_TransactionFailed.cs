/*
 * Initialize sets the failure title from localized text, choosing the restore or the purchase
 * wording.
 */
using UnityEngine;

public class Purchase_TransactionFailed : MonoBehaviour 
{
	public UILabel title;
	private string restoreID = "PURCHASE_RESTOREFAILED";
	private string purchaseID = "PURCHASE_FAILED";
	
	public void Initialize(bool restorePurchases)
	{
		if (restorePurchases){
			title.text = Language.Get(restoreID);
		}else{
			title.text = Language.Get(purchaseID);
		}
	}
}
