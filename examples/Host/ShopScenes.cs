// The host's part of the shop: the Shop popup with its four categories and their Shop_* components, the
// purchase popups TransactionManager shows, the CustomizationUnlocked popup, the hats (items, prefabs and
// shop icons as Resources assets), the seasons, and in the menu scene a character wearing the equipped hat
// and a season reskin of the logo.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	/// <summary>The host's stand-in for an animator controller: the first rule whose bool parameter has its
	/// value (null: always) names the state to be in; that state runs its length (normalized time 0 to 1),
	/// then sends its clip's event message once and moves on to its next state, if any.</summary>
	public class StateClips : MonoBehaviour
	{
		[Serializable]
		public class Rule
		{
			public string parameter;
			public bool value;
			public string state;
			public float length;
			public string next;
			public string message;
		}

		public Animator animator;
		public List<Rule> rules = new List<Rule>();
		public bool sent;

		public StateClips On(string parameter, bool value, string state, float length, string next = null, string message = null)
		{
			rules.Add(new Rule { parameter = parameter, value = value, state = state, length = length, next = next, message = message });
			return this;
		}

		void Update()
		{
			Rule rule = rules.Find(r => r.parameter == null || animator.GetBool(r.parameter) == r.value);
			if (rule == null) return;
			string now = animator.CurrentState();
			if (now != rule.state && (rule.next == null || now != rule.next)) { animator.Play(rule.state, 0, 0f); sent = false; return; }
			if (now == rule.next) return;
			float dt = animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float t = Mathf.Min(1f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + dt * animator.speed / rule.length);
			animator.Play(rule.state, 0, t);
			if (t < 1f) return;
			if (rule.message != null && !sent) { sent = true; gameObject.SendMessage(rule.message); }
			if (rule.next != null) animator.Play(rule.next);
		}

		// a disabled Animator goes back to its entry state
		void OnDisable()
		{
			animator.Rebind();
			sent = false;
		}

		public static StateClips For(Animator animator)
		{
			StateClips clips = animator.gameObject.AddComponent<StateClips>();
			clips.animator = animator;
			return clips;
		}
	}

	static Animator UIAnimator(GameObject go)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		return animator;
	}

	static UILabel Label(string name, Transform parent) => Add<UILabel>(name, parent);

	static UIButton ButtonObj(string name, Transform parent, MonoBehaviour target, string method) => Button(Obj(name, parent), target, method);

	/// <summary>The hats the customization manager offers: two unlocked by a world's medals, two by a season.</summary>
	public static List<CustomizationManager.CustomizationItem> Hats() => new List<CustomizationManager.CustomizationItem>
	{
		Hat("hat_top", "World_01", false),
		Hat("hat_chefs", "World_02", false),
		Hat("hat_easter", "easter", true),
		Hat("hat_wizards", "halloween", true),
	};

	static CustomizationManager.CustomizationItem Hat(string id, string unlockId, bool season) => new CustomizationManager.CustomizationItem
	{
		itemName = id.ToUpper(), itemId = id, itemResource = "Hats/" + id, itemIconResource = "Hats/Icons/" + id, unlockId = unlockId, seasonItem = season,
	};

	/// <summary>The seasons, dated from the day the host runs: easter is on now, halloween comes in three weeks;
	/// each has a menu and an end screen skin.</summary>
	public static List<SeasonManager.Season> Seasons()
	{
		SeasonManager.Date Day(int days)
		{
			DateTime d = DateTime.Today.AddDays(days);
			return new SeasonManager.Date { year = d.Year, month = d.Month, day = d.Day };
		}
		var seasons = new List<SeasonManager.Season>();
		foreach (var (id, from, to) in new[] { ("easter", -3, 10), ("halloween", 21, 35) })
			seasons.Add(new SeasonManager.Season
			{
				seasonId = id, mainMenuResource = id + "_Menu", endscreenResource = id + "_Endscreen",
				seasonDurations = new List<SeasonManager.SeasonDuration> { new SeasonManager.SeasonDuration { start = Day(from), end = Day(to) } },
			});
		return seasons;
	}

	// "UI": the shop, the purchase popups and the unlocked-hat popup; the managers get their hats and seasons
	static partial void AddShopPopups(Transform ui)
	{
		ui.Find("CustomizationManager").GetComponent<CustomizationManager>().customizationCategories = new List<CustomizationManager.CustomizationCategory>
		{
			new CustomizationManager.CustomizationCategory { type = CustomizationManager.CustomizationType.hat, items = Hats(), unlockedItems = new List<string>() },
		};
		ui.Find("SeasonManager").GetComponent<SeasonManager>().seasons = Seasons();
		RegisterHatAssets();
		AddShop(ui);
		AddPurchasePopups(ui, ui.Find("TransactionManager").GetComponent<TransactionManager>());
		AddCustomizationUnlocked(ui);
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (scene.name == "Menu") EngineLoop.Build(() => AddMenuHatParts(GameObject.Find("MenuBackground").transform));
		};
	}

	/// <summary>The hat prefabs, their shop icons and the season skins, under the Resources paths the items name.</summary>
	public static void RegisterHatAssets()
	{
		foreach (CustomizationManager.CustomizationItem item in Hats())
		{
			EngineLoop.RegisterAsset(item.itemResource, HatPrefab(item.itemId));
			EngineLoop.RegisterAsset(item.itemIconResource, EngineLoop.CreatePrefab("Icon_" + item.itemId, go =>
			{
				Shop_Hat icon = go.AddComponent<Shop_Hat>();
				icon.hatId = item.itemId;
				go.AddComponent<UISprite>().spriteName = item.itemId;
				icon.button = go.AddComponent<UIButton>();
				icon.uiDragScrollView = go.AddComponent<UIDragScrollView>();
				icon.lockSprite = Add<UISprite>("Lock", go.transform);
				icon.equippedSprite = Add<UISprite>("Equipped", go.transform);
				icon.selectedAnimator = Add<Animator>("Selected", go.transform);
			}));
		}
		foreach (SeasonManager.Season season in Seasons())
		{
			EngineLoop.RegisterAsset("Seasons/" + season.mainMenuResource, EngineLoop.CreatePrefab(season.mainMenuResource, null));
			EngineLoop.RegisterAsset("Seasons/" + season.endscreenResource, EngineLoop.CreatePrefab(season.endscreenResource, null));
		}
	}

	// a hat: the root joint follows the head, a tip follows the root; its animator's clips scale it in
	// ("Hat In", then "Idle"), out, and at "Destroy" tell the hat it can go
	static GameObject HatPrefab(string id) => EngineLoop.CreatePrefab(id, go =>
	{
		Hat hat = go.AddComponent<Hat>();
		hat.rootJoint = Obj("Root", go.transform).transform;
		Transform tip = Obj("Tip", hat.rootJoint).transform;
		tip.localPosition = new Vector3(0, 0.5f, 0);
		hat.followJoints = new List<Hat.FollowJoint> { new Hat.FollowJoint { joint = tip, speed = 10f } };
		hat.hatRenderer = Add<SpriteRenderer>("Renderer", go.transform);
		hat.hatAnimator = Add<Animator>("Animator", go.transform);
		hat.hatAnimator.gameObject.AddComponent<HatAnimationEvent>().hat = hat;
		StateClips.For(hat.hatAnimator)
			.On("Destroy", true, "Hat Destroy", 0.25f, message: "ReadyForDestruction")
			.On("Active", true, "Hat In", 0.3f, "Idle")
			.On("Active", false, "Hat Out", 0.25f);
	});

	static void AddShop(Transform ui)
	{
		Popup_Shop shop = AddPopup<Popup_Shop>("Shop", ui);
		Animator shopAnimator = UIAnimator(shop.gameObject);
		StateClips.For(shopAnimator).On(null, false, "Pop In", 0.3f);
		ButtonObj("CloseShop", shop.transform, shop, "OnClickClose");
		shop.categoryTitle = Label("Title", shop.transform);
		shop.categoryGrid = Add<UIGrid>("Tabs", shop.transform);

		Shop_SolutionSteps solutions = Category(shop, Popup_Shop.ShopState.solutions, "Solutions").AddComponent<Shop_SolutionSteps>();
		AddSolutionSteps(solutions, shop);
		AddLightbulbs(Category(shop, Popup_Shop.ShopState.lightbulbs, "Lightbulbs").AddComponent<Shop_Lightbulbs>());
		AddHats(Category(shop, Popup_Shop.ShopState.hats, "Hats").AddComponent<Shop_Hats>(), shopAnimator);
		AddUnlocks(Category(shop, Popup_Shop.ShopState.unlocks, "Unlocks").AddComponent<Shop_Unlocks>());
	}

	// a category: its tab (a button that goes to the category, with an icon) and its panel, whose animator
	// moves it in ("Activated") and out ("Deactivated")
	static GameObject Category(Popup_Shop shop, Popup_Shop.ShopState state, string name)
	{
		GameObject tab = Obj("Tab_" + name, shop.categoryGrid.transform);
		UIButton button = Button(tab, shop, "GoToState");
		button.onClick[0].parameters[0].value = tab;
		button.onClick[0].parameters[1].value = state;
		GameObject panel = Obj(name, shop.transform);
		Animator animator = UIAnimator(panel);
		StateClips.For(animator).On("active", true, "Activated", 0.3f).On("active", false, "Deactivated", 0.3f);
		shop.categories.Add(new Popup_Shop.Category
		{
			state = state, categoryTitle = "POPUP_SHOP_" + name.ToUpper(), button = button, icon = Add<UISprite>("Icon", tab.transform),
			panelAnimator = animator, panel = panel.AddComponent<UIPanel>(),
		});
		return panel;
	}

	// the step buttons sit in the layout for the level's number of steps (the one the tab shows): the medal and full
	// solve in each, one step with two steps or more, half way with three or more
	static void AddSolutionSteps(Shop_SolutionSteps steps, Popup_Shop shop)
	{
		steps.shopPopup = shop;
		steps.solutionInventory = Label("Inventory", steps.transform);
		steps.oneStep = Obj("OneStepLayout", steps.transform);
		steps.twoSteps = Obj("TwoStepsLayout", steps.transform);
		steps.threeSteps = Obj("ThreeStepsLayout", steps.transform);
		var layouts = new[] { steps.oneStep, steps.twoSteps, steps.threeSteps };
		foreach (var (id, method, price, fromSteps) in new[] { ("Medal", "ClickedMedalSolution", 3, 1), ("OneStep", "ClickedOneStepSolution", 1, 2), ("HalfWay", "ClickedHalfWaySolution", 2, 3), ("FullSolve", "ClickedFullSolution", 3, 1) })
		{
			var step = new Shop_SolutionSteps.SolutionStep { id = id, price = price, buyButtons = new List<GameObject>(), showButtons = new List<GameObject>(), priceLabels = new List<UILabel>() };
			for (int n = fromSteps; n <= 3; n++)
			{
				UIButton buy = ButtonObj("Buy" + id, layouts[n - 1].transform, steps, method);
				step.buyButtons.Add(buy.gameObject);
				step.showButtons.Add(ButtonObj("Show" + id, layouts[n - 1].transform, steps, method).gameObject);
				step.priceLabels.Add(Label("Price", buy.transform));
			}
			steps.solutionSteps.Add(step);
		}
	}

	static void AddLightbulbs(Shop_Lightbulbs bulbs)
	{
		bulbs.bulbInventory = Label("Inventory", bulbs.transform);
		bulbs.withAd = Obj("WithAd", bulbs.transform);
		bulbs.withoutAd = Obj("WithoutAd", bulbs.transform);
		UIButton video = ButtonObj("WatchVideo", bulbs.withAd.transform, bulbs, "OnClickWatchVideo");
		bulbs.freePackCollider = video.gameObject.AddComponent<BoxCollider>();
		bulbs.videoButtonSprite = video.gameObject.AddComponent<UISprite>();
		bulbs.showAdAnimator = video.gameObject.AddComponent<Animator>();
		bulbs.videoAvailableLabel = Label("VideoAvailable", video.transform);
		bulbs.noVideoAvailableLabel = Label("NoVideo", video.transform);
		for (int i = 1; i <= 3; i++)
		{
			UIButton buy = ButtonObj("BuyPack" + i, bulbs.withAd.transform, bulbs, "OnClickBuyPack" + i);
			bulbs.solutionPacks.Add(new Shop_Lightbulbs.SolutionPack
			{
				amountLabel = new List<UILabel> { Label("Amount", buy.transform) },
				priceLabel = new List<UILabel> { Label("Price", buy.transform) },
			});
		}
	}

	static void AddHats(Shop_Hats hats, Animator shopAnimator)
	{
		hats.popupAnimator = shopAnimator;
		hats.hatGrid = Add<UIGrid>("HatGrid", hats.transform);
		hats.hatGrid.gameObject.AddComponent<UIScrollView>();
		hats.infoText = Label("Info", hats.transform);
		hats.buyButton = ButtonObj("BuyHat", hats.transform, hats, "OnClickBuyHat").gameObject;
		hats.hatPriceLabel = Label("Price", hats.buyButton.transform);
		hats.equipButton = ButtonObj("EquipHat", hats.transform, hats, "OnClickEquipHat").gameObject;
		hats.unequipButton = ButtonObj("UnequipHat", hats.transform, hats, "OnClickUnequipHat").gameObject;
		hats.characterRoot = Obj("PreviewCharacter", hats.transform).transform;
		hats.hatFollowJoint = Obj("Head", hats.characterRoot).transform;
		hats.hatFollowJoint.localPosition = new Vector3(0, 1f, 0);
		hats.hatSortOrder = 10;
	}

	static void AddUnlocks(Shop_Unlocks unlocks)
	{
		unlocks.gameObject.AddComponent<UIGrid>();
		unlocks.unlockAll = Obj("UnlockAll", unlocks.transform);
		unlocks.unlockAllIcons = new List<UITexture> { Add<UITexture>("World2Icon", unlocks.unlockAll.transform) };
		unlocks.unlockAllAdIcon = Add<UITexture>("AdIcon", unlocks.unlockAll.transform);
		unlocks.unlockAllLabel = Label("Label", unlocks.unlockAll.transform);
		unlocks.unlockAllButton = ButtonObj("BuyAll", unlocks.unlockAll.transform, unlocks, "OnClickUnlockAll").gameObject;
		unlocks.unlockAllPriceLabel = Label("Price", unlocks.unlockAllButton.transform);

		unlocks.removeAds = Obj("RemoveAds", unlocks.transform);
		unlocks.removeAdsIcon = Add<UITexture>("Icon", unlocks.removeAds.transform);
		unlocks.removeAdsPriceLabel = Label("Price", ButtonObj("BuyRemoveAds", unlocks.removeAds.transform, unlocks, "OnClickRemoveAds").transform);

		unlocks.unlockWorlds = Obj("UnlockWorlds", unlocks.transform);
		unlocks.unlockWorldsGrid = Add<UIGrid>("Grid", unlocks.unlockWorlds.transform);
		Shop_Unlocks_World world = unlocks.unlockWorldsTemplate = Add<Shop_Unlocks_World>("UnlockWorld", unlocks.unlockWorlds.transform);
		UIButton buy = ButtonObj("BuyWorld", world.transform, unlocks, "OnClickUnlockWorld");
		buy.onClick[0].parameters[0].value = world.gameObject;
		world.purchaseButton = buy.gameObject;
		world.costLabel = Label("Cost", buy.transform);
		world.unlockedLabel = Obj("Unlocked", world.transform);
		world.worldNameLabel = Label("Name", world.transform);
		world.worldIcon = Add<UITexture>("Icon", world.transform);
	}

	// the popups TransactionManager shows while a purchase runs: each one's clip ("active" on) brings it in from scale 0
	// (its events kept on the root, which stays active while the popup is hidden, so the first "active" counts), and
	// "active" off closes it
	static void AddPurchasePopups(Transform ui, TransactionManager transactions)
	{
		transactions.fade = UIAnimator(Obj("PurchaseFade", ui));
		Transform root = Obj("Purchases", ui).transform;
		foreach (TransactionManager.PopupType type in Enum.GetValues(typeof(TransactionManager.PopupType)))
		{
			GameObject go = Obj("Purchase_" + type, root);
			var popup = new TransactionManager.PurchasePopup { type = type, root = go, animator = UIAnimator(go) };
			ClipEvents clip = root.gameObject.AddComponent<ClipEvents>();
			clip.animator = popup.animator;
			clip.On("active", true, 0.3f, () => go.transform.localScale = Vector3.one);
			if (type == TransactionManager.PopupType.Initiating)
			{
				popup.initiateTransaction = go.AddComponent<Purchase_InitiatingTransaction>();
				popup.initiateTransaction.title = Label("Title", go.transform);
				popup.initiateTransaction.description = Label("Description", go.transform);
			}
			else if (type == TransactionManager.PopupType.Successful)
			{
				popup.transactionSuccessful = go.AddComponent<Purchase_TransactionSuccessful>();
				popup.transactionSuccessful.title = Label("Title", go.transform);
				popup.transactionSuccessful.description = Label("Description", go.transform);
			}
			else
			{
				popup.transactionFailed = go.AddComponent<Purchase_TransactionFailed>();
				popup.transactionFailed.title = Label("Title", go.transform);
			}
			if (type != TransactionManager.PopupType.Initiating) ButtonObj("OK", go.transform, transactions, "CloseActivePopup");
			transactions.purchasePopups.Add(popup);
		}
	}

	// the unlocked-hat popup: its clip shows the hat on its character part way through
	static void AddCustomizationUnlocked(Transform ui)
	{
		Popup_CustomizationUnlocked unlocked = AddPopup<Popup_CustomizationUnlocked>("CustomizationUnlocked", ui);
		unlocked.itemName = Label("ItemName", unlocked.transform);
		unlocked.characterRoot = Obj("UnlockedCharacter", unlocked.transform).transform;
		unlocked.hatFollowJoint = Obj("Head", unlocked.characterRoot).transform;
		unlocked.hatSortOrder = 10;
		Animator stage = UIAnimator(Obj("HatStage", unlocked.transform));
		stage.gameObject.AddComponent<CustomizationUnlockedShowHat>();
		StateClips.For(stage).On(null, false, "Show", 0.4f, message: "ShowHat");
		ButtonObj("EquipNow", unlocked.transform, unlocked, "OnClickEquipNow");
		ButtonObj("CloseUnlocked", unlocked.transform, unlocked, "OnClickClose");
	}

	/// <summary>The menu's character wearing the equipped hat, the logo that takes the season's skin, the shop button.</summary>
	public static void AddMenuHatParts(Transform menuBackground)
	{
		CharacterCustomization character = Add<CharacterCustomization>("HatCharacter", menuBackground);
		character.transform.position = new Vector3(20f, -2f, 0);
		character.headJoint = Obj("Head", character.transform).transform;
		character.headJoint.localPosition = new Vector3(0, 1.5f, 0);
		character.sortOrder = 5;
		SeasonMenuReskinn reskin = Add<SeasonMenuReskinn>("SeasonLogo", menuBackground);
		reskin.placement = SeasonManager.ResourcePlacement.mainmenu;
		reskin.defaultAsset = Obj("DefaultLogo", reskin.transform);
		// the main menu's shop button opens the shop (unless the menu's own builder made it a button)
		Menu3D_MainMenu main = menuBackground.GetComponentInChildren<Menu3D_MainMenu>(true);
		if (main != null && main.shopButton.GetComponent<UIButton>() == null) Button(main.shopButton, main, "OnClickShop");
	}
}
