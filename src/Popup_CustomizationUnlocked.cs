/*
 * Announces a newly unlocked customization item. On enable it reads the item from
 * CustomizationManager and shows its name, ShowHat places an instance of that item on the
 * character, and disabling destroys it again. Equip now equips the item and then closes.
 */
using UnityEngine;

public class Popup_CustomizationUnlocked : MonoBehaviour 
{
	public UILabel itemName;

	public Transform hatFollowJoint;
	public Transform characterRoot;
	public int hatSortOrder;

	private CustomizationManager.ItemAndType unlockedItem;
	private Hat placedHat;
	private Popup popup;  

	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
	}

	void OnEnable()
	{
		if (CustomizationManager.Instance)
		{
			unlockedItem = CustomizationManager.Instance.GetUnlockedItem();
			if(unlockedItem != null)
			{
				itemName.text = CustomizationManager.Instance.GetItemNameByItemId(unlockedItem.itemId);
			}
		}
	}

	void OnDisable()
	{
		if(placedHat)
		{
			Destroy(placedHat.gameObject);
			// Frees assets that are no longer referenced once the hat is destroyed.
			Resources.UnloadUnusedAssets();
		}
	}

	#endregion

	#region Public Functions
	
	public void ShowHat()
	{
		// Relies on unlockedItem having been set in OnEnable, so it must run after the popup is
		// enabled.
		GameObject hat = CustomizationManager.Instance.GetItemInstance(unlockedItem.itemId, unlockedItem.itemType);
		
		if(hat)
		{
			placedHat = hat.GetComponent<Hat>();
			placedHat.transform.parent = characterRoot;
			placedHat.transform.localScale = Vector3.one;
			
			placedHat.ScaleIn (hatFollowJoint, characterRoot.gameObject.layer, hatSortOrder);
		}
	}
	
	public void OnClickEquipNow ()
	{
		CustomizationManager.Instance.EquipItem (unlockedItem.itemId, unlockedItem.itemType, true);
        OnClickClose();
	}
	
	public void OnClickClose ()
	{
		popup.PopOut();
	}

	#endregion
}
