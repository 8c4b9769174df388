// The menus' part of the scenes: the main menu's buttons, the world select screen (world tiles in a
// centred scroll view, page dots, the title that switches by its clip's event) and the level select screen
// (level buttons made from one template each for regular and bonus levels) in "Menu", and the popups
// CollectMedalToUnlock and WorldUnlocked in "UI".
using UnityEngine;

public static partial class Scenes
{
	static partial void AddMenuScreens(Transform menuBackground, BackgroundManager backgroundManager)
	{
		// the main menu is made by BuildMenu; its buttons are wired here
		Menu3D_MainMenu main = menuBackground.GetComponentInChildren<Menu3D_MainMenu>();
		Button(Obj("Button_Play", main.transform), main, "OnClickPlay");
		Button(Obj("Button_Options", main.transform), main, "OnClickOptions");
		Button(main.shopButton, main, "OnClickShop");
		Button(main.removeAdsButton, main, "OnClickRemoveAds");
		Button(main.rateAnimator.gameObject, main, "OnClickRate");
		Button(main.googlePlusSignIn, main, "OnClickGooglePlus");
		Button(main.googlePlusSignOut, main, "OnClickGooglePlus");

		Menu3D_LevelSelect levelSelect = AddLevelSelect(menuBackground, backgroundManager);
		AddWorldSelect(menuBackground, backgroundManager).levelSelect = levelSelect;
	}

	static Menu3D_WorldSelect AddWorldSelect(Transform menuBackground, BackgroundManager backgroundManager)
	{
		Menu3D_WorldSelect select = Add<Menu3D_WorldSelect>("WorldSelectScreen", menuBackground);
		Transform t = select.transform;
		t.position = backgroundManager.positionRoot.Find("WorldSelect").position;

		// the title: its clip fades the name out, switches it half way and fades it in; it also plays on start
		select.worldName = Add<UILabel>("WorldName", t);
		Animation titleClip = select.worldName.gameObject.AddComponent<Animation>();
		titleClip.clip = new AnimationClip { name = "WorldName_Switch", length = 0.4f };
		select.worldName.gameObject.AddComponent<SwitchWorldTitle>().worldSelect = select;
		LegacyClipEvent.For(titleClip, "SwitchTitle", 0.2f);

		select.collectedStarsLabel = Add<UILabel>("WorldStars", t);
		select.collectedMedalsLabel = Add<UILabel>("WorldMedals", t);
		select.unlockAllButton = Button(Obj("Button_UnlockAllWorlds", t), select, "OnClickUnlockAll").gameObject;
		select.unlockAllLabel = Add<UILabel>("Label", select.unlockAllButton.transform);
		select.shopButton = Button(Obj("Button_WorldShop", t), select, "OnClickShop").gameObject;
		select.nextWorldButton = Add<Animator>("Button_NextWorld", t);
		Button(select.nextWorldButton.gameObject, select, "OnClickNextWorld");
		select.previousWorldButton = Add<Animator>("Button_PreviousWorld", t);
		Button(select.previousWorldButton.gameObject, select, "OnClickPreviousWorld");
		Button(Obj("Button_WorldSelectBack", t), select, "OnClickBack");
		foreach (string site in new[] { "Facebook", "Twitter", "Instagram", "Youtube" })
			Button(Obj("Button_" + site, t), select, "OnClick" + site);
		select.facebookUrl = "https://www.facebook.com/";
		select.twitterUrl = "https://twitter.com/";
		select.instagramUrl = "https://www.instagram.com/";
		select.youtubeUrl = "https://www.youtube.com/";

		// the scroll view: a fixed area (its box decides which tile is in view) holding the panel that
		// scrolls, which is also the grid of tiles; it starts with the first world's cell (the second, after
		// the tile the screen copies) in view
		BoxCollider area = Add<BoxCollider>("ScrollArea", t);
		area.size = new Vector3(10f, 8f, 1f);
		GameObject panel = Obj("Worlds", area.transform);
		panel.transform.localPosition = new Vector3(-12f, 0f, 0f);
		panel.AddComponent<UIPanel>();
		select.centerOnChild = panel.AddComponent<UICenterOnChild>();
		select.scrollViewGrid = panel.AddComponent<UIGrid>();
		select.scrollViewGrid.cellWidth = 12f;
		select.worldPrefab = WorldTile(panel.transform, select);
		select.socialPrefab = Obj("SocialTile", t);
		select.socialPrefab.SetActive(false);

		select.dotGrid = Add<UIGrid>("Dots", t);
		select.dotGrid.cellWidth = 1f;
		select.dotGrid.transform.localPosition = new Vector3(0f, -5f, 0f);
		select.dotOffset = select.dotGrid.gameObject.AddComponent<DotOffset>();
		select.dotPrefab = Add<Animator>("Dot", select.dotGrid.transform).gameObject;
		return select;
	}

	// A world's tile: its own box (in view or not), and under Root the icon, the play button, and the lock
	// with the stars needed, the progress fill and the unlock button.
	static GameObject WorldTile(Transform grid, Menu3D_WorldSelect select)
	{
		WorldInfo info = Add<WorldInfo>("WorldTile", grid);
		info.gameObject.AddComponent<BoxCollider>().size = new Vector3(8f, 6f, 1f);
		Transform root = Obj("Root", info.transform).transform;
		info.icon = Add<UITexture>("Icon", root);
		info.playButton = Button(Obj("Button_PlayWorld", root), select, "OnClickPlay").gameObject;
		info.playButton.AddComponent<BoxCollider>();
		info.lockedRoot = Obj("Locked", root);
		info.starsNeeded = Add<UILabel>("StarsNeeded", info.lockedRoot.transform);
		UISprite fill = Add<UISprite>("Progress", info.lockedRoot.transform);
		fill.type = UISprite.Type.Filled;
		info.countUpFill = fill.gameObject.AddComponent<CountUpFill>();
		info.countUpFill.fillSprite = fill;
		Button(Obj("Button_UnlockWorld", info.lockedRoot.transform), select, "OnClickUnlockNow").gameObject.AddComponent<BoxCollider>();
		info.allStarsCollected = Obj("AllStars", root);
		info.allMedalsCollected = Obj("AllMedals", root);
		return info.gameObject;
	}

	static Menu3D_LevelSelect AddLevelSelect(Transform menuBackground, BackgroundManager backgroundManager)
	{
		Menu3D_LevelSelect select = Add<Menu3D_LevelSelect>("LevelSelectScreen", menuBackground);
		Transform t = select.transform;
		t.position = backgroundManager.positionRoot.Find("LevelSelect").position;

		select.regularLevelGrid = Add<UIGrid>("RegularLevels", t);
		select.regularLevelGrid.maxPerLine = 5;
		select.regularLevelGrid.cellWidth = select.regularLevelGrid.cellHeight = 2f;
		select.regularLevelGrid.gameObject.AddComponent<ButtonNames>().prefix = "Level";
		select.bonusLevelGrid = Add<UIGrid>("BonusLevels", t);
		select.bonusLevelGrid.cellWidth = 2f;
		select.bonusLevelGrid.transform.localPosition = new Vector3(0f, -7f, 0f);
		select.bonusLevelGrid.gameObject.AddComponent<ButtonNames>().prefix = "Bonus";
		// the templates are kept hidden; level select shows the copies it needs
		select.regularLevelButton = LevelButton("LevelButton", t);
		select.bonusLevelButton = LevelButton("BonusButton", t);

		select.removeAdsButton = Button(Obj("Button_LevelRemoveAds", t), select, "OnClickRemoveAds").gameObject;
		select.shopButton = Button(Obj("Button_LevelShop", t), select, "OnClickShop").gameObject;
		select.starsCollectedLabel = Add<UILabel>("LevelStars", t);
		select.medalsCollectedLabel = Add<UILabel>("LevelMedals", t);
		Button(Obj("Button_LevelSelectBack", t), select, "OnClickBack");
		return select;
	}

	// A level button: number, lock, timed lock, medals needed, medal, and three stars that shine by a scale tween.
	static GameObject LevelButton(string name, Transform parent)
	{
		Button_LevelLoad button = Add<Button_LevelLoad>(name, parent);
		Transform t = button.transform;
		button.levelNumberLabel = Add<UILabel>("Number", t);
		button.lockSprite = Add<UISprite>("Lock", t);
		button.timeLockSprite = Add<UISprite>("TimeLock", t);
		button.medalsNeededLabel = Add<UILabel>("MedalsNeeded", t);
		button.medalSprite = Add<UISprite>("Medal", t);
		button.medalCollectedSprite = Add<UISprite>("MedalCollected", t);
		for (int i = 0; i < 3; i++)
		{
			UISprite star = Add<UISprite>("Star" + (i + 1), t);
			TweenScale shine = star.gameObject.AddComponent<TweenScale>();
			shine.from = new Vector3(1.4f, 1.4f, 1f);
			shine.duration = 0.3f;
			shine.enabled = false;
			button.stars.Add(star);
		}
		button.gameObject.SetActive(false);
		return button.gameObject;
	}

	static partial void AddMenuPopups(Transform ui)
	{
		Popup_CollectMedalToUnlock medal = AddPopup<Popup_CollectMedalToUnlock>("CollectMedalToUnlock", ui);
		medal.descriptionLabel = Add<UILabel>("Description", medal.transform);
		Button(Obj("Button_MedalClose", medal.transform), medal, "OnClickClose");

		Popup_WorldUnlocked world = AddPopup<Popup_WorldUnlocked>("WorldUnlocked", ui);
		world.worldNameLabel = Add<UILabel>("UnlockedWorldName", world.transform);
		world.worldSprite = Add<UITexture>("WorldSprite", world.transform);
		world.glowParticle = Add<ParticleSystem>("Glow", world.transform);
		world.poffParticle = Add<ParticleSystem>("Poff", world.transform);
		Button(Obj("Button_GoThere", world.transform), world, "OnClickGoThere");
		Button(Obj("Button_WorldUnlockedClose", world.transform), world, "OnClickClose");
	}
}

/// <summary>The host's part of a legacy Animation clip's event: once the clip has played for the given time it
/// sends the message to its object; a clip that plays automatically starts with the object, as in Unity.</summary>
public class LegacyClipEvent : MonoBehaviour
{
	public Animation clipOwner;
	public string message;
	public float at;
	bool fired;

	public static LegacyClipEvent For(Animation animation, string message, float at)
	{
		LegacyClipEvent e = animation.gameObject.AddComponent<LegacyClipEvent>();
		e.clipOwner = animation;
		e.message = message;
		e.at = at;
		return e;
	}

	void Start()
	{
		if (clipOwner.playAutomatically) clipOwner.Play();
	}

	void Update()
	{
		AnimationState state = clipOwner[clipOwner.clip.name];
		if (state == null || !state.enabled) { fired = false; return; }
		if (!fired && state.time >= at)
		{
			fired = true;
			SendMessage(message);
		}
	}
}

/// <summary>The host's names for the buttons a screen makes from a template ("Level1", "Level2", ...), so the
/// player can click one by name; in Unity the tap picks the button by where it is.</summary>
public class ButtonNames : MonoBehaviour
{
	public string prefix;

	void LateUpdate()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).name = prefix + (i + 1);
	}
}
