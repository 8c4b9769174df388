/*
 * Tracks cosmetic items grouped by category type: which ones are unlocked and which one per type
 * is equipped. Both are saved with ES2 under keys built from "customizationItem_" plus the type
 * name. Awake registers the singleton, marks the messenger events permanent and restores saved
 * unlocks and the equipped item. Update then runs CheckNewUnlocks once SeasonManager and UIManager
 * exist, and again every 1800 seconds. Items unlock through a fully medalled world, the active
 * season, or a purchase id made of TransactionManager's uniqueID followed by the item id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomizationManager : MonoBehaviour {

	/// <summary>
	/// Filled in the inspector; every lookup by type below stops at the first category whose type
	/// matches.
	/// </summary>
	public List<CustomizationCategory> customizationCategories;

	/// <summary>
	/// Set in Awake to the latest instance; other code reaches the manager through this.
	/// </summary>
	public static CustomizationManager Instance{ get; private set; }

    /// <summary>
    /// Seconds until the next unlock check; set to 1800 after each check and counted down in
    /// Update.
    /// </summary>
    private float pollTimer;

    /// <summary>
    /// Runtime list of equipped entries; EquipItem drops entries of the same type with another id
    /// before adding, and this list is never saved directly.
    /// </summary>
    private List<ItemAndType> equippedItems = new List<ItemAndType>();
    /// <summary>
    /// One reused object, overwritten on each popup unlock; GetUnlockedItem hands out this same
    /// instance, so callers see later overwrites.
    /// </summary>
    private ItemAndType lastUnlockedItem = new ItemAndType();

    private bool checkSeasonItems = true;

    /// <summary>
    /// Instance is set and saved data loaded here, so unlock flags and equipped entries exist
    /// before the first Update check.
    /// </summary>
    void Awake(){
        //Set the instance of the customization manager
        Instance = this;
        Messenger.MarkAsPermanent("Customization Equipped");
        Messenger.MarkAsPermanent("Customization Unequipped");

        LoadAllItems();

    }

    void Update(){
        if(checkSeasonItems){
            // The popup in UnlockItem calls UIManager.Instance, so the first check waits for both
            // managers.
            if (SeasonManager.Instance && UIManager.Instance)
            {
                CheckNewUnlocks();
                // The flag is cleared even if CheckNewUnlocks returns early for lack of
                // GameManager, so the next attempt comes only after the 1800-second wait.
                checkSeasonItems = false;
                pollTimer = 1800f;
            }
        }
        else{
            pollTimer -= Time.deltaTime;
            if(pollTimer <= 0){
                checkSeasonItems = true;
            }
        }
    }

    /// <summary>
    /// Unlocks an item in the first category of the given type, rewrites that category's whole
    /// unlocked list to disk and sets the unlocked flag on matching items; with no category of that
    /// type nothing changes or is saved.
    /// </summary>
    public void UnlockItem(string itemId, CustomizationType itemType, bool showUnlockPopup){
        // With type hat this gives the key "customizationItem_hat", the same key LoadAllItems
        // reads.
        string saveString = "customizationItem_" + itemType;

        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                customizationCategories[i].unlockedItems.Add(itemId);
                SaveItems(customizationCategories[i].unlockedItems, saveString);

                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (customizationCategories[i].items[j].itemId == itemId)
                    {
                        customizationCategories[i].items[j].unlocked = true;
                    }
                }

                if (showUnlockPopup)
                {
                    // Filled before PopIn so the popup can read the details through
                    // GetUnlockedItem.
                    lastUnlockedItem.itemId = itemId;
                    lastUnlockedItem.itemType = itemType;
                    lastUnlockedItem.itemResourceId = GetItem(itemId, itemType).itemResource;
                    UIManager.Instance.PopIn("CustomizationUnlocked", true);
                }
                return;
            }
        }



    }

    /// <summary>
    /// Walks every locked item and unlocks, with a popup, those tied to the current world once all
    /// its medals are collected, or tied to the active season.
    /// </summary>
    public void CheckNewUnlocks(){
        if(GameManager.Instance && SeasonManager.Instance){
            GameManager.World worldData = GameManager.Instance.GetWorld();

            // Stays empty when no season is active; the empty check below then keeps items with an
            // empty unlockId from matching.
            string seasonId = string.Empty;

            if(SeasonManager.Instance.IsAnySeasonActive()){
                seasonId = SeasonManager.Instance.GetActiveSeason().seasonId;
            }

            for (int i = 0; i < customizationCategories.Count; i++)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (!customizationCategories[i].items[j].unlocked)
                    {
                        // The world test comes first, so an item whose unlockId is the world id
                        // never reaches the season branch, even when medals are still missing.
                        if (customizationCategories[i].items[j].unlockId == worldData.worldID)
                        {
                            if (worldData.collectedMedals == worldData.totalMedals)
                            {
                                UnlockItem(customizationCategories[i].items[j].itemId, customizationCategories[i].type, true);
                            }
                        }
                        else if (seasonId != string.Empty && customizationCategories[i].items[j].unlockId == seasonId)
                        {
                            UnlockItem(customizationCategories[i].items[j].itemId, customizationCategories[i].type, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The argument is a full purchase id: with uniqueID "shop_" and item id "cap" it matches
    /// "shop_cap". The first match in any category unlocks without a popup.
    /// </summary>
    public void ItemPurchased(string itemId){
        string purchaseID = TransactionManager.Instance.uniqueID;
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            for (int j = 0; j < customizationCategories[i].items.Count; j++)
            {
                if (purchaseID + customizationCategories[i].items[j].itemId == itemId)
                {
                    UnlockItem(customizationCategories[i].items[j].itemId, customizationCategories[i].type, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Reads the saved unlockedItems list rather than the items' flags, and answers false as soon
    /// as the first category of the type lacks the id.
    /// </summary>
    public bool IsItemUnlocked(string itemId, CustomizationType itemType)
    {
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].unlockedItems.Count; j++)
                {
                    if (customizationCategories[i].unlockedItems[j] == itemId)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the items' runtime unlocked flags: true if any item in the first category of the type
    /// is tied to the season and unlocked.
    /// </summary>
    public bool IsSeasonItemUnlocked(string seasonId, CustomizationType itemType)
    {
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (customizationCategories[i].items[j].unlockId == seasonId && customizationCategories[i].items[j].unlocked)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Consults only the runtime equipped list, not saved data.
    /// </summary>
    public bool IsItemEquipped(string itemId, CustomizationType itemType){

        for (int i = 0; i < equippedItems.Count; i++)
        {
            if(equippedItems[i].itemType == itemType && equippedItems[i].itemId == itemId){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Creates a new instance of the item's prefab, loaded from a Resources path, on every call;
    /// returns null when the type or id is not found.
    /// </summary>
    public GameObject GetItemInstance(string itemId, CustomizationType itemType)
    {
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (customizationCategories[i].items[j].itemId == itemId)
                    {
                        return Instantiate(Resources.Load(customizationCategories[i].items[j].itemResource, typeof(GameObject))) as GameObject;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the stored item object itself, so edits to it change the manager's data.
    /// </summary>
    public CustomizationItem GetItem(string itemId, CustomizationType itemType)
    {
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (customizationCategories[i].items[j].itemId == itemId)
                    {
                        return customizationCategories[i].items[j];
                    }
                }
            }
        }

        return null;
    }

    public ItemAndType GetUnlockedItem()
    {
        return lastUnlockedItem;
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<ItemAndType> GetEquippedItems(){
        return equippedItems;
    }

    /// <summary>
    /// Uses the same uniqueID-prefix match as ItemPurchased and returns the localized name; empty
    /// string when there is no TransactionManager or no match.
    /// </summary>
    public string GetItemNameByPurchaseId(string purchaseId){
        if(TransactionManager.Instance){
            string purchaseID = TransactionManager.Instance.uniqueID;
            for (int i = 0; i < customizationCategories.Count; i++)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (purchaseID + customizationCategories[i].items[j].itemId == purchaseId)
                    {
                        return Language.Get(customizationCategories[i].items[j].itemName);
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Searches all categories whatever their type and takes the first item with that id.
    /// </summary>
    public string GetItemNameByItemId(string itemId){
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            for (int j = 0; j < customizationCategories[i].items.Count; j++)
            {
                if (customizationCategories[i].items[j].itemId == itemId)
                {
                    return Language.Get(customizationCategories[i].items[j].itemName);
                }
            }
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Instantiates the icon prefab of each item in the first category of the type. Missing icons
    /// are logged and skipped, so the list can be shorter than the item list and indexes need not
    /// line up. Null if no category has the type.
    /// </summary>
    public List<GameObject> GetAllShopIcons(CustomizationType itemType)
    {
        List<GameObject> returnList = new List<GameObject>();
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    UnityEngine.Object iconResource = Resources.Load(customizationCategories[i].items[j].itemIconResource, typeof(GameObject));
                    GameObject newItem = iconResource ? Instantiate(iconResource) as GameObject : null;
                    if (newItem) {
                        returnList.Add(newItem);
                    }
                    else{
                        Debug.Log("Couldn't find Item " + customizationCategories[i].items[j].itemIconResource);
                    }
                }
                return returnList;
            }
        }

        return null;
    }

    /// <summary>
    /// Live list; changes made by callers affect the manager.
    /// </summary>
    public List<CustomizationCategory> GetAllCustomizationItems(){

        return customizationCategories;
    }

    /// <summary>
    /// Equips one item per type. broadcastChange controls both the "Customization Changed" message
    /// and the save, and LoadAllItems passes false so restoring does neither.
    /// </summary>
    public void EquipItem(string itemId, CustomizationType itemType, bool broadcastChange)
    {
        CustomizationItem customItem = null;
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            if (customizationCategories[i].type == itemType)
            {
                for (int j = 0; j < customizationCategories[i].items.Count; j++)
                {
                    if (customizationCategories[i].items[j].itemId == itemId)
                    {
                        customItem = customizationCategories[i].items[j];
                        break;
                    }
                }
                // Leaves the category loop at the first matching type whether or not the item was
                // found.
                break;
            }
        }

        bool itemExists = false;
        for (int i = 0; i < equippedItems.Count; i++)
        {
            if (equippedItems[i].itemType == itemType && equippedItems[i].itemId != itemId)
            {
                equippedItems.RemoveAt(i);
            }
            else if (equippedItems[i].itemType == itemType && equippedItems[i].itemId == itemId)
            {
                itemExists = true;
            }
        }

        // If the id is unknown, other entries of that type have still been removed but nothing is
        // added; re-equipping the current item adds, broadcasts and saves nothing.
        if (customItem != null && !itemExists){
            ItemAndType item = new ItemAndType();
            item.itemId = itemId;
            item.itemType = itemType;
            item.itemResourceId = customItem.itemResource;
            equippedItems.Add(item);

            if (broadcastChange)
            {
                Messenger.Broadcast<CustomizationType, string>("Customization Changed", itemType, customItem.itemResource);

                string saveString = "customizationItem_" + itemType + "_equippedItem";
                // For hat this key is "customizationItem_hat_equippedItem", read back by
                // LoadAllItems.
                ES2.Save(itemId, saveString);
            }
        }
    }

    /// <summary>
    /// Removes the first entry of the type, then always broadcasts "none" as the resource and saves
    /// "none", even when nothing was equipped.
    /// </summary>
    public void UnEquipItem(CustomizationType itemType){
        for (int i = 0; i < equippedItems.Count; i++)
        {
            if(equippedItems[i].itemType == itemType){
                equippedItems.RemoveAt(i);
                break;
            }
        }

        Messenger.Broadcast<CustomizationType, string>("Customization Changed", itemType, "none");

        string saveString = "customizationItem_" + itemType + "_equippedItem";
        ES2.Save("none", saveString);
    }

    /// <summary>
    /// For each category, reads the saved unlocked ids, marks the matching items unlocked and
    /// re-equips the saved item without broadcasting. The saved equipped item is restored only if
    /// its id is in the unlocked list.
    /// </summary>
    void LoadAllItems(){
        for (int i = 0; i < customizationCategories.Count; i++)
        {
            //Set the saveFilename to the key associated with this type of customization
            string saveFilename = "customizationItem_" + customizationCategories[i].type;

            if (ES2.Exists(saveFilename))
            {
                //Load a list of unlocked items for this category
                using (ES2Reader reader = ES2Reader.Create(saveFilename))
                {
                    // Layout matches SaveItems: an int count, then that many id strings.
                    int customizationItemCount = reader.Read<int>();  // read the number of customization items
                    for (int j = 0; j < customizationItemCount; j++)
                    {
                        customizationCategories [i].unlockedItems.Add (reader.Read<string>());		// read the item id
                    }
                }
            }

            // "none" is the value UnEquipItem saves, so it leaves nothing equipped unless an item
            // really uses that id.
            string equippedItem = "none";

            if(ES2.Exists(saveFilename + "_equippedItem")){
                equippedItem = ES2.Load<string>(saveFilename + "_equippedItem");
            }

            //Iterate through the list of unlocked items and mark those items as unlocked
            for (int j = 0; j < customizationCategories[i].unlockedItems.Count; j++)
            {
                for (int k = 0; k < customizationCategories[i].items.Count; k++)
                {
                    if (customizationCategories[i].unlockedItems[j] == customizationCategories[i].items[k].itemId)
                    {
                        customizationCategories[i].items[k].unlocked = true;

                        if(equippedItem == customizationCategories[i].items[k].itemId){
                            EquipItem(customizationCategories[i].items[k].itemId, customizationCategories[i].type, false);
                        }
                    }
                }
            }
        }


    }

    /// <summary>
    /// Overwrites the key with the full list each time: the count first, then every id in list
    /// order.
    /// </summary>
    void SaveItems(List<string> unlockedItems, string fileName){
        int itemLength = unlockedItems.Count;
        using (ES2Writer writer = ES2Writer.Create(fileName))
        {
            writer.Write(itemLength);  // write the number of items
            for (int i = 0; i < itemLength; i++)
            {
                writer.Write(unlockedItems[i]);     // write the item id
            }
            writer.Save(false);
        }
    }

	/// <summary>
	/// Enum names are part of the save keys, so renaming a member changes which saved data is read.
	/// </summary>
	public enum CustomizationType
	{
		hat
	}

	[Serializable]
	public class CustomizationCategory
	{
		public CustomizationType type;
		public List<CustomizationItem> items;
        /// <summary>
        /// Filled at load from the saved list and appended to by UnlockItem.
        /// </summary>
        [HideInInspector] public List<string> unlockedItems;
	}

	[Serializable]
	public class CustomizationItem
	{
		public string itemName;
		public string itemId;
		public string itemResource;
        public string itemIconResource;
        /// <summary>
        /// Compared with a world id or the active season id in CheckNewUnlocks, and with a season
        /// id in IsSeasonItemUnlocked.
        /// </summary>
        public string unlockId;
        public bool seasonItem;
        /// <summary>
        /// Runtime flag set by LoadAllItems and UnlockItem and read by CheckNewUnlocks to skip
        /// items already unlocked.
        /// </summary>
        [HideInInspector] public bool unlocked;
	}

    [Serializable]
    public class ItemAndType
    {
        public string itemId;
        public string itemResourceId;
        public CustomizationType itemType;
    }
}
