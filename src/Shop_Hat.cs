/*
 * Holds one shop hat's state and visuals. Lock, unlock, equip and unequip set hatState and show
 * the lock or equipped sprite to match. Select and deselect drive the highlight animator's
 * "active" bool separately from that state.
 */
using UnityEngine;

public class Shop_Hat : MonoBehaviour 
{
	public enum HatState{ locked, unlocked, equipped }
	public string hatId;
	public UISprite lockSprite;
	public UISprite equippedSprite;
	public Animator selectedAnimator;
	public UIButton button;
	public UIDragScrollView uiDragScrollView;
	[HideInInspector]
	public HatState hatState;
	
	public void SelectHat()
	{
		selectedAnimator.SetBool("active", true);
	}
	
	public void DeselectHat()
	{
		selectedAnimator.SetBool("active", false);
	}
	
	public void UnlockHat()
	{
		hatState = HatState.unlocked;
		lockSprite.enabled = false;
		equippedSprite.enabled = false;
	}
	
	public void LockHat()
	{
		hatState = HatState.locked;
		lockSprite.enabled = true;
		equippedSprite.enabled = false;		
	}
	
	public void EquipHat()
	{
		hatState = HatState.equipped;
		lockSprite.enabled = false;
		equippedSprite.enabled = true;		
	}
	
	/// <summary>
	/// Leaves the hat in the same state and sprites as UnlockHat.
	/// </summary>
	public void UnEquipHat()
	{
		hatState = HatState.unlocked;
		lockSprite.enabled = false;
		equippedSprite.enabled = false;		
	}
}
