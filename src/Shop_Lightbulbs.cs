/*
 * Runs the lightbulb category of the shop, selling the "solutions" currency: three purchasable
 * packs, a free pack earned through a rewarded video, and the player's balance. Start gives each
 * pack its product id (uniqueID + "solution" + position from 1), fills its bulb amount from
 * Unibiller's currency mappings and its price from TransactionManager; OnEnable refreshes balance
 * and prices. Update polls AdManager every frame to style the video button, and UI Event
 * broadcasts refresh the balance label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Shop_Lightbulbs : MonoBehaviour
{
    /// <summary>
    /// One pack's labels; lists allow the same amount and price to appear in several places. itemID
    /// is filled in Start.
    /// </summary>
    [Serializable]
    public class SolutionPack
    {
        public List<UILabel> amountLabel;
        public List<UILabel> priceLabel;
        [HideInInspector]
        public string itemID;
    }

    public GameObject withAd;
    public GameObject withoutAd;
    public BoxCollider freePackCollider;
    public UILabel videoAvailableLabel;
    public UILabel noVideoAvailableLabel;
    public UISprite videoButtonSprite;
    public UILabel bulbInventory;

    public Animator showAdAnimator;

    public List<SolutionPack> solutionPacks;

    void Start()
    {
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);
        withAd.SetActive(true);
        withoutAd.SetActive(false);

        for (int i = 0; i < solutionPacks.Count; i++)
		{
            // Packs map by position: solutionPacks[0] is "solution1", and OnClickBuyPack1 to 3
            // read indices 0 to 2, so all three buttons need at least three entries.
            string itemId = TransactionManager.Instance.uniqueID + "solution" + (i + 1);
            string itemPrice = TransactionManager.GetPriceStr(itemId);
			solutionPacks [i].itemID = itemId;
		
			// Number of bulbs this product grants, looked up in the "solutions" currency mappings
			// by product id.
			decimal number = Unibiller.biller.InventoryDatabase.getCurrency("solutions").mappings [itemId];
            for (int j = 0; j < solutionPacks[i].amountLabel.Count; j++)
			{              
				solutionPacks [i].amountLabel [j].text = string.Empty + number;
			}

			// An empty price keeps whatever the price labels already show.
			if (!string.IsNullOrEmpty (itemPrice))
			{
                for (int j = 0; j < solutionPacks[i].priceLabel.Count; j++)
                {
                    solutionPacks[i].priceLabel[j].text = itemPrice;
                }
			}
		}
    }

    void OnEnable()
    {
        // Exceptions are only logged, so a failed refresh leaves the old labels rather than
        // interrupting the enable.
        try
        {
            if (GameManager.Instance && TransactionManager.Instance)
            {
                UpdateSolutionAmount();

                // On first activation OnEnable runs before Start, so itemID may not be set yet;
                // the product id is rebuilt here instead.
                for (int i = 0; i < solutionPacks.Count; i++)
                {
                    string itemPrice = TransactionManager.GetPriceStr(TransactionManager.Instance.uniqueID + "solution" + (i + 1));
                    if (!string.IsNullOrEmpty(itemPrice))
                    {
                        for (int j = 0; j < solutionPacks[i].priceLabel.Count; j++)
                        {
                            solutionPacks[i].priceLabel[j].text = itemPrice;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    void Update()
    {
        UpdateFreePackButton();
    }

    void UpdateFreePackButton()
    {
        if (!AdManager.Instance)
        { return; }

        // Three cases: a video ready and none playing leaves the button live and white; a rewarded
        // ad playing keeps it clickable but grey with the animator flag on; otherwise the no-video
        // label shows and the collider is off, so the button cannot be pressed.
        if (AdManager.Instance.VideoAvailable() && !AdManager.Instance.ShowingRewardedAd())
        {
            showAdAnimator.SetBool("ShowingAd", false);

            // Unity Ads Free Pack Button 
            noVideoAvailableLabel.enabled = false;
            freePackCollider.enabled = true;
            videoAvailableLabel.enabled = true;
            videoButtonSprite.color = Color.white;
        }
        else if (AdManager.Instance.ShowingRewardedAd())
        {
            showAdAnimator.SetBool("ShowingAd", true);

            // Unity Ads Free Pack Playing Ad
            noVideoAvailableLabel.enabled = false;
            freePackCollider.enabled = true;
            videoAvailableLabel.enabled = true;
            videoButtonSprite.color = Color.grey;
        }
        else
        {
            showAdAnimator.SetBool("ShowingAd", false);

            // Unity Ads Free Pack Button Not Available
            noVideoAvailableLabel.enabled = true;
            freePackCollider.enabled = false;
            videoAvailableLabel.enabled = false;
            videoButtonSprite.color = Color.grey;
        }
    }

	public void OnClickBuyPack1()
	{
		// A purchase starts only after GameManager reports a verified connection; otherwise the
		// CheckConnection popup opens.
		if (GameManager.Instance.isConnectionVerified ()) 
		{
			TransactionManager.Instance.InitiatePurchase (solutionPacks[0].itemID);
		} 
		else 
		{
			UIManager.Instance.PopIn ("CheckConnection", false);
		}
	}

	public void OnClickBuyPack2()
	{
		if (GameManager.Instance.isConnectionVerified ()) 
		{
			TransactionManager.Instance.InitiatePurchase (solutionPacks[1].itemID);
		} 
		else 
		{
			UIManager.Instance.PopIn ("CheckConnection", false);
		}
	}

	public void OnClickBuyPack3()
	{
		if (GameManager.Instance.isConnectionVerified ()) 
		{
			TransactionManager.Instance.InitiatePurchase (solutionPacks[2].itemID);
		} 
		else 
		{
			UIManager.Instance.PopIn ("CheckConnection", false);
		}
	}

    public void OnClickWatchVideo()
    {
        AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.lightbulb);
    }

    void UpdateSolutionAmount()
    {
        // The balance is truncated to int; zero or less shows "+" instead of a number.
        int bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        if (bulbAmount > 0)
        {
            bulbInventory.text = string.Empty + bulbAmount;
        }
        else
        {
            bulbInventory.text = "+";
        }
    }

    void OnUIEvent(UIState purchaseState)
    {
        // Destroyed receivers compare equal to null and are skipped.
        if (this == null) { return; }

        if (purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton)
        {
            UpdateSolutionAmount();
        }
    }
}
