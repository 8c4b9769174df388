/*
 * Sells hints for the level being played, paid in the "solutions" currency: a medal solution and
 * one-step, half-way and full solves. On enable it reads the balance and the level's step count,
 * shows the layout for one, two or three-plus steps, and toggles each step's buy or show buttons
 * by whether GameManager records it as purchased. Each click handler re-reads the balance, then
 * draws an owned hint, sends the player to the lightbulb category if it is unaffordable, or debits
 * the price, records the purchase and draws it. Drawing passes a step count to SolutionManager and
 * closes the shop popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop_SolutionSteps : MonoBehaviour
{
    /// <summary>
    /// id must be "Medal", "OneStep", "HalfWay" or "FullSolve" for OnEnable and GetPrice to match
    /// it; price is in bulbs.
    /// </summary>
    [System.Serializable]
    public class SolutionStep
    {
        public string id;
        public int price;
        public List<GameObject> buyButtons;   // Associated purchase/show icon.
        public List<GameObject> showButtons;   // Associated purchase/show icon.
        public List<UILabel> priceLabels;
    }
    public GameObject threeSteps;
    public GameObject twoSteps;
    public GameObject oneStep;
    public List<SolutionStep> solutionSteps;
    public UILabel solutionInventory;
    public Popup_Shop shopPopup;

    private int bulbAmount = 0;
    private int steps = 0;
    private bool ownsOneStep = false;
    private bool ownsHalfWay = false;
    private bool ownsFullSolve = false;
    private bool ownsMedal = false;
    /// <summary>
    /// Achievement id reported to GameServiceManager on each solution purchase.
    /// </summary>
    private string solutionAchievement = "ACHIEVEMENT_SOLUTION";

	void Start ()
	{
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);
	}

    void OnEnable()
    {
        if (SolutionManager.Instance && GameManager.Instance)
        {
            if (GameManager.Instance.gameplayManager)
            {
                bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
                steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();

                // Setup Layout
                oneStep.SetActive(steps == 1);
                twoSteps.SetActive(steps == 2);
                // Three or more steps share the three-step layout; zero steps shows none of them.
                threeSteps.SetActive(steps >= 3);

                // Get the purchased solutions for the level
                ownsOneStep = GameManager.Instance.IsCurrentSolutionPurchased(1);
                ownsHalfWay = GameManager.Instance.IsCurrentSolutionPurchased(2);
                ownsFullSolve = GameManager.Instance.IsCurrentSolutionPurchased(3);
                // Purchase types are numbered 0 medal, 1 one step, 2 half way, 3 full solve; the
                // same numbers go to BuySolution and DrawSolution.
                ownsMedal = GameManager.Instance.IsCurrentSolutionPurchased(0);

                for(int i = 0; i < solutionSteps.Count; i++)
                {
                    bool owned = false;
                    if(solutionSteps[i].id == "Medal")
                    {
                        owned = ownsMedal;
                    }
                    else if(solutionSteps[i].id == "OneStep")
                    {
                        owned = ownsOneStep;
                    }
                    else if (solutionSteps[i].id == "HalfWay")
                    {
                        owned = ownsHalfWay;
                    }
                    else if (solutionSteps[i].id == "FullSolve")
                    {
                        owned = ownsFullSolve;
                    }
                    // An id outside the four names counts as not owned.
                    SetupStep(ref solutionSteps[i].buyButtons, ref solutionSteps[i].showButtons, ref solutionSteps[i].priceLabels, solutionSteps[i].price, owned);
                }
            }
            // The balance label refreshes whenever both managers exist, even when no gameplay
            // manager is present.
            UpdateSolutionAmount();
        }
    }

    public void ClickedOneStepSolution()
    {
        // Re-read so the affordability check uses the current balance rather than the value cached
        // in OnEnable.
        bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        int priceLabel = GetPrice("OneStep");
        
        // Draw solve
        if (ownsOneStep)
        {
            DrawSolution(1);
        }
        // Not enough lightbulbs
        else if (bulbAmount < priceLabel)
        {
            UIManager.Instance.UnblockAll();
            // Switches the shop popup to the lightbulbs category so the player can buy more.
            shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
        }
        // Buy the solution step
        else
        {
            BuySolution(1, priceLabel);
        }
    }

    public void ClickedHalfWaySolution()
    {
        bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        // Same flow as the one-step handler with type 2.
        int priceLabel = GetPrice ("HalfWay");

        // Draw solve
        if (ownsHalfWay)
        {
            DrawSolution(2);
        }
        // Not enough lightbulbs
        else if (bulbAmount < priceLabel)
        {
            UIManager.Instance.UnblockAll();
            shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
        }
        // Buy the solution step
        else
        {
            BuySolution(2, priceLabel);
        }
    }

    public void ClickedFullSolution()
    {
        bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        // Same flow with type 3; for example with 7 bulbs and a price of 10, 7 < 10 so the
        // lightbulbs category opens instead of buying.
        int priceLabel = GetPrice("FullSolve");
        if (ownsFullSolve)
        {
            DrawSolution(3);
        }
        // Not enough lightbulbs
        else if (bulbAmount < priceLabel)
        {
            UIManager.Instance.UnblockAll();
            shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
        }
        // Buy the solution step
        else
        {
            BuySolution(3, priceLabel);
        }
    }

    public void ClickedMedalSolution()
    {
        // Already owns solution, just draw it.
        bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        // Same flow with type 0.
        int priceLabel = GetPrice ("Medal");
        if (ownsMedal)
        {
            DrawSolution(0);
        }
        // Not enough lightbulbs
        else if (bulbAmount < priceLabel)
        {
            UIManager.Instance.UnblockAll();
            shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
        }
        // Buy the solution step
        else
        {
            BuySolution(0, priceLabel);
        }
    }

    /// <summary>
    /// Linear search by id; an unknown id is logged and gives a price of 0.
    /// </summary>
    int GetPrice(string solutionId)
    {
        for(int i = 0; i < solutionSteps.Count; i++)
        {
            if(solutionId == solutionSteps[i].id)
            {
                return solutionSteps[i].price;
            }
        }

        Debug.Log("Popup: SolutionSteps, Couldn't find solution type price");
        return 0;
    }

    /// <summary>
    /// Order: achievement progress, debit, record the purchase, broadcast RefreshSolutionInventory
    /// so every listening balance label updates, then draw.
    /// </summary>
    void BuySolution(int type, int cost)
    {
        GameServiceManager.Instance.UpdateAchievementProgress(solutionAchievement, true);
        Unibiller.DebitBalance("solutions", cost);
        GameManager.Instance.PurchaseCurrentSolution(type);
        Messenger.Broadcast <UIState>("UI Event", UIState.RefreshSolutionInventory);
        DrawSolution(type);
    }

    void DrawSolution(int type)
    {
        // Re-read here; this local hides the field of the same name.
        int steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();

        // One step left
        if (type == 1)
        {
            SolutionManager.Instance.DrawSolutionCheck(1, false);
        }
        // Half way there
        else if (type == 2)
        {
            // Half way rounds up: 5 steps gives CeilToInt(2.5) = 3, 4 steps gives 2.
            SolutionManager.Instance.DrawSolutionCheck(Mathf.CeilToInt(steps * 0.5f), false);
        }
        // Full Solve
        else if (type == 3)
        {
            SolutionManager.Instance.DrawSolutionCheck(steps, false);
        }
        // Medal Solution
        else if (type == 0)
        {
            // The medal draw passes 0 steps with the flag set to true.
            SolutionManager.Instance.DrawSolutionCheck(0, true);
        }

        // Every path closes the popup, including a type that matches no branch and draws nothing.
        shopPopup.OnClickClose();
    }

    /// <summary>
    /// Owned steps show their show buttons and hide the buy buttons, unowned steps the reverse;
    /// price labels show the bulb price either way.
    /// </summary>
    void SetupStep(ref List<GameObject> buyButtons, ref List<GameObject> showButtons, ref List<UILabel> priceLabels, int price, bool owned)
    {
        for (int i = 0; i < buyButtons.Count; i++ )
        {
            buyButtons[i].SetActive(!owned);
        }

        for (int i = 0; i < showButtons.Count; i++ )
        {
            showButtons[i].SetActive(owned);
        }

        for (int i = 0; i < priceLabels.Count; i++ )
        {
            priceLabels[i].text = string.Empty + price;
        }
    }

    void UpdateSolutionAmount()
    {
        int bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
        // Zero or negative balances show "+" instead of a number.
        string bulbAmountStr = "+";
        if (bulbAmount > 0)
        {
            bulbAmountStr = string.Empty + bulbAmount;
        }
        solutionInventory.text = bulbAmountStr;
    }

    void OnUIEvent(UIState purchaseState)
    {
        if (this == null) { return; }

        if (purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton)
        {
            UpdateSolutionAmount();
        }
    }
}
