/*
 * Sets the texts of the purchase-in-progress screen. The description resets to the waiting message
 * on every enable, and Initialize picks the restore or purchase title.
 */
using UnityEngine;

public class Purchase_InitiatingTransaction : MonoBehaviour 
{
	public UILabel title;
	public UILabel description;
	public float timeOutTimer = 45.0f;
	private string waitID = "PURCHASE_INITIATING_WAIT";
	private string purchaseID = "PURCHASE_INITIATING";
	private string restoreID = "PURCHASE_INITIATING_RESTORE";
	
	void OnEnable()
	{
		description.text = Language.Get(waitID);
	}
	
	public void Initialize(bool restorePurchases)
	{
		if (restorePurchases){
			title.text = Language.Get(restoreID);
		}else{
			title.text = Language.Get(purchaseID);
		}
	}
}
