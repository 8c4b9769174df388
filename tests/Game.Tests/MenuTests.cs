/*
 * Drives the menus of the started game as a player would, through clicks and Escape presses
 * stepped by the engine loop, then checks what the background manager, UI manager and game manager
 * report. Helpers read the UI manager's private active popup and menu through reflection, write
 * level progress under the keys the game loads at start, and walk from the main menu to world and
 * level select. Saved progress and objects built through EngineLoop.Build come before StartGame,
 * so the launch sees them. Most tests end with NoErrors to check that the engine logged nothing
 * along the way.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Looked up again on every use, so it reads the manager of the objects alive at that moment,
	/// also after a Restart.
	/// </summary>
	static BackgroundManager Background => GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();

	/// <summary>
	/// Both return the id of the shown popup or menu, or null when none is shown.
	/// </summary>
	static string ActivePopup() => Active("activePopup", "popupID");
	static string ActiveMenu() => Active("activeMenu", "menuID");

	/// <summary>
	/// Reads the UI manager's instance field named by field, then the public string field id on the
	/// object found there.
	/// </summary>
	static string Active(string field, string id)
	{
		// The field is non-public, so it is read through reflection with the instance and
		// non-public binding flags.
		object active = typeof(UIManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIManager.Instance);
		string value = active.GetType().GetField(id).GetValue(active) as string;
		// An empty id means nothing is shown; mapping it to null lets the tests use Assert.Null
		// for "closed".
		return string.IsNullOrEmpty(value) ? null : value;
	}

	// another area's popup: shown only when that area has built it
	static bool PopupExists(string id) => Object.FindObjectsOfType<UIManager>().Length > 0
		&& ((System.Collections.IEnumerable)typeof(UIManager).GetField("popups", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIManager.Instance))
			.Cast<UIManager.popupObject>().Any(p => p.popupID == id);

	/// <summary>
	/// GameObject.Find gives null for a missing object, so calling GetComponent on it throws and a
	/// missing object fails the test with an exception.
	/// </summary>
	static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

	// progress as the game saves it: a level's stars, medal and lock
	static void SaveLevel(int world, int level, int stars, bool medal = false)
	{
		// The key joins world and level as zero-based numbers: SaveLevel(0, 1, 3) writes
		// "world0_1", the second level of the first world, as the level select test shows. It must
		// run before StartGame to be loaded.
		using (ES2Writer writer = ES2Writer.Create("world" + world + "_" + level))
		{
			writer.Write(stars, "collectedStars");
			writer.Write(medal, "medalCollected");
			writer.Write(true, "unlocked");
			// Save commits the three values under that key; the using block then disposes the
			// writer.
			writer.Save();
		}
	}

	/// <summary>
	/// Four seconds lets the background's move from the main menu end before the position is
	/// checked.
	/// </summary>
	static void ToWorldSelect()
	{
		Click("Button_Play", 4f);
		Assert.Equal("WorldSelect", Background.activePositionName);
	}

	static void ToLevelSelect()
	{
		ToWorldSelect();
		// The world select opens on the first world, so this always leads to the first world's
		// levels.
		Click("Button_PlayWorld", 4f);
		Assert.Equal("LevelSelect", Background.activePositionName);
	}

	[Fact]
	public void MainMenuMovesToEachScreenAndEscapeQuits()
	{
		// Each move is given four seconds before the background's position is checked.
		StartGame();
		Click("Button_Options", 4f);
		Assert.Equal("Options", Background.activePositionName);
		// Moves the background straight back to the main menu without a click or a move animation.
		Background.TeleportToPosition("MainMenu");
		ToWorldSelect();
		Click("Button_WorldSelectBack", 4f);
		Assert.Equal("MainMenu", Background.activePositionName);

		// Escape quits only at the main menu with nothing open: an open popup closes first
		UIManager.Instance.PopIn("CollectMedalToUnlock");
		// Half a second lets the popup pop in before the key is pressed.
		EngineLoop.Run(0.5f);
		// The first Escape only closes the popup, so the app must not be quitting yet.
		Key(KeyCode.Escape);
		Assert.Null(ActivePopup());
		Assert.False(Application.isQuitting);
		// With nothing open at the main menu, the second Escape quits.
		Key(KeyCode.Escape);
		Assert.True(Application.isQuitting);
		NoErrors();
	}

	[Fact]
	public void MainMenuShopOpensOnUnlocksAndOnHatsForPremium()
	{
		StartGame();
		// Without a premium purchase the shop opens on its unlocks page.
		Click("Shop");
		Assert.Equal(Popup_Shop.ShopState.unlocks, GameManager.Instance.shopState);
		// The shop popup is only checked where it was built (see PopupExists).
		if (PopupExists("Shop")) Assert.Equal("Shop", ActivePopup());

		// Written under the key the game reads; Restart forgets the engine state but keeps the
		// save folder, so the next launch starts as a premium player.
		ES2.Save(true, "purchases?tag=premiumPurchased");
		Restart();
		StartGame();
		Click("Shop");
		// With premium saved, the same button opens the shop on its hats page.
		Assert.Equal(Popup_Shop.ShopState.hats, GameManager.Instance.shopState);
	}

	[Fact]
	public void MainMenuRateOpensTheReviewPageAndIsNotOffered()
	{
		StartGame();
		// The rate button's animator is not active: the game does not offer rating at the start.
		Assert.False(Find<Animator>("Rate").GetBool("active"));
		Click("Rate");
		// The counter records each request to open the store's review page; one click makes
		// exactly one.
		Assert.Equal(1, Prime31.EtceteraAndroid.reviewPageRequests);
		Assert.True(GameManager.Instance.hasRatedThisVersion);
		// Neither the sign-in nor the remove-ads button is present on the main menu.
		Assert.False(GameObject.Find("SignIn"));
		Assert.False(GameObject.Find("RemoveAds"));
	}

	[Fact]
	public void WorldSelectShowsOneTilePerWorldAndPagesThroughThem()
	{
		// Three stars on the first level, enough to show progress and to count toward the second
		// world.
		SaveLevel(0, 0, 3);
		StartGame();
		ToWorldSelect();
		// One WorldInfo tile for each of the three pages.
		Assert.Equal(3, GameObject.FindObjectsOfType<WorldInfo>().Length);
		// The 3 saved stars over the first world's total.
		Assert.Equal("3/24", Find<UILabel>("WorldStars").text);
		Assert.Equal("0/6", Find<UILabel>("WorldMedals").text);
		Assert.Equal("1. World 1", Find<UILabel>("WorldName").text);
		WorldInfo first = GameObject.Find("world1").GetComponent<WorldInfo>();
		WorldInfo second = GameObject.Find("world2").GetComponent<WorldInfo>();
		Assert.True(first.playButton.activeInHierarchy);
		// the first tile is in view from the start: its icon is loaded
		Assert.NotNull(first.icon.mainTexture);
		// A tile out of view keeps its Root inactive.
		Assert.False(second.transform.Find("Root").gameObject.activeSelf);
		// The page dots follow the shown tile: dot1 for the first.
		Assert.True(GameObject.Find("dot1").GetComponent<Animator>().GetBool("active"));
		// On the first page next is enabled and previous is not.
		Assert.True(Find<Animator>("Button_NextWorld").GetBool("Enabled"));
		Assert.False(Find<Animator>("Button_PreviousWorld").GetBool("Enabled"));
		// Without every world unlocked the unlock-all button shows and the world shop button does
		// not.
		Assert.True(GameObject.Find("Button_UnlockAllWorlds"));
		Assert.False(GameObject.Find("Button_WorldShop"));

		// Three seconds lets the page slide end.
		Click("Button_NextWorld", 3f);
		Assert.True(second.transform.Find("Root").gameObject.activeSelf);
		Assert.False(first.transform.Find("Root").gameObject.activeSelf);
		// The second world is locked, so its name line asks for the stars still needed.
		Assert.Equal("Collect 3 stars to unlock", Find<UILabel>("WorldName").text);
		Assert.False(second.playButton.activeSelf);
		// A locked world's icon is dimmed to alpha 0.3.
		Assert.Equal(0.3f, second.icon.alpha, 3);
		// 3 of the 6 stars needed gives a fill of 3 / 6 = 0.5.
		Assert.Equal("3/6", second.starsNeeded.text);
		Assert.Equal(0.5f, second.countUpFill.fillSprite.fillAmount, 3);
		Assert.True(GameObject.Find("dot2").GetComponent<Animator>().GetBool("active"));
		// the last page is the social page as written: it shows no title
		Click("Button_NextWorld", 3f);
		Assert.Equal("", Find<UILabel>("WorldName").text);
		Assert.True(GameObject.Find("dot3").GetComponent<Animator>().GetBool("active"));
		Assert.False(Find<Animator>("Button_NextWorld").GetBool("Enabled"));

		// past the last world nothing moves; back goes to the first
		Click("Button_NextWorld", 1f);
		Assert.True(GameObject.Find("dot3").GetComponent<Animator>().GetBool("active"));
		// Two steps back from the third page reach the first.
		Click("Button_PreviousWorld", 3f);
		Click("Button_PreviousWorld", 3f);
		Assert.Equal("1. World 1", Find<UILabel>("WorldName").text);
		Assert.True(first.transform.Find("Root").gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void WorldSelectLinksShopAndUnlockButtons()
	{
		StartGame();
		ToWorldSelect();
		// Each social button is clicked with a short wait; each should open a link.
		foreach (string site in new[] { "Facebook", "Twitter", "Instagram", "Youtube" }) Click("Button_" + site, 0.1f);
		// Four distinct links, one per site.
		Assert.Equal(4, Application.openedUrls.Distinct().Count());
		Click("Button_NextWorld", 3f);
		// Both unlock buttons are clicked without any purchase, so the second world stays locked
		// and premium stays off.
		Click("Button_UnlockWorld", 2f);
		Click("Button_UnlockAllWorlds");
		Assert.False(GameManager.Instance.worlds[1].unlocked);
		Assert.False(GameManager.Instance.premiumPurchased);
		NoErrors();
	}

	[Fact]
	public void WorldSelectRefreshesWhenTheDebugMenuUnlocksEveryWorld()
	{
		StartGame();
		ToWorldSelect();
		Assert.True(GameObject.Find("Button_UnlockAllWorlds"));
		// The debug menu is popped in directly, then given half a second to appear.
		UIManager.Instance.PopIn("DebugMenu");
		EngineLoop.Run(0.5f);
		Click("Button_UnlockAll");
		// Unlock all also swaps the unlock-all button for the world shop button.
		Assert.True(GameManager.Instance.worlds[1].unlocked);
		Assert.False(GameObject.Find("Button_UnlockAllWorlds"));
		Assert.True(GameObject.Find("Button_WorldShop"));
		// every tile is refreshed, the last one too
		WorldInfo last = Find<WorldInfo>("world3");
		Assert.True(last.playButton.activeSelf && !last.lockedRoot.activeSelf);

		// Escape closes the debug popup before the world shop button is clicked.
		Key(KeyCode.Escape);
		Click("Button_WorldShop");
		// The world shop opens the shop on its hats page.
		Assert.Equal(Popup_Shop.ShopState.hats, GameManager.Instance.shopState);

		// clearing the progress locks every world but the first again, the last one too
		Key(KeyCode.Escape);
		UIManager.Instance.PopIn("DebugMenu");
		EngineLoop.Run(0.5f);
		Click("Button_ClearProgress");
		// Only the first world stays unlocked, in the order the worlds are listed.
		Assert.Equal(new[] { true, false, false }, GameManager.Instance.worlds.Select(w => w.unlocked));
		Assert.True(!last.playButton.activeSelf && last.lockedRoot.activeSelf);
		Assert.True(GameObject.Find("Button_UnlockAllWorlds"));
	}

	[Fact]
	public void WorldUnlockedPopupGoesToWorldSelectOnTheNewWorld()
	{
		StartGame();
		GameManager game = GameManager.Instance;
		// Sets the current world and level by their ids, as loading the level would, then reports
		// it completed.
		game.currentWorldID = "World_01";
		game.currentLevelID = "World1_Level_01";
		game.LevelCompleted(3, 100, false);
		// After the first level alone no popup appears.
		Assert.Null(ActivePopup());
		game.currentLevelID = "World1_Level_02";
		// With 3 passed for each of the first two levels the total reaches 6, the number the
		// second world shows as needed, and the unlock popup appears.
		game.LevelCompleted(3, 100, false);
		EngineLoop.Run(0.5f);
		Assert.Equal("WorldUnlocked", ActivePopup());
		Assert.Equal("World 2", Find<UILabel>("UnlockedWorldName").text);

		// Go there closes the popup and moves to world select, paged to the new world.
		Click("Button_GoThere", 5f);
		Assert.Null(ActivePopup());
		Assert.Equal("WorldSelect", Background.activePositionName);
		Assert.True(GameObject.Find("dot2").GetComponent<Animator>().GetBool("active"));
		// The new world's tile is in view and playable.
		Assert.True(GameObject.Find("world2").GetComponent<WorldInfo>().playButton.activeInHierarchy);
		NoErrors();
	}

	[Fact]
	public void LevelSelectShowsTheWorldsLevelsWithStarsMedalsAndLocks()
	{
		// Two stars on level one; three stars and the medal on level two.
		SaveLevel(0, 0, 2);
		SaveLevel(0, 1, 3, true);
		StartGame();
		ToLevelSelect();
		Assert.Equal("World_01", GameManager.Instance.currentWorldID);
		// 2 + 3 = 5 stars shown against the world's total, and one of its medals.
		Assert.Equal("5/12", Find<UILabel>("LevelStars").text);
		Assert.Equal("1/3", Find<UILabel>("LevelMedals").text);
		Button_LevelLoad first = Find<Button_LevelLoad>("Level1");
		Assert.Equal("1", first.levelNumberLabel.text);
		// Two of level one's three stars are collected.
		Assert.Equal(new[] { "Icon_CollectedStar", "Icon_CollectedStar", "Icon_NotCollectedStar" }, first.stars.Select(s => s.spriteName));
		Assert.False(first.medalSprite.enabled);
		Button_LevelLoad second = Find<Button_LevelLoad>("Level2");
		Assert.True(second.medalSprite.enabled && second.medalCollectedSprite.enabled);
		// Level three was never saved, so it stays locked.
		Assert.True(Find<Button_LevelLoad>("Level3").lockSprite.enabled);
		// This screen has three regular levels and one bonus level.
		Assert.Null(GameObject.Find("Level4"));
		Button_LevelLoad bonus = Find<Button_LevelLoad>("Bonus1");
		// The one collected medal opens the bonus level, which asks for one medal (see the next
		// test).
		Assert.False(bonus.lockSprite.enabled);
		Assert.Null(GameObject.Find("Bonus2"));

		// the collected stars shine in turn every three seconds
		float collected = 1f, uncollected = 1f;
		// Steps frame by frame, keeping the largest scale seen on a collected star and on an
		// uncollected one.
		for (int i = 0; i < 240; i++)
		{
			EngineLoop.Step();
			collected = Mathf.Max(collected, first.stars[0].transform.localScale.x);
			uncollected = Mathf.Max(uncollected, first.stars[2].transform.localScale.x);
		}
		Assert.True(collected > 1.1f);
		// An uncollected star never grows.
		Assert.Equal(1f, uncollected);
		NoErrors();
	}

	[Fact]
	public void LevelSelectLoadsUnlockedLevelsAndAsksForMedalsForLockedBonus()
	{
		StartGame();
		ToLevelSelect();
		Button_LevelLoad second = Find<Button_LevelLoad>("Level2");
		// A level that was never saved shows its lock and hides its number.
		Assert.True(second.lockSprite.enabled && !second.levelNumberLabel.enabled);
		Button_LevelLoad bonus = Find<Button_LevelLoad>("Bonus1");
		Assert.True(bonus.lockSprite.enabled && bonus.medalsNeededLabel.enabled);
		// With no medal collected, the bonus shows it needs one.
		Assert.Equal("1", bonus.medalsNeededLabel.text);

		// a locked level does nothing; a locked bonus level asks for medals
		Click("Level2");
		Assert.Null(ActivePopup());
		Click("Bonus1");
		Assert.Equal("CollectMedalToUnlock", ActivePopup());
		Assert.Equal("Collect 1 medal to unlock this level", Find<UILabel>("Description").text);
		Click("Button_MedalClose");
		Assert.Null(ActivePopup());
		Assert.Equal("LevelSelect", Background.activePositionName);

		// the first level starts its load through the intro
		Click("Level1", 0.1f);
		Assert.Equal("World1_Level_01", GameManager.Instance.currentLevelID);
		Assert.True(Find<Animator>("LoadScreen").GetBool("active"));
		// Input stays blocked while the level loads.
		Assert.False(UIManager.Instance.camerasEnabled);
		NoErrors();
	}

	[Fact]
	public void LevelSelectHoldsATimeLockedLevelBehindGetPremium()
	{
		// Six stars open the second world, whose first level is held by a time lock.
		SaveLevel(0, 0, 3);
		SaveLevel(0, 1, 3);
		StartGame();
		ToWorldSelect();
		Click("Button_NextWorld", 3f);
		Click("Button_PlayWorld", 4f);
		Assert.Equal("World_02", GameManager.Instance.currentWorldID);
		Button_LevelLoad first = Find<Button_LevelLoad>("Level1");
		// The time lock shows its own sprite, not the ordinary lock, and hides the number.
		Assert.True(first.timeLockSprite.enabled && !first.levelNumberLabel.enabled && !first.lockSprite.enabled);

		Click("Level1");
		// The click only records the level as the one waiting on time; the level is not loaded.
		Assert.Equal("World2_Level_01", GameManager.Instance.unlockTimeLevelID);
		Assert.NotEqual("World2_Level_01", GameManager.Instance.currentLevelID);
		Assert.False(Find<Animator>("LoadScreen").GetBool("active"));
		if (PopupExists("GetPremium")) Assert.Equal("GetPremium", ActivePopup());
	}

	[Fact]
	public void EscapeClosesThePopupBeforeGoingBack()
	{
		StartGame();
		ToLevelSelect();
		// The locked bonus level opens the medal popup.
		Click("Bonus1");
		Key(KeyCode.Escape);
		Assert.Null(ActivePopup());
		// Four seconds show that the first Escape moved no screen.
		EngineLoop.Run(4f);
		Assert.Equal("LevelSelect", Background.activePositionName);
		// Each further Escape goes back one screen and stops at the main menu without quitting.
		Key(KeyCode.Escape, 4f);
		Assert.Equal("WorldSelect", Background.activePositionName);
		Key(KeyCode.Escape, 4f);
		Assert.Equal("MainMenu", Background.activePositionName);
		Assert.False(Application.isQuitting);
		NoErrors();
	}

	[Fact]
	public void UIManagerBlocksClicksWhileMovingAndUnblocksByItself()
	{
		StartGame();
		ToWorldSelect();
		// A tenth of a second into the move, the cameras are off and a click is refused.
		Click("Button_PlayWorld", 0.1f);
		Assert.False(UIManager.Instance.camerasEnabled);
		Assert.False(Player.Click("Button_LevelSelectBack"));
		EngineLoop.Run(4f);
		// Once the move ends, the cameras come back on.
		Assert.True(UIManager.Instance.camerasEnabled);

		// a block nothing lifts is lifted by the safety timer after three seconds
		UIManager.Instance.BlockAll();
		EngineLoop.Run(2.9f);
		Assert.False(UIManager.Instance.camerasEnabled);
		EngineLoop.Run(0.2f);
		Assert.True(UIManager.Instance.camerasEnabled);
	}

	[Fact]
	public void UIManagerPopsInOnePopupAtATimeWithTheFadeAndQueue()
	{
		StartGame();
		UIManager ui = UIManager.Instance;
		Animator fade = ui.popupFade;
		// An unknown id neither blocks input nor marks a popup as shown.
		ui.PopIn("NoSuchPopup");
		Assert.True(ui.camerasEnabled);
		Assert.False(ui.popupActive);

		// A known popup blocks input and turns on the fade at once.
		ui.PopIn("CollectMedalToUnlock");
		Assert.False(ui.camerasEnabled);
		Assert.True(ui.popupActive && fade.GetBool("active"));
		// After 0.4 seconds the pop-in has ended and input is free again.
		EngineLoop.Run(0.4f);
		Assert.True(ui.camerasEnabled);

		// a queued popup waits for the one shown; an unqueued one replaces it
		ui.PopIn("WorldUnlocked", true);
		EngineLoop.Run(0.5f);
		Assert.Equal("CollectMedalToUnlock", ActivePopup());
		// Closing the shown popup brings in the queued one, and the closed one is gone.
		Click("Button_MedalClose", 0.4f);
		Assert.Equal("WorldUnlocked", ActivePopup());
		Assert.False(GameObject.Find("CollectMedalToUnlock"));
		EngineLoop.Run(0.4f);
		// Not queued, so it replaces the shown popup at once.
		ui.PopIn("CollectMedalToUnlock");
		EngineLoop.Run(0.8f);
		Assert.Equal("CollectMedalToUnlock", ActivePopup());
		Assert.False(GameObject.Find("WorldUnlocked"));

		Click("Button_MedalClose", 0.4f);
		Assert.Null(ActivePopup());
		// Closing the last popup turns the fade and the popup flag off.
		Assert.False(fade.GetBool("active"));
		Assert.False(ui.popupActive);
		NoErrors();
	}

	[Fact]
	public void UIManagerPushesOneMenuAtATime()
	{
		// two menus of the UI root, registered by the UI manager when it wakes
		EngineLoop.Build(() =>
		{
			Transform root = Scenes.Obj("TestMenus").transform;
			Object.DontDestroyOnLoad(root.gameObject);
			// The waits below sit just past the 0.5 and 1 passed here for First and Second.
			Scenes.AddMenu<UIPanel>("First", root, 0.5f);
			Scenes.AddMenu<UIPanel>("Second", root, 1f);
			// Bare has a Menu component only, with no move animation.
			Scenes.Obj("Bare", root).AddComponent<Menu>().menuID = "Bare";
		});
		StartGame();
		UIManager ui = UIManager.Instance;
		// A menu stays hidden until it is pushed.
		Assert.False(GameObject.Find("First"));

		ui.PushIn("First");
		// Pushing shows the menu and blocks input until it is in.
		Assert.True(GameObject.Find("First") && !ui.camerasEnabled);
		EngineLoop.Run(0.55f);
		Assert.Equal("First", ActiveMenu());
		Assert.True(ui.camerasEnabled);

		// the shown menu moves out before the next moves in
		ui.PushIn("Second");
		// After 0.55 seconds First is gone and Second is not in yet.
		EngineLoop.Run(0.55f);
		Assert.False(GameObject.Find("First"));
		Assert.Null(ActiveMenu());
		EngineLoop.Run(1.05f);
		Assert.Equal("Second", ActiveMenu());
		Assert.True(ui.camerasEnabled);

		// Pushing out blocks input at once, until the menu has left.
		ui.PushOut();
		Assert.False(ui.camerasEnabled);
		EngineLoop.Run(1.05f);
		Assert.Null(ActiveMenu());
		Assert.False(GameObject.Find("Second"));
		Assert.True(ui.camerasEnabled);

		// a menu with no move animation is in, and out, on the next frame
		ui.PushIn("Bare");
		EngineLoop.Run(0.05f);
		Assert.Equal("Bare", ActiveMenu());
		Assert.True(ui.camerasEnabled);
		ui.PushOut();
		EngineLoop.Run(0.05f);
		Assert.Null(ActiveMenu());
		Assert.False(GameObject.Find("Bare"));
		Assert.True(ui.camerasEnabled);
		NoErrors();
	}

	// a part of a popup with its own pop animation, started after a delay
	static void PopupPart(Transform popup, float length, float delay)
	{
		// The part sits under the popup; its Animation component is there for PopupAnimation to
		// play its clips.
		GameObject part = Scenes.Obj("Part", popup);
		part.AddComponent<Animation>();
		PopupAnimation pop = part.AddComponent<PopupAnimation>();
		// The clips are made in code with only a name and a length, enough to time the pop.
		pop.popInAnimation = new AnimationClip { name = "Part_In", length = length };
		pop.popOutAnimation = new AnimationClip { name = "Part_Out", length = length };
		pop.popInDelay = delay;
	}

	[Fact]
	public void UIManagerWaitsForAPopupsLongestAndDelayedAnimations()
	{
		// Built before StartGame and kept through loads, as in the menu test above.
		EngineLoop.Build(() =>
		{
			Transform root = Scenes.Obj("TestPopups").transform;
			Object.DontDestroyOnLoad(root.gameObject);
			// the longest animation first, a shorter one last
			PopupPart(Scenes.AddPopup<UIPanel>("Slow", root, 1f).transform, 0.2f, 0f);
			// a part that starts late: it ends at 0.8 s
			PopupPart(Scenes.AddPopup<UIPanel>("Late", root, 0.2f).transform, 0.5f, 0.3f);
		});
		StartGame();
		UIManager ui = UIManager.Instance;
		// For both popups, input is still blocked at 0.6 seconds and free by 1.1: Slow waits for
		// its 1 second, Late for its part's 0.3 + 0.5 = 0.8.
		foreach (string id in new[] { "Slow", "Late" })
		{
			ui.PopIn(id);
			EngineLoop.Run(0.6f);
			Assert.False(ui.camerasEnabled, id);
			EngineLoop.Run(0.5f);
			Assert.True(ui.camerasEnabled, id);
			// Escape closes the popup, with 1.5 seconds for the pop-out before the next one.
			Key(KeyCode.Escape, 1.5f);
			Assert.Null(ActivePopup());
		}
		NoErrors();
	}
}
