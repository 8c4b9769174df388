/*
 * Runs in-app purchases: boots the Unibill billing library, shows animated purchase popups, sends
 * purchases to an external payment call by numeric pay ID, and grants products when
 * onPurchased(string) is called. Popups chain through activePopup and nextPopup: opening one while
 * another is up starts closing the current one, and Update's timer hides it after its animation
 * length and then promotes the queued one. Product IDs are the uniqueID prefix plus a suffix, and
 * static tables map them to prices and pay IDs and back. Grants update the game, customization and
 * UI singletons and broadcast on the "UI Event" channel.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Unibill;

public class TransactionManager : MonoBehaviour
{
	#region Variables

	//Public
	private static TransactionManager gf;
	public UIState purchaseState;
	/// <summary>
	/// Lookups by type keep the last matching entry, while the Setup methods initialise every entry
	/// of a type; each root is hidden at Start.
	/// </summary>
	public List<PurchasePopup> purchasePopups;
	/// <summary>
	/// Backdrop animator whose active flag SetFade drives.
	/// </summary>
	public Animator fade;

	//Private
	private bool m_popupActive = false;
	/// <summary>
	/// The popup currently on screen; null means none.
	/// </summary>
	private PurchasePopup activePopup = null;
	/// <summary>
	/// Popup waiting to appear once the current one has finished closing.
	/// </summary>
	private PurchasePopup nextPopup = null;
	/// <summary>
	/// Realtime timestamp at which Update hides the active popup; 0 means no close is pending.
	/// </summary>
	private float deactivatePopupIn = 0f;

	/// <summary>
	/// Prefix joined to short item names to form full product IDs, e.g. prefix + "premium".
	/// </summary>
	public string uniqueID = "com.zalmevel.pullmytongue.";
	#endregion

	#region Setup

	[System.Serializable]
	public class PurchasePopup
	{
		public PopupType type;
		public GameObject root;
		public Animator animator;
		public Purchase_InitiatingTransaction initiateTransaction;
		public Purchase_TransactionSuccessful transactionSuccessful;
		public Purchase_TransactionFailed transactionFailed;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Set only in Start, so reads before Start has run return null.
	/// </summary>
	public static TransactionManager Instance {
		get {
			return gf;
		}	
		private set {
			gf = value;
		}	
	}

	/// <summary>
	/// The getter recomputes from activePopup on every read, so a value stored through the setter
	/// lasts only until the next read.
	/// </summary>
	public bool popupActive {
		get {
			if (activePopup != null)
				m_popupActive = true;
			else
				m_popupActive = false;
			return m_popupActive;
		}
		set {
			m_popupActive = value;
		}
	}

	#endregion

	#region Enumerations

	public enum PopupType
	{
		Initiating,
		Successful,
		Failed
	}

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Registers the singleton and hides every popup root, then hooks the billing handlers and
	/// boots billing only if the inventory resource loads; otherwise it deactivates the whole
	/// object and no handler is hooked.
	/// </summary>
	void Start()
	{
		Instance = this;
		Messenger.MarkAsPermanent("UI Event");

		for (int i = 0; i < purchasePopups.Count; i++) {
			purchasePopups[i].root.SetActive(false);
		}

		if (Resources.Load("unibillInventory.json") == null)
		{
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			gameObject.SetActive(false);
		}
		else
		{
			// Hook up events.
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchased;
			Unibiller.onPurchaseDeferred += onDeferred;
			
			// Boot up Unibill
			Unibiller.Initialise(null);
		}
	}

	void Update()
	{
		// The close fires once the stored time has passed, and resetting to 0 stops it from
		// repeating; realtimeSinceStartup keeps counting while timeScale is 0, so the close still
		// completes during a pause.
		if (deactivatePopupIn != 0 && Time.realtimeSinceStartup >= deactivatePopupIn) {
			DeactivatePopup();
			deactivatePopupIn = 0;
		}

		// Escape, which Unity also reports for the Android back button, closes any open popup.
		if (Input.GetKeyDown(KeyCode.Escape) && activePopup != null) {
			CloseActivePopup();
		}
	}

	#endregion

	#region Public methods

	// Purchase an item
	public void InitiatePurchase(string itemID)
	{
		// Shows and primes the Initiating popup, then starts closing it at once before handing the
		// pay ID to the payment call; an ID missing from the table sends -1.
		ActivatePopup(PopupType.Initiating);
		SetupInitializePopup(false);
		CloseActivePopup();
		AdManager.mLog("productId=" + itemID);
		AdManager.pay(GetPayId(itemID));

	}

	// Restore items. IOS
	public void RestorePurchases()
	{	
	}

	public void CloseActivePopup()
	{
		// The close time is now plus the length of layer 0's current state, read before the active
		// flag flips, e.g. a 0.5 s state at time 10 schedules the hide for 10.5. This needs a
		// non-null activePopup, and it also re-enables UI input.
		deactivatePopupIn = activePopup.animator.GetCurrentAnimatorStateInfo(0).length + Time.realtimeSinceStartup;
		activePopup.animator.SetBool("active", false);
		UIManager.Instance.UnblockAll();
	}

	public UIState GetState()
	{
		return purchaseState;
	}

	public void TimedOut(bool restorePurchases)
	{
	}

	/// <summary>
	/// Takes the short item name and adds the prefix; a purchase count of one or more counts as
	/// owned.
	/// </summary>
	public bool HasPurchasedItem(string itemId)
	{
		return Unibiller.GetPurchaseCount(uniqueID + itemId) >= 1;
	}

	#endregion


	#region Unibill


	// Called once purchase verification has completed either from disk or the server.
	void onBillerReady(UnibillState state) 
	{
	}

	// Called when transactions restored on iOS
	void onTransactionsRestored(bool success) 
	{	
	}	

	//Backup
	void RestoreItems()
	{
		
		// Rebuilds unlocks from billing purchase counts. Loop index i maps to product "world" + (i
		// + 1), so index 1 is world2 and index 0 is never checked here, and only worlds still
		// locked raise the flag.
		int worldAmount = GameManager.Instance.worlds.Count;
		bool unlockedWorlds = false;
		bool unlockedAll = false;

		//Unlock Worlds 1 - 6
		for (int i = 1; i < worldAmount; i++) {

			if (Unibiller.GetPurchaseCount(uniqueID + "world" + (i + 1)) >= 1 && !GameManager.Instance.worlds[i].unlocked)
			{
				GameManager.Instance.UnlockWorld(i, false);
				unlockedWorlds = true;
			}
		}

		//Unlock all worlds
		if (Unibiller.GetPurchaseCount(uniqueID + "unlockallworlds") == 1)
		{
			// Unlock-all covers every index including 0, then sets the all-worlds flag and calls
			// the game manager's own unlock-all.
			for (int i = 0; i < GameManager.Instance.worlds.Count; i++)
			{
				GameManager.Instance.UnlockWorld(i, false);
			}
			GameManager.Instance.allWorldUnlockPurchased = true;
			GameManager.Instance.UnlockAllWorlds();
			unlockedAll = true;
		}

		//Unlock customization items
		List<CustomizationManager.CustomizationCategory> catergory = CustomizationManager.Instance.GetAllCustomizationItems();
		// Every customization item whose prefixed ID has a purchase count is unlocked in its
		// category without the purchase flow.
		for (int i = 0; i < catergory.Count; i++) {
			for (int i2 = 0; i2 < catergory[i].items.Count; i2++) {
				if (Unibiller.GetPurchaseCount(uniqueID + catergory[i].items[i2].itemId) >= 1)
				{	
					CustomizationManager.Instance.UnlockItem(catergory[i].items[i2].itemId, catergory[i].type, false);
				}
			}
		}

		//Premium
		if (Unibiller.GetPurchaseCount(uniqueID + "premium") >= 1)
		{
			GameManager.Instance.premiumPurchased = true;
		}

		//Broadcast 
		if (unlockedAll)
			Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);
		else if (unlockedWorlds)
			Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);

		// Any restored unlock or premium marks the player as paying; above, the unlock-all event
		// takes priority over the world-select refresh.
		if (unlockedWorlds || unlockedAll || GameManager.Instance.premiumPurchased)
			GameManager.Instance.payingUser = true;
	}

	// These functions deliver the purchased goods.
	void DeliverItem(string itemID)
	{
		// Reports success to the biller and marks a paying user before any branch runs. Branches
		// are tested in order, so any ID containing "solution" or "hat" never reaches the
		// exact-match checks below.
		Unibiller.biller.onPurchaseSuccess(itemID);
		GameManager.Instance.payingUser = true;


		int worldAmount = GameManager.Instance.worlds.Count;

		//Unlock bought items
		if (itemID.Contains("solution")) {
			// The credit amount comes from the solutions currency's mapping for this exact product
			// ID.
			decimal lightbulbsToRefund = Unibiller.biller.InventoryDatabase.getCurrency("solutions").mappings[itemID];
			Unibiller.CreditBalance("solutions", lightbulbsToRefund);
			Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
			// Sets the shop to its lightbulbs state, then pops the Shop popup in without queueing.
			GameManager.Instance.shopState = Popup_Shop.ShopState.lightbulbs;
			UIManager.Instance.PopIn("Shop", false);
		}
		else if (itemID.Contains("hat")) {
			CustomizationManager.Instance.ItemPurchased(itemID);
			Messenger.Broadcast<UIState>("UI Event", UIState.BoughtCustomizationItem);
		}
		//Premium
		else if (itemID  == uniqueID + "premium") {
			GameManager.Instance.premiumPurchased = true;
			Messenger.Broadcast<UIState>("UI Event", UIState.BoughtPremium);

			// Logs an analytics event with the current level and world indices.
			string eventName = "boughtPremium";
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			parameters.Add("levelIndex", GameManager.Instance.GetCurrentLevelIndex());
			parameters.Add("worldIndex", GameManager.Instance.GetCurrentWorldIndex());
			
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
		}
		//UnlockAll
		else if (itemID == uniqueID + "unlockallworlds") {

			// Every world index is unlocked, and premium is granted as well.
			for (int i = 0; i < GameManager.Instance.worlds.Count; i++)
			{
				GameManager.Instance.UnlockWorld(i, false);
			}
			GameManager.Instance.premiumPurchased = true;
			Messenger.Broadcast<UIState>("UI Event", UIState.UnlockedAllWorlds);
		}
		//Unlock worlds
		else {
			// World products match prefix + "world" + (i + 1), so index 2 matches world3; a match
			// unlocks that index and returns, and an ID matching nothing gets only the paying flag
			// set above.
			for (int i = 1; i < worldAmount; i++)
			{
				if ((uniqueID + "world" + (i + 1)) == itemID) {
					GameManager.Instance.UnlockWorld(i, false);
					Messenger.Broadcast<UIState>("UI Event", UIState.RefreshWorldSelect);
					return;
				}
			}
		}
	}

	// Success callback for onPurchaseEvent delegate.
	void onPurchased(PurchaseEvent e)
	{
    }

	// Cancelled callback for onPurchaseCancelledEvent delegate
	void onCancelled(PurchasableItem item)
	{
	}
	
	// Deferred callback for onPurchaseDeferred delegate
	void onDeferred(PurchasableItem item) 
	{
		// A deferred purchase only closes the open popup.
		CloseActivePopup();
	}
	
	// Failure callback for the onPurchaseFailed delegate.
	void onFailed(PurchaseFailedEvent e) 
	{
	}
	
	#endregion	

	#region Private methods

	/// <summary>
	/// Each Setup method initialises the matching component of every popup of its type, not only
	/// the one on screen.
	/// </summary>
	private void SetupInitializePopup(bool restorePurchases)
	{
		for (int i = 0; i < purchasePopups.Count; i++) {
			if (purchasePopups[i].type == PopupType.Initiating)
				purchasePopups[i].initiateTransaction.Initialize(restorePurchases);
		}
	}

	private void SetupFailedPopup(bool restorePurchases)
	{
		for (int i = 0; i < purchasePopups.Count; i++) {
			if (purchasePopups[i].type == PopupType.Failed)
				purchasePopups[i].transactionFailed.Initialize(restorePurchases);
		}
	}

	private void SetupSuccessPopup(bool restorePurchases, string itemID)
	{
		for (int i = 0; i < purchasePopups.Count; i++) {
			if (purchasePopups[i].type == PopupType.Successful)
				purchasePopups[i].transactionSuccessful.Initialize(restorePurchases, itemID);
		}
	}

	/// <summary>
	/// Turning the fade on always applies; turning it off applies only when no popup is queued, so
	/// the backdrop stays up between chained popups.
	/// </summary>
	private void SetFade(bool active)
	{
		//If transaction is closing and next popup is not opening (Dissappearing screen)
		if (nextPopup == null && !active)
			fade.SetBool("active", active);
		else if (active)
			fade.SetBool("active", active);
	}

	/// <summary>
	/// Hides the current popup and, if one is queued, shows it and sets its active flag so its
	/// animator plays it in. The fade-off request comes before the promotion, and SetFade ignores
	/// it while nextPopup is set.
	/// </summary>
	private void DeactivatePopup()
	{
		if (activePopup != null) {
			activePopup.root.SetActive(false);
			activePopup = null;
			SetFade(false);
			
			if (nextPopup != null) {
				activePopup = nextPopup;
				activePopup.root.gameObject.SetActive(true);
				activePopup.animator.SetBool("active", true);
				nextPopup = null;
			}
		} else {
			Debug.Log("Couldn't close Transaction Popup");
		}
	}

	/// <summary>
	/// If a popup is already up, that one starts closing and the match becomes nextPopup; its root
	/// is enabled now at zero scale, and its animation waits for DeactivatePopup. Otherwise the
	/// match is shown and animated at once. If no popup has the type, nothing is shown.
	/// </summary>
	private void ActivatePopup(PopupType type)
	{
		bool multiplePopup = activePopup != null;

		if (multiplePopup)
			CloseActivePopup();

		for (int i = 0; i < purchasePopups.Count; i++) {
			if (purchasePopups[i].type == type) {
				if (multiplePopup)
					nextPopup = purchasePopups[i];
				else
					activePopup = purchasePopups[i];
			}
		}

		if (multiplePopup) {
			if (nextPopup != null) {
				SetFade(true);
				nextPopup.root.SetActive(true);
				nextPopup.root.transform.localScale = Vector3.zero;
			}
		} else {
			if (activePopup != null) {
				SetFade(true);
				activePopup.root.SetActive(true);
				activePopup.root.transform.localScale = Vector3.zero;
				activePopup.animator.SetBool("active", true);
			}
		}
	}

	/// <summary>
	/// Takes a full product ID: grants it, swaps any open popup for the success popup, plays the
	/// purchase sound and fills the success popup with the ID.
	/// </summary>
	public void onPurchased(string productId)
	{
		DeliverItem(productId);
		ActivatePopup(PopupType.Successful);
		MasterAudio.PlaySound ("sfx_buy");
		SetupSuccessPopup(false, productId);
	}

	/// <summary>
	/// Maps a full product ID to a price: unlock-all 40, each world 10, each hat 6, and solutions
	/// 6, 18 and 60; anything else gives -1.
	/// </summary>
	public static int GetPrice(string productId)
	{
		if(productId.Equals("com.zalmevel.pullmytongue.unlockallworlds"))
			return 40;

		if(productId.Equals("com.zalmevel.pullmytongue.world1"))
			return 10;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world2"))
			return 10;

		if(productId.Equals("com.zalmevel.pullmytongue.world3"))
			return 10;

		if(productId.Equals("com.zalmevel.pullmytongue.world4"))
			return 10;

		if(productId.Equals("com.zalmevel.pullmytongue.world5"))
			return 10;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world6"))
			return 10;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_chefs"))
			return 6;
		
		if(productId.Equals("com.zalmevel.pullmytongue.hat_easter"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_janitor"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_night"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_top"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_kids"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_wizards"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.solution1"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.solution2"))
			return 18;

		if(productId.Equals("com.zalmevel.pullmytongue.solution3"))
			return 60;
		return -1;
	}

	/// <summary>
	/// When payment is unavailable, a fixed label replaces the price; otherwise the price comes
	/// with a fixed suffix, so an unknown ID shows -1.
	/// </summary>
	public static string GetPriceStr(string productId)
	{
		if(!AdManager.isPayAvail)
			return "未开放";
		return GetPrice (productId)+"圆";
	}

	/// <summary>
	/// Numbers the products 0 to 16 in the same order as GetPrice, and GetProductId inverts it,
	/// e.g. 7 maps to hat_chefs and back; unknown input gives -1 here and an empty string there.
	/// </summary>
	public static int GetPayId(string productId)
	{
		if(productId.Equals("com.zalmevel.pullmytongue.unlockallworlds"))
			return 0;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world1"))
			return 1;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world2"))
			return 2;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world3"))
			return 3;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world4"))
			return 4;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world5"))
			return 5;
		
		if(productId.Equals("com.zalmevel.pullmytongue.world6"))
			return 6;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_chefs"))
			return 7;
		
		if(productId.Equals("com.zalmevel.pullmytongue.hat_easter"))
			return 8;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_janitor"))
			return 9;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_night"))
			return 10;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_top"))
			return 11;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_kids"))
			return 12;

		if(productId.Equals("com.zalmevel.pullmytongue.hat_wizards"))
			return 13;

		if(productId.Equals("com.zalmevel.pullmytongue.solution1"))
			return 14;
		
		if(productId.Equals("com.zalmevel.pullmytongue.solution2"))
			return 15;
		
		if(productId.Equals("com.zalmevel.pullmytongue.solution3"))
			return 16;
		return -1;
	}

	public static string GetProductId(int id)
	{
		if(id == 0)
			return "com.zalmevel.pullmytongue.unlockallworlds";

		if(id == 1)
			return "com.zalmevel.pullmytongue.world1";
		
		if(id == 2)
			return "com.zalmevel.pullmytongue.world2";

		if(id == 3)
			return "com.zalmevel.pullmytongue.world3";

		if(id == 4)
			return "com.zalmevel.pullmytongue.world4";

		if(id == 5)
			return "com.zalmevel.pullmytongue.world5";
		
		if(id == 6)
			return "com.zalmevel.pullmytongue.world6";

		if(id == 7)
			return "com.zalmevel.pullmytongue.hat_chefs";
		
		if(id == 8)
			return "com.zalmevel.pullmytongue.hat_easter";

		if(id == 9)
			return "com.zalmevel.pullmytongue.hat_janitor";

		if(id == 10)
			return "com.zalmevel.pullmytongue.hat_night";

		if(id == 11)
			return "com.zalmevel.pullmytongue.hat_top";

		if(id == 12)
			return "com.zalmevel.pullmytongue.hat_kids";

		if(id == 13)
			return "com.zalmevel.pullmytongue.hat_wizards";

		if(id == 14)
			return "com.zalmevel.pullmytongue.solution1";
		
		if(id == 15)
			return "com.zalmevel.pullmytongue.solution2";
		
		if(id == 16)
			return "com.zalmevel.pullmytongue.solution3";

		return "";
	}

	public void onPurchaseFailed()
	{
	}
	#endregion
}
