/*
 * Exercises the shop popup and what it sells: tab switching, lightbulb packs, hats with their
 * preview and equip state, world unlocks, and paid IDs that arrive from outside the buy buttons.
 * Each buy button is expected to show the Purchasing popup and close it again with no pay( call.
 * Rewards instead come through AdManager.AddExMoney, with comma-separated IDs, and through
 * OnPaySuccess. Seasons drive the remaining hat unlocks and the menu logo, with SeasonManager
 * checking the calendar every 1800 s. Restart followed by StartGame confirms which state was
 * saved.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Price labels show this text while payment is not open. Tests compare it verbatim.
	/// </summary>
	const string NotOpen = "未开放";

	static GameObject Find(string path) => GameObject.Find(path);
	static string Text(string path) => Find(path).GetComponent<UILabel>().text;
	/// <summary>
	/// Reads the name of a panel Animator's current state, which the tests expect to be Activated
	/// or Deactivated.
	/// </summary>
	static string Panel(string name) => Find("UI/Shop/" + name).GetComponent<Animator>().CurrentState();
	static bool Unlocked(string hat) => CustomizationManager.Instance.IsItemUnlocked(hat, CustomizationManager.CustomizationType.hat);
	/// <summary>
	/// Lightbulbs are held as the Unibiller currency named solutions.
	/// </summary>
	static decimal Bulbs => Unibiller.GetCurrencyBalance("solutions");
	/// <summary>
	/// True once any native pay( call has been logged. AssertNotOpen requires it to stay false.
	/// </summary>
	static bool Paid => AndroidJavaObject.calls.Any(c => c.StartsWith("pay("));

	// as the game opens it: the state first, then the popup
	static void OpenShop(Popup_Shop.ShopState state)
	{
		GameManager.Instance.shopState = state;
		UIManager.Instance.PopIn("Shop");
		// One second lets the popup finish opening before panels are read.
		EngineLoop.Run(1f);
	}

	static void CloseShop()
	{
		Player.Click("UI/Shop/CloseShop");
		EngineLoop.Run(1f);
	}

	/// <summary>
	/// Counts the Hat components under a character, which is the number of hats worn or previewed.
	/// </summary>
	static Hat[] HatsOn(string character) => Find(character).GetComponentsInChildren<Hat>();

	// a purchase started from the shop shows "Purchasing" and closes again: payment is not open
	static void AssertNotOpen(string button)
	{
		Player.Click(button);
		// One frame is enough to show the Purchasing popup. After 1.5 s it must be gone.
		EngineLoop.Step();
		Assert.NotNull(Find("UI/Purchases/Purchase_Initiating"));
		Assert.Equal("Purchasing", Text("UI/Purchases/Purchase_Initiating/Title"));
		Assert.Equal("Please wait...", Text("UI/Purchases/Purchase_Initiating/Description"));
		EngineLoop.Run(1.5f);
		Assert.Null(Find("UI/Purchases/Purchase_Initiating"));
		Assert.False(Paid);
	}

	[Fact]
	public void ShopOpensOnTheNamedTabAndSwitchesTabs()
	{
		StartGame();
		Player.Click("MenuBackground/MainMenu/Shop");
		EngineLoop.Run(1f);
		Assert.NotNull(Find("UI/Shop"));
		// Opened from the main menu, the shop has no Solutions tab but does have Lightbulbs, and
		// it opens on Unlocks.
		Assert.Null(Find("UI/Shop/Tabs/Tab_Solutions"));
		Assert.NotNull(Find("UI/Shop/Tabs/Tab_Lightbulbs"));
		Assert.Equal("Unlocks", Text("UI/Shop/Title"));
		Assert.Equal("Activated", Panel("Unlocks"));
		Assert.Equal("Deactivated", Panel("Hats"));
		// The tab of the shown panel is disabled. Tab_Unlocks is disabled while Unlocks is active
		// and enabled once Hats is chosen.
		Assert.False(Find("UI/Shop/Tabs/Tab_Unlocks").GetComponent<UIButton>().isEnabled);

		Player.Click("UI/Shop/Tabs/Tab_Hats");
		EngineLoop.Run(0.5f);
		Assert.Equal("Hats", Text("UI/Shop/Title"));
		Assert.Equal("Activated", Panel("Hats"));
		Assert.Equal("Deactivated", Panel("Unlocks"));
		Assert.True(Find("UI/Shop/Tabs/Tab_Unlocks").GetComponent<UIButton>().isEnabled);
		Assert.Equal(Popup_Shop.ShopState.hats, Find("UI/Shop").GetComponent<Popup_Shop>().GetCurrentState());

		CloseShop();
		Assert.Null(Find("UI/Shop"));
		// Reopened with the lightbulbs state, the shop shows that panel instead of the last one
		// used.
		OpenShop(Popup_Shop.ShopState.lightbulbs);
		Assert.Equal("Activated", Panel("Lightbulbs"));
		Assert.Equal("Deactivated", Panel("Hats"));
		NoErrors();
	}

	[Fact]
	public void LightbulbPacksAnswerNotOpenAndTheFreePackCreditsOneBulb()
	{
		StartGame();
		OpenShop(Popup_Shop.ShopState.lightbulbs);
		// The inventory shows + while the balance is 0 and the number once bulbs are owned.
		Assert.Equal("+", Text("UI/Shop/Lightbulbs/Inventory"));
		// The three packs hold 5, 15 and 50 bulbs, and each price shows the NotOpen text.
		Assert.Equal(new[] { "5", "15", "50" }, new[] { 1, 2, 3 }.Select(i => Text("UI/Shop/Lightbulbs/WithAd/BuyPack" + i + "/Amount")));
		Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(NotOpen, Text("UI/Shop/Lightbulbs/WithAd/BuyPack" + i + "/Price")));

		AssertNotOpen("UI/Shop/Lightbulbs/WithAd/BuyPack2");
		Assert.Equal(0m, Bulbs);
		Assert.Equal("+", Text("UI/Shop/Lightbulbs/Inventory"));

		// WatchVideo loads rewarded video ad 1 and credits one bulb within 0.1 s. The shop stays
		// open, so a second video brings the count to 2.
		Player.Click("UI/Shop/Lightbulbs/WithAd/WatchVideo");
		Assert.Contains("loadRewardVideoAd(1)", AndroidJavaObject.calls);
		EngineLoop.Run(0.1f);
		Assert.Equal(1m, Bulbs);
		Assert.Equal("1", Text("UI/Shop/Lightbulbs/Inventory"));
		Player.Click("UI/Shop/Lightbulbs/WithAd/WatchVideo");
		EngineLoop.Run(0.1f);
		Assert.Equal("2", Text("UI/Shop/Lightbulbs/Inventory"));
		Assert.NotNull(Find("UI/Shop"));
		NoErrors();
	}

	[Fact]
	public void HatsTabPreviewsTheSelectedHatAndBuyingAnswersNotOpen()
	{
		StartGame();
		OpenShop(Popup_Shop.ShopState.hats);
		// Four hats are listed in the grid.
		Assert.Equal(4, Find("UI/Shop/Hats/HatGrid").transform.childCount);
		// the first locked hat is selected and shown on the preview character
		Assert.True(Find("UI/Shop/Hats/HatGrid/Icon_hat_top(Clone)/Selected").GetComponent<Animator>().GetBool("active"));
		Assert.True(Find("UI/Shop/Hats/HatGrid/Icon_hat_top(Clone)/Lock").GetComponent<UISprite>().enabled);
		Assert.Equal("Complete World 1 to unlock", Text("UI/Shop/Hats/Info"));
		Assert.Equal(NotOpen, Text("UI/Shop/Hats/BuyHat/Price"));
		Assert.Null(Find("UI/Shop/Hats/EquipHat"));
		Hat preview = Assert.Single(HatsOn("UI/Shop/Hats/PreviewCharacter"));
		Assert.Equal("hat_top(Clone)", preview.name);
		Assert.True(preview.hatAnimator.GetBool("Active"));
		Assert.Equal("Idle", preview.hatAnimator.CurrentState());
		// The preview hat is attached at the preview character's Head.
		Assert.Equal(Find("UI/Shop/Hats/PreviewCharacter/Head").transform.position, preview.rootJoint.position);

		Player.Click("UI/Shop/Hats/HatGrid/Icon_hat_wizards(Clone)");
		// Selecting another icon changes the info text and the selection at once. The preview swap
		// takes up to a second.
		Assert.Equal("Play during Halloween to unlock", Text("UI/Shop/Hats/Info"));
		Assert.False(Find("UI/Shop/Hats/HatGrid/Icon_hat_top(Clone)/Selected").GetComponent<Animator>().GetBool("active"));
		EngineLoop.Run(1f);
		Assert.Equal("hat_wizards(Clone)", Assert.Single(HatsOn("UI/Shop/Hats/PreviewCharacter")).name);

		AssertNotOpen("UI/Shop/Hats/BuyHat");
		// The refused purchase leaves the wizard's hat locked.
		Assert.False(Unlocked("hat_wizards"));

		// the preview scales out while another category is shown and in again on return
		preview = HatsOn("UI/Shop/Hats/PreviewCharacter")[0];
		Player.Click("UI/Shop/Tabs/Tab_Lightbulbs");
		EngineLoop.Run(0.5f);
		// Leaving the Hats tab turns the preview hat's Active flag off, and returning turns it on.
		Assert.False(preview.hatAnimator.GetBool("Active"));
		Player.Click("UI/Shop/Tabs/Tab_Hats");
		EngineLoop.Run(0.5f);
		Assert.True(preview.hatAnimator.GetBool("Active"));
		CloseShop();
		// Closing the shop destroys every Shop_Hat.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Shop_Hat>());
		NoErrors();
	}

	[Fact]
	public void RestoredPaidIdsCreditBulbsAndUnlockHatsAndStaySaved()
	{
		StartGame();
		Assert.Equal(0m, Bulbs);
		Assert.False(Unlocked("hat_chefs"));

		// IDs 14 and 7 together credit 5 bulbs and unlock hat_chefs, and 7 alone unlocks that hat
		// in the equip test. Empty entries and an empty string add nothing.
		AdManager.AddExMoney("14,7,,");
		Assert.Equal(5m, Bulbs);
		Assert.True(Unlocked("hat_chefs"));
		Assert.False(Unlocked("hat_top"));
		AdManager.AddExMoney("");
		Assert.Equal(5m, Bulbs);

		Restart();
		StartGame();
		Assert.True(Unlocked("hat_chefs"));
		OpenShop(Popup_Shop.ShopState.hats);
		// After a restart, the chef's hat icon shows no lock.
		Assert.False(Find("UI/Shop/Hats/HatGrid/Icon_hat_chefs(Clone)/Lock").GetComponent<UISprite>().enabled);
		NoErrors();
	}

	[Fact]
	public void EquippingAHatPutsItOnTheCharacterAndUnequippingTakesItOff()
	{
		StartGame();
		// ID 7 unlocks hat_chefs so that it can be equipped.
		AdManager.AddExMoney("7");
		Assert.Empty(HatsOn("HatCharacter"));
		OpenShop(Popup_Shop.ShopState.hats);
		Player.Click("UI/Shop/Hats/HatGrid/Icon_hat_chefs(Clone)");
		Assert.Equal("Unlocked", Text("UI/Shop/Hats/Info"));
		// An unlocked hat shows Unlocked and offers EquipHat instead of BuyHat.
		Assert.Null(Find("UI/Shop/Hats/BuyHat"));
		Player.Click("UI/Shop/Hats/EquipHat");
		EngineLoop.Run(0.5f);
		Assert.NotNull(Find("UI/Shop/Hats/UnequipHat"));
		Assert.Null(Find("UI/Shop/Hats/EquipHat"));
		Assert.True(Find("UI/Shop/Hats/HatGrid/Icon_hat_chefs(Clone)/Equipped").GetComponent<UISprite>().enabled);
		Hat worn = Assert.Single(HatsOn("HatCharacter"));
		Assert.Equal("hat_chefs(Clone)", worn.name);
		Assert.Equal("Idle", worn.hatAnimator.CurrentState());
		// The worn hat renders at sorting order 5 and sits on the menu character's Head.
		Assert.Equal(5, worn.hatRenderer.sortingOrder);
		Assert.Equal(Find("MenuBackground/HatCharacter/Head").transform.position, worn.rootJoint.position);

		// equipping the hat already worn changes nothing
		CustomizationManager.Instance.EquipItem("hat_chefs", CustomizationManager.CustomizationType.hat, true);
		EngineLoop.Run(0.5f);
		// Assert.Same checks that the same instance is still worn, so equipping again spawned
		// nothing.
		Assert.Same(worn, Assert.Single(HatsOn("HatCharacter")));

		// the equipped hat is saved: the character wears it after a restart, and the shop selects it
		Restart();
		StartGame();
		Assert.Equal("hat_chefs(Clone)", Assert.Single(HatsOn("HatCharacter")).name);
		OpenShop(Popup_Shop.ShopState.hats);
		Assert.True(Find("UI/Shop/Hats/HatGrid/Icon_hat_chefs(Clone)/Equipped").GetComponent<UISprite>().enabled);

		Player.Click("UI/Shop/Hats/HatGrid/Icon_hat_chefs(Clone)");
		// Selecting the equipped hat offers UnequipHat. Unequipping removes the hat and is saved
		// too, while the unlock itself stays.
		Player.Click("UI/Shop/Hats/UnequipHat");
		EngineLoop.Run(0.5f);
		Assert.Empty(HatsOn("HatCharacter"));
		Assert.NotNull(Find("UI/Shop/Hats/EquipHat"));
		Restart();
		StartGame();
		Assert.Empty(HatsOn("HatCharacter"));
		Assert.True(Unlocked("hat_chefs"));
		NoErrors();
	}

	[Fact]
	public void UnlocksTabOffersUnlockAllThenPerWorldButtons()
	{
		StartGame();
		Player.Click("MenuBackground/MainMenu/Shop");
		EngineLoop.Run(1f);
		Assert.Equal("Unlock all worlds + no ads", Text("UI/Shop/Unlocks/UnlockAll/Label"));
		Assert.Equal(NotOpen, Text("UI/Shop/Unlocks/UnlockAll/BuyAll/Price"));
		// Without premium, the Unlocks tab offers only the combined unlock with its ad icon, and
		// no per-world list.
		Assert.True(Find("UI/Shop/Unlocks/UnlockAll/AdIcon").GetComponent<UITexture>().enabled);
		Assert.Null(Find("UI/Shop/Unlocks/UnlockWorlds"));
		AssertNotOpen("UI/Shop/Unlocks/UnlockAll/BuyAll");
		Assert.False(GameManager.Instance.worlds[1].unlocked);
		CloseShop();

		// with premium bought, each locked world gets its own button
		GameManager.Instance.premiumPurchased = true;
		Player.Click("MenuBackground/MainMenu/Shop");
		EngineLoop.Run(1f);
		// With premium, the shop opens from the menu on Hats, and Unlocks shows the shorter label.
		Assert.Equal("Hats", Text("UI/Shop/Title"));
		Player.Click("UI/Shop/Tabs/Tab_Unlocks");
		Assert.Equal("Unlock all worlds", Text("UI/Shop/Unlocks/UnlockAll/Label"));
		// World 2 is the first per-world button, priced with the NotOpen text and showing no
		// Unlocked marker.
		Assert.Equal("World 2", Text("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/Name"));
		Assert.Equal(NotOpen, Text("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/BuyWorld/Cost"));
		Assert.Null(Find("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/Unlocked"));
		AssertNotOpen("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/BuyWorld");
		Assert.False(GameManager.Instance.worlds[1].unlocked);
		CloseShop();

		AdManager.AddExMoney("2");
		// ID 2 unlocks worlds[1], World 2. Its button then shows Unlocked in place of BuyWorld.
		Assert.True(GameManager.Instance.worlds[1].unlocked);
		OpenShop(Popup_Shop.ShopState.unlocks);
		Assert.NotNull(Find("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/Unlocked"));
		Assert.Null(Find("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/BuyWorld"));
		// one button per world after the first; the code lists the world select's social entry too
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Shop_Unlocks_World>().Length);
		NoErrors();
	}

	[Fact]
	public void APaidIdTheActivityReportsIsDeliveredWithTheSuccessPopup()
	{
		StartGame();
		OpenShop(Popup_Shop.ShopState.unlocks);
		// ID 0 grants premium, which unlocks the worlds, and shows the success popup at full
		// scale.
		AdManager.Instance.OnPaySuccess("0");
		EngineLoop.Run(0.5f);
		Assert.True(GameManager.Instance.premiumPurchased);
		Assert.True(GameManager.Instance.worlds[1].unlocked);
		Assert.Equal("Thank you!", Text("UI/Purchases/Purchase_Successful/Title"));
		Assert.Equal(Vector3.one, Find("UI/Purchases/Purchase_Successful").transform.localScale);
		Assert.Equal("All worlds are unlocked and ads are removed.", Text("UI/Purchases/Purchase_Successful/Description"));
		// the unlocks tab hears it and shows the world buttons
		Assert.Equal("Unlock all worlds", Text("UI/Shop/Unlocks/UnlockAll/Label"));
		Assert.NotNull(Find("UI/Shop/Unlocks/UnlockWorlds/Grid/UnlockWorld(Clone)/Unlocked"));
		Player.Click("UI/Purchases/Purchase_Successful/OK");
		// OK closes the popup within 1.5 s.
		EngineLoop.Run(1.5f);
		Assert.Null(Find("UI/Purchases/Purchase_Successful"));

		// ID 15 credits 15 bulbs and switches shopState to lightbulbs.
		AdManager.Instance.OnPaySuccess("15");
		EngineLoop.Run(0.5f);
		Assert.Equal(15m, Bulbs);
		Assert.Equal("You got 15 lightbulbs.", Text("UI/Purchases/Purchase_Successful/Description"));
		Assert.Equal(Popup_Shop.ShopState.lightbulbs, GameManager.Instance.shopState);

		// ID 8 unlocks the easter hat.
		AdManager.Instance.OnPaySuccess("8");
		EngineLoop.Run(0.5f);
		Assert.True(Unlocked("hat_easter"));
		Assert.Equal("Easter hat is yours.", Text("UI/Purchases/Purchase_Successful/Description"));
		NoErrors();
	}

	[Fact]
	public void AWorldsMedalsUnlockItsHatWithTheEquipNowPopup()
	{
		StartGame();
		GameManager game = GameManager.Instance;
		game.currentWorldID = "World_01";
		game.currentLevelID = "World1_Level_02";
		// Two world-1 medals, from 1-3 and the bonus level, are collected first, with 1-2 finished
		// without its medal. This is not yet enough for hat_top.
		game.LevelCompleted(1, 500, false);
		game.currentLevelID = "World1_Level_03";
		game.LevelCompleted(1, 500, true);
		game.currentLevelID = "World1_BonusLevel_01";
		game.LevelCompleted(1, 500, true);
		EngineLoop.Run(1f);
		Assert.False(Unlocked("hat_top"));
		Assert.Null(Find("UI/CustomizationUnlocked"));

		// the world's last medal
		game.currentLevelID = "World1_Level_02";
		game.LevelCompleted(1, 500, true);
		EngineLoop.Run(1f);
		Assert.True(Unlocked("hat_top"));
		Assert.False(Unlocked("hat_chefs"));
		// The unlock popup names the hat and shows it on its own character. EquipNow closes the
		// popup and puts the hat on the menu character.
		Assert.Equal("Top hat", Text("UI/CustomizationUnlocked/ItemName"));
		Assert.Equal("hat_top(Clone)", Assert.Single(HatsOn("UI/CustomizationUnlocked/UnlockedCharacter")).name);
		Player.Click("UI/CustomizationUnlocked/EquipNow");
		EngineLoop.Run(1f);
		Assert.Null(Find("UI/CustomizationUnlocked"));
		Assert.Equal("hat_top(Clone)", Assert.Single(HatsOn("HatCharacter")).name);

		// saved: unlocked and worn after a restart, and not announced again
		Restart();
		StartGame();
		Assert.True(Unlocked("hat_top"));
		Assert.Null(Find("UI/CustomizationUnlocked"));
		Assert.Single(HatsOn("HatCharacter"));
		NoErrors();
	}

	[Fact]
	public void WithNoSeasonOnAHatWithNoUnlockIdStaysLocked()
	{
		StartGame();
		// Clearing every season's dates leaves no season active, so a hat with an empty unlockId
		// has nothing to unlock it.
		SeasonManager.Instance.seasons.ForEach(s => s.seasonDurations.Clear());
		CustomizationManager.Instance.customizationCategories[0].items.Add(new CustomizationManager.CustomizationItem
		{
			itemName = "PAID", itemId = "hat_paid", itemResource = "Hats/hat_top", itemIconResource = "Hats/Icons/hat_top", unlockId = "",
		});
		// the manager looks again every 1800 s
		EngineLoop.Step(1900f);
		// The 1900 s step covers one full check; the extra second lets a popup appear if one were
		// due.
		EngineLoop.Run(1f);
		Assert.False(Unlocked("hat_paid"));
		Assert.Null(Find("UI/CustomizationUnlocked"));
		NoErrors();
	}

	[Fact]
	public void TheSeasonOnAtStartUnlocksItsHatAndReskinsTheMenuAndTheNextOneFollows()
	{
		// Loads Startup directly, and six seconds lets the launch-time season check run and show
		// its popup.
		SceneManager.LoadScene("Startup");
		EngineLoop.Run(6f);
		// the host's easter is on, halloween comes in three weeks
		SeasonManager seasons = SeasonManager.Instance;
		Assert.Equal("easter", seasons.GetActiveSeason().seasonId);
		Assert.Equal("halloween", Assert.Single(seasons.GetUpcomingSeasons()).seasonId);
		Assert.Equal("Easter", seasons.GetLocalizedSeasonName("easter"));
		// An unknown season ID gives an empty name.
		Assert.Equal("", seasons.GetLocalizedSeasonName("summer"));
		Assert.True(Unlocked("hat_easter"));
		Assert.False(Unlocked("hat_wizards"));
		Assert.Equal("Easter hat", Text("UI/CustomizationUnlocked/ItemName"));
		Assert.Null(Find("MenuBackground/SeasonLogo/DefaultLogo"));
		// Easter's menu skin replaces the default logo.
		Assert.NotNull(Find("MenuBackground/SeasonLogo/easter_Menu(Clone)"));
		Player.Click("UI/CustomizationUnlocked/CloseUnlocked");
		EngineLoop.Run(1f);
		// Closing the popup without equipping leaves the menu character bare.
		Assert.Empty(HatsOn("HatCharacter"));

		// the calendar reaches halloween: the manager looks again every 1800 s
		DateTime today = DateTime.Today;
		seasons.seasons[0].seasonDurations.Clear();
		seasons.seasons[1].seasonDurations[0].start = new SeasonManager.Date { year = today.Year, month = today.Month, day = today.Day };
		// At 1700 s the next 1800 s check has not yet run, so the wizard's hat stays locked. 200 s
		// more passes it, at 1900 s.
		EngineLoop.Step(1700f);
		EngineLoop.Run(0.5f);
		Assert.False(Unlocked("hat_wizards"));
		EngineLoop.Step(200f);
		EngineLoop.Run(1f);
		Assert.True(Unlocked("hat_wizards"));
		Assert.Equal("Wizard's hat", Text("UI/CustomizationUnlocked/ItemName"));
		// shown again, the logo drops easter's skin, and the next time takes halloween's
		GameObject logo = Find("MenuBackground/SeasonLogo");
		logo.SetActive(false);
		logo.SetActive(true);
		Assert.NotNull(Find("MenuBackground/SeasonLogo/DefaultLogo"));
		logo.SetActive(false);
		logo.SetActive(true);
		Assert.NotNull(Find("MenuBackground/SeasonLogo/halloween_Menu(Clone)"));

		// no season: the default logo comes back
		seasons.seasons[1].seasonDurations.Clear();
		logo.SetActive(false);
		logo.SetActive(true);
		// One frame lets the logo swap settle before the check.
		EngineLoop.Step();
		Assert.NotNull(Find("MenuBackground/SeasonLogo/DefaultLogo"));
		Assert.Null(Find("MenuBackground/SeasonLogo/halloween_Menu(Clone)"));
		NoErrors();
	}
}
