/*
 * Builds the whole scene hierarchy in code. Build first creates the prefs helper, the store object
 * and the main-menu object, because later steps hand them to other components, and then fills in
 * each screen. The small helpers each make one named child object and attach one component, so
 * every component gets its own object named after the field it is stored in. Buttons are wired by
 * message: a UIButtonMessage on the button names a target object and a function to call there.
 * Several objects are shared rather than duplicated, among them prefHelper, store, the quest
 * tracker, the popup and the dropdown dialog, and each is handed to every component that uses it.
 */
using UnityEngine;

// Builds the game's scene as Unity would load it: an object for each component, wired as their public
// fields expect. An object that a field refers to is named after that field, under the object that
// holds the component, unless the code looks it up by another name.
public static class Scene
{
	/// <summary>
	/// Creates an object with the given name. With a null parent it stays at the scene root, which
	/// is how Build makes its top-level objects.
	/// </summary>
	static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}
	
	/// <summary>
	/// Each call makes a fresh child object, so two components added this way never share an
	/// object; call AddComponent on an existing object when they must.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}
	
	/// <summary>
	/// Gives the object an Animation component; no clips are added here.
	/// </summary>
	static GameObject Animated(GameObject parent, string name)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<Animation>();
		return go;
	}
	
	/// <summary>
	/// Text defaults to empty; only the rules text, the credits and the first help page get text at
	/// build time.
	/// </summary>
	static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}
	
	/// <summary>
	/// Names are the base plus the index, so a count of 3 with "goldLevels" gives goldLevels0,
	/// goldLevels1 and goldLevels2. A count of zero gives an empty array.
	/// </summary>
	static UILabel[] Labels(GameObject parent, string name, int count)
	{
		UILabel[] labels = new UILabel[count];
		for(int i = 0; i < count; ++i)
		{
			labels[i] = Label(parent, name + i);
		}
		return labels;
	}
	
	static UISprite Sprite(GameObject parent, string name, string spriteName)
	{
		UISprite sprite = Add<UISprite>(parent, name);
		sprite.spriteName = spriteName;
		return sprite;
	}
	
	/// <summary>
	/// Returns the button's object rather than its component, so callers can parent children to it
	/// or store it in GameObject fields.
	/// </summary>
	static GameObject Button(GameObject parent, string name, GameObject target, string functionName)
	{
		UIButtonMessage button = Add<UIButtonMessage>(parent, name);
		button.target = target;
		button.functionName = functionName;
		return button.gameObject;
	}
	
	// a button whose first child is its sprite and second its label
	static GameObject LevelButton(GameObject parent, string name, GameObject target, string functionName)
	{
		GameObject button = Button(parent, name, target, functionName);
		// The sprite is made before the label so it becomes the first child; UIImageButton's
		// target is that Background sprite.
		button.AddComponent<UIImageButton>().target = Sprite(button, "Background", "button_blank_up");
		Label(button, "Label");
		return button;
	}
	
	// an amount on a label that counts up or down
	static UpdateCurrency Counter(GameObject parent, string name)
	{
		// The Animation, UILabel and UpdateCurrency share one object; callers that need the object
		// take gameObject from the returned component.
		GameObject go = Animated(parent, name);
		go.AddComponent<UILabel>();
		return go.AddComponent<UpdateCurrency>();
	}
	
	static AudioClip Clip(string name)
	{
		// The clip has no audio data added here; only its name is set.
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}
	
	public static void Build()
	{
		// Made first because options, match3 and the store all receive this same PrefHelper.
		PrefHelper prefHelper = Make("prefHelper", null).AddComponent<PrefHelper>();
		
		// The store object exists before the menu is wired, so the big store button can target it.
		GameObject storeObject = Make("Store", null);
		StoreManager store = storeObject.AddComponent<StoreManager>();
		
		// the main menu
		GameObject menuObject = Make("MainMenu", null);
		MainMenuManager menu = menuObject.AddComponent<MainMenuManager>();
		// The menu object keeps its own AudioSource, while sound effects go through a second one
		// on the sfxSource child.
		menuObject.AddComponent<AudioSource>();
		menu.sfxSource = Add<AudioSource>(menuObject, "sfxSource");
		menu.musicMainMenu = Clip("music_mainmenu");
		menu.musicInGame = Clip("music_ingame");
		menu.happySound = Clip("happy");
		
		// The chained assignment stores the popup both in the menu field and in a local; the same
		// popup is later handed to the store.
		MessagePopup popup = menu.popupMessage = Add<MessagePopup>(menuObject, "popupMessage");
		popup.label = Label(popup.gameObject, "label");
		
		GameObject sceneRoot = menu.MainMenuSceneRoot = Make("MainMenuSceneRoot", menuObject);
		menu.goAnnie = Animated(sceneRoot, "goAnnie");
		menu.goSign = Animated(sceneRoot, "goSign");
		menu.goMainButtons = Animated(sceneRoot, "goMainButtons");
		// The label is created as a child of the ButtonNewGame object that Button returns.
		menu.NewGameSmallButtonLabel = Label(Button(menu.goMainButtons, "ButtonNewGame", menuObject, "NewGamePressed"), "NewGameSmallButtonLabel");
		Button(menu.goMainButtons, "ButtonOptions", menuObject, "OptionsButtonPressed");
		Button(menu.goMainButtons, "ButtonHighScore", menuObject, "HighScoreButtonPressed");
		Button(menu.goMainButtons, "ButtonHelp", menuObject, "OptionsThenRules");
		Button(menu.goMainButtons, "ButtonMoreGames", menuObject, "MoreGames");
		Button(menu.goMainButtons, "ButtonSupport", menuObject, "ShowMoreGames");
		Button(menu.goMainButtons, "ButtonQuitGame", menuObject, "QuitGame");
		menu.goContinueButton = Button(sceneRoot, "goContinueButton", menuObject, "ContinueGame");
		menu.goStoreManager = storeObject;
		// Targets the store object, not the menu, so the store receives StoreButtonPressed.
		menu.goStoreBigButton = Button(sceneRoot, "goStoreBigButton", storeObject, "StoreButtonPressed");
		menu.goNewGameBigButton = Button(sceneRoot, "goNewGameBigButton", menuObject, "NewGameBigButtonPressed");
		menu.goSubMenuSign = Animated(sceneRoot, "goSubMenuSign");
		
		menu.goSubMenuButtons = Animated(sceneRoot, "goSubMenuButtons");
		Button(menu.goSubMenuButtons, "ButtonSubOptions", menuObject, "SubOptionsButtonPressed");
		Button(menu.goSubMenuButtons, "ButtonRules", menuObject, "RulesButtonPressed");
		Button(menu.goSubMenuButtons, "ButtonCredits", menuObject, "CreditsButtonPressed");
		Button(menu.goSubMenuButtons, "ButtonBack", menuObject, "BackButtonPressed");
		
		menu.goSubMenuButtons2 = Animated(sceneRoot, "goSubMenuButtons2");
		Button(menu.goSubMenuButtons2, "ButtonBack2", menuObject, "BackButton2Pressed");
		// These two get a background sprite and a label through LevelButton; the other sub-menu
		// buttons have neither.
		menu.NextLevelButton = LevelButton(menu.goSubMenuButtons2, "NextLevelButton", menuObject, "NextLevel");
		menu.ReplayLevelButton = LevelButton(menu.goSubMenuButtons2, "ReplayLevelButton", menuObject, "ReplayLevel");
		
		// options, rules with the help pages, credits, high scores
		menu.goOptions = Animated(sceneRoot, "goOptions");
		// Both objects are kept: goOptions is the animated panel, and optionsMgr sits on a child
		// of it.
		GameOptionsManager options = menu.optionsMgr = Add<GameOptionsManager>(menu.goOptions, "optionsMgr");
		options.prefHelper = prefHelper;
		options.checkboxHelp = Add<UICheckbox>(options.gameObject, "checkboxHelp");
		options.checkboxHints = Add<UICheckbox>(options.gameObject, "checkboxHints");
		// Each of these two checkboxes sits under its own group object, which the options manager
		// also holds.
		options.goOF = Make("goOF", options.gameObject);
		options.checkboxOpenFeint = Add<UICheckbox>(options.goOF, "checkboxOpenFeint");
		options.goFB = Make("goFB", options.gameObject);
		options.checkboxFacebook = Add<UICheckbox>(options.goFB, "checkboxFacebook");
		options.sliderMusic = Add<UISlider>(options.gameObject, "sliderMusic");
		options.sliderSFX = Add<UISlider>(options.gameObject, "sliderSFX");
		
		menu.goRules = Make("goRules", sceneRoot);
		menu.goRulesText = Label(menu.goRules, "goRulesText", "规则").gameObject;
		HelpDialog help = Add<HelpDialog>(menu.goRules, "HelpDialog");
		// The six pages give three parallel arrays that share one index; "howtoplay" becomes
		// help_header_howtoplay, help_howtoplay and HELP_HOWTOPLAY.
		string[] pages = { "howtoplay", "orders", "dragonfire", "specialitems", "hearts", "tiles" };
		help.headerSequence = System.Array.ConvertAll(pages, page => "help_header_" + page);
		help.imageSequence = System.Array.ConvertAll(pages, page => "help_" + page);
		help.textSequence = System.Array.ConvertAll(pages, page => "HELP_" + page.ToUpper());
		Sprite(help.gameObject, "Heading", string.Empty);
		// The body label starts on the first page's text, looked up through Language.Get with
		// textSequence[0].
		Label(help.gameObject, "BodyText", Language.Get(help.textSequence[0]));
		Sprite(help.gameObject, "Screenshot", string.Empty);
		// Both help buttons message the help dialog itself rather than the menu.
		Button(help.gameObject, "ButtonNextPage", help.gameObject, "AdvanceHelp");
		Button(help.gameObject, "ButtonOK", help.gameObject, "OnOK");
		
		menu.goCredits = Label(sceneRoot, "goCredits", "女巫的作坊 制作团队").gameObject;
		
		menu.goHighScore = Animated(sceneRoot, "goHighScore");
		HighScoreTable highScores = menu.highScoreTable = Add<HighScoreTable>(menu.goHighScore, "highScoreTable");
		// HighScoreTable takes its table size from nameLabels.Length, so this count of 5 decides
		// how many scores are kept; scoreLabels must be at least as long.
		highScores.nameLabels = Labels(highScores.gameObject, "nameLabels", 5);
		highScores.scoreLabels = Labels(highScores.gameObject, "scoreLabels", 5);
		
		// the round
		menu.InGameMenuRoot = Make("InGameMenuRoot", menuObject);
		menu.Match3Root = Make("Match3Root", menuObject);
		GameObject m3 = Make("Match3", menu.Match3Root);
		Match3 match3 = menu.match3 = m3.AddComponent<Match3>();
		// Match3 finds M3Customer and M3QuestTracker with GetComponent and plays sounds through
		// GetComponent<AudioSource>, so all of them must sit on this same object.
		m3.AddComponent<AudioSource>();
		m3.AddComponent<M3Customer>();
		match3.prefHelper = prefHelper;
		match3.goldKeeper = m3.AddComponent<M3GoldKeeper>();
		match3.crystalKeeper = m3.AddComponent<M3CrystalKeeper>();
		M3QuestTracker questTracker = m3.AddComponent<M3QuestTracker>();
		// This tracker is also given to both goal panels below, so they show the goal that Match3
		// checks.
		questTracker.store = store;
		// The in-game Quit button sends Quit to the Match3 object, which saves the round so it can
		// be continued.
		Button(menu.InGameMenuRoot, "ButtonQuit", m3, "Quit");
		
		TimerBar timer = match3.timerBar = Add<TimerBar>(m3, "timerBar");
		UISlicedSprite bar = Add<UISlicedSprite>(timer.gameObject, "scaleSprite");
		bar.spriteName = "timer_bar";
		timer.scaleSprite = bar.gameObject;
		timer.color2 = new Color(1f, 0.2f, 0.2f);
		
		StoryRequirementsInGame inGame = match3.storyRequirements = Add<StoryRequirementsInGame>(m3, "storyRequirements");
		inGame.gameObject.AddComponent<Animation>();
		// Three labels each for gold, crystals and customers, named goldLevels0 to goldLevels2 and
		// so on.
		inGame.goldLevels = Labels(inGame.gameObject, "goldLevels", 3);
		inGame.crystalLevels = Labels(inGame.gameObject, "crystalLevels", 3);
		inGame.CustomerLevels = Labels(inGame.gameObject, "CustomerLevels", 3);
		// M3AudioClip is a plain class, not a component, so it is created with new and only holds
		// the clip.
		inGame.soundTrumpets = new M3AudioClip();
		inGame.soundTrumpets.clip = Clip("trumpets");
		
		// the game-over page
		GameObject gameOver = menu.goGameOver = Animated(sceneRoot, "goGameOver");
		menu.gameOverTopLabel = Label(gameOver, "gameOverTopLabel");
		menu.gameOverLevelNum = Label(gameOver, "gameOverLevelNum");
		Button(gameOver, "ButtonMoreGold", menuObject, "GameOverMoreGoldPressed");
		Button(gameOver, "ButtonMoreCrystals", menuObject, "GameOverMoreCrystalsPressed");
		Button(gameOver, "ButtonDone", menuObject, "BackButtonPressed");
		
		GameObject challenge = menu.gameOverChallengeModeRoot = Make("ChallengeModeGameOverRoot", gameOver);
		// The challenge game-over goal panel is a QuestManager like goQuestRoot and shares the
		// same tracker, so both show the same goal.
		QuestManager goals = menu.gameOverGoals = Add<QuestManager>(challenge, "GameOver_Goal_root");
		goals.questTracker = questTracker;
		goals.label = Label(goals.gameObject, "label");
		Button(goals.gameObject, "ButtonSkipQuest", menuObject, "GameOverSkipQuestPressed");
		// Each counter is its own animated object with a label; the Fly variants are separate
		// counters beside the plain ones.
		menu.gameOverGameScore = Counter(challenge, "gameOverGameScore");
		menu.gameOverGameGold = Counter(challenge, "gameOverGameGold");
		menu.gameOverGameCrystals = Counter(challenge, "gameOverGameCrystals");
		menu.gameOverGameGoldFly = Counter(challenge, "gameOverGameGoldFly");
		menu.gameOverGameCrystalsFly = Counter(challenge, "gameOverGameCrystalsFly");
		
		GameObject story = menu.gameOverStoryModeRoot = Make("StoryModeGameOverRoot", gameOver);
		menu.gameOverGameGoldStory = Counter(story, "gameOverGameGoldStory");
		menu.gameOverGameCrystalsStory = Counter(story, "gameOverGameCrystalsStory");
		menu.gameOverGameGoldFlyStory = Counter(story, "gameOverGameGoldFlyStory");
		menu.gameOverGameCrystalsFlyStory = Counter(story, "gameOverGameCrystalsFlyStory");
		// Three stars, named gameOverStars0 to gameOverStars2, all using the star sprite.
		menu.gameOverStars = new GameObject[3];
		for(int i = 0; i < 3; ++i)
		{
			menu.gameOverStars[i] = Sprite(story, "gameOverStars" + i, "star").gameObject;
		}
		StoryModeGameOverPage info = menu.gameOverStoryInfo = Add<StoryModeGameOverPage>(story, "gameOverStoryInfo");
		info.gold = Label(info.gameObject, "gold");
		info.crystals = Label(info.gameObject, "crystals");
		info.customers = Label(info.gameObject, "customers");
		info.goldRequired = Label(info.gameObject, "goldRequired");
		info.crystalsRequired = Label(info.gameObject, "crystalsRequired");
		info.customersRequired = Label(info.gameObject, "customersRequired");
		// The four next-goal labels are children of nextGoalsGroup rather than of the info object.
		info.nextGoalsGroup = Make("nextGoalsGroup", info.gameObject);
		info.nextStarHeader = Label(info.nextGoalsGroup, "nextStarHeader");
		info.nextLevelGold = Label(info.nextGoalsGroup, "nextLevelGold");
		info.nextLevelCrystals = Label(info.nextGoalsGroup, "nextLevelCrystals");
		info.nextLevelCustomers = Label(info.nextGoalsGroup, "nextLevelCustomers");
		StoryModeAward award = Add<StoryModeAward>(story, "gameStoryModeAward");
		// The menu keeps the award's object, while the award component itself gets the store and
		// its labels.
		menu.gameStoryModeAward = award.gameObject;
		award.store = store;
		award.targetSprite = Sprite(award.gameObject, "targetSprite", string.Empty);
		award.title = Label(award.gameObject, "title");
		award.description = Label(award.gameObject, "description");
		award.header = Label(award.gameObject, "header");
		// The off-screen position is 600 units below the origin on the y axis.
		award.posOffscreen = new Vector3(0f, -600f, 0f);
		
		// The totals live under a plain child of the game-over page, beside the challenge and
		// story roots.
		GameObject totals = Make("GameoverRoot_left", gameOver);
		menu.gameOverTotalGold = Counter(totals, "gameOverTotalGold");
		menu.gameOverTotalCrystals = Counter(totals, "gameOverTotalCrystals");
		menu.gameOverTotalCustomers = Counter(totals, "gameOverTotalCustomers");
		
		// the challenge goal, the new-game page and the story map
		QuestManager quests = Add<QuestManager>(sceneRoot, "goQuestRoot");
		menu.goQuestRoot = quests.gameObject;
		quests.questTracker = questTracker;
		quests.label = Label(quests.gameObject, "label");
		Button(quests.gameObject, "ButtonSkip", menuObject, "SkipQuestPressed");
		
		menu.goChallengeScreen = Animated(sceneRoot, "goChallengeScreen");
		menu.goChallengeModeText = Label(menu.goChallengeScreen, "goChallengeModeText");
		menu.winGameBackground = Sprite(menu.goChallengeScreen, "winGameBackground", "background_win").gameObject;
		menu.newGameBackground = Sprite(menu.goChallengeScreen, "newGameBackground", "background_newgame").gameObject;
		AnimationClip storyScreenOut = menu.goChallengeScreen.animation.GetClip("storyscreen_out");
		storyScreenOut.eventTarget = menuObject;
		storyScreenOut.eventFunction = "CallNewLevel";
		
		// The map has 4 pages of 12 level buttons, 48 in all. Names count from 1 while nRealLevel
		// counts from 0, so page index 1, item 0 is Level13 with nRealLevel 12.
		MapScreen map = Add<MapScreen>(sceneRoot, "goStoryMapScreen");
		menu.goStoryMapScreen = map.gameObject;
		map.MapContentRoot = Make("MapContentRoot", map.gameObject);
		map.pages = new StoryPage[4];
		for(int p = 0; p < map.pages.Length; ++p)
		{
			StoryPage page = map.pages[p] = Add<StoryPage>(map.MapContentRoot, "Page" + (p + 1));
			// No path objects are made; pages get an empty array rather than null.
			page.paths = new GameObject[0];
			page.levels = new StoryLevelItem[12];
			for(int i = 0; i < 12; ++i)
			{
				// The level button has no target object; only the function name OnSelected is set.
				GameObject levelObject = Button(page.gameObject, "Level" + (p * 12 + i + 1), null, "OnSelected");
				StoryLevelItem level = page.levels[i] = levelObject.AddComponent<StoryLevelItem>();
				level.nRealLevel = p * 12 + i;
				level.goBackground = Sprite(levelObject, "goBackground", "level_button").gameObject;
				level.goAlert = Sprite(levelObject, "goAlert", "level_alert").gameObject;
				level.goComplete = Sprite(levelObject, "goComplete", "level_complete").gameObject;
				level.goLabel = Label(levelObject, "goLabel").gameObject;
				level.goLock = Sprite(levelObject, "goLock", "level_lock").gameObject;
				level.goSelectHighlight = Sprite(levelObject, "goSelectHighlight", "level_highlight").gameObject;
				level.goStars = new GameObject[3];
				// Each level gets three star sprites, goStars0 to goStars2.
				for(int s = 0; s < 3; ++s)
				{
					level.goStars[s] = Sprite(levelObject, "goStars" + s, "star").gameObject;
				}
			}
		}
		// The requirements panel sits in the map content, with one level label and three labels
		// for each resource.
		StoryRequirements requirements = Add<StoryRequirements>(map.MapContentRoot, "StoryRequirements");
		requirements.gameObject.AddComponent<Animation>();
		requirements.levelNum = Label(requirements.gameObject, "levelNum");
		requirements.goldRequirements = Labels(requirements.gameObject, "goldRequirements", 3);
		requirements.crystalRequirements = Labels(requirements.gameObject, "crystalRequirements", 3);
		requirements.customerRequirements = Labels(requirements.gameObject, "customerRequirements", 3);
		map.textRoot = Make("textRoot", map.gameObject);
		map.TextBox = Label(map.textRoot, "TextBox");
		// The store background is parented to the menu scene root, not the map, and the same
		// sprite is stored in both the map and the menu.
		map.storeBackground = Sprite(sceneRoot, "goStaticStoreBackground", "store_background");
		menu.goStaticStoreBackground = map.storeBackground.gameObject;
		
		// the popups
		menu.goPopupWindow = Animated(sceneRoot, "goPopupWindow");
		menu.popupBodyText = Label(menu.goPopupWindow, "popupBodyText");
		Button(menu.goPopupWindow, "ButtonOk", menuObject, "PopupOk");
		Button(menu.goPopupWindow, "ButtonCancel", menuObject, "PopupClosed");
		
		// The dropdown dialog hangs off the menu object itself, outside MainMenuSceneRoot; the
		// store later gets this same object.
		DropDownDialog dialog = Add<DropDownDialog>(menuObject, "goDropdownDialog");
		menu.goDropdownDialog = dialog.gameObject;
		dialog.gameObject.AddComponent<Animation>();
		dialog.textLabel = Label(dialog.gameObject, "textLabel");
		// The yes and no buttons get no target and an empty function name here.
		dialog.yesButton = Button(dialog.gameObject, "yesButton", null, string.Empty);
		dialog.yesButtonText = Label(dialog.yesButton, "yesButtonText");
		dialog.noButton = Button(dialog.gameObject, "noButton", null, string.Empty);
		dialog.noButtonText = Label(dialog.noButton, "noButtonText");
		Button(dialog.gameObject, "CloseButton", dialog.gameObject, "ClosePressed");
		
		// the store
		storeObject.AddComponent<StateMachine>();
		storeObject.AddComponent<Animation>();
		// goMenuMgr gets the MainMenuManager component, despite the go prefix used elsewhere for
		// object fields.
		store.goMenuMgr = menu;
		store.prefHelper = prefHelper;
		store.storeInfo = Add<StoreInfo>(storeObject, "storeInfo");
		store.giftManager = Add<GiftManager>(storeObject, "giftManager");
		// These fields point at the very objects the menu holds, so the store and the menu act on
		// the same panels.
		store.goMainButtons = menu.goMainButtons;
		store.goQuestRoot = menu.goQuestRoot;
		store.goPopupWindow = menu.goPopupWindow;
		store.messagePopup = popup;
		store.dropDownDialog = dialog.gameObject;
		store.purchaseGoldSound = Clip("purchase_gold");
		store.purchaseCrystalsSound = Clip("purchase_crystals");
		// The store keeps the counters' objects, not their UpdateCurrency components.
		store.goldLabel = Counter(storeObject, "goldLabel").gameObject;
		store.crystalsLabel = Counter(storeObject, "crystalsLabel").gameObject;
		store.CategoryLabel = Label(storeObject, "CategoryLabel").gameObject;
		store.MoreCrystalsGroup = Make("MoreCrystalsGroup", storeObject);
		store.SmallDescriptionGroup = Make("SmallDescriptionGroup", storeObject);
		Label(store.SmallDescriptionGroup, "Title");
		store.SmallDescriptionGroupText = Label(store.SmallDescriptionGroup, "Text").gameObject;
		store.LargeDescriptionGroup = Make("LargeDescriptionGroup", storeObject);
		Label(store.LargeDescriptionGroup, "Title");
		store.LargeDescriptionGroupText = Label(store.LargeDescriptionGroup, "Text").gameObject;
		store.ButtonGift = Button(storeObject, "ButtonGift", storeObject, "OnClickGiftButton");
		// Close sends the store the same StoreButtonPressed message as goStoreBigButton.
		Button(storeObject, "ButtonClose", storeObject, "StoreButtonPressed");
		
		store.CategoryGridObject = Make("CategoryGridObject", storeObject);
		store.CategoryGridObject.AddComponent<UIGrid>();
		store.CategoryGridObject.AddComponent<SpringPosition>();
		// The number of category buttons follows the length of StoreCategorySlots; they are named
		// 1, 2, 3 and so on.
		for(int c = 0; c < store.StoreCategorySlots.Length; ++c)
		{
			GameObject category = store.StoreCategorySlots[c] = Button(store.CategoryGridObject, (c + 1).ToString(), storeObject, "ClickedCategoryObject");
			category.AddComponent<UIDragObject>();
			Sprite(category, "Highlight", "category_highlight");
		}
		
		store.GridObject = Make("GridObject", storeObject);
		store.GridObject.AddComponent<UIGrid>();
		store.GridObject.AddComponent<SpringPosition>();
		// Each purchase slot gets these twelve sprites, each named as listed and using the
		// lowercased name as its sprite, so PriceTag_Gold uses pricetag_gold.
		string[] slotSprites = { "ActiveBox", "ActiveBoxChecked", "BannerBgrd", "ComingSoonLabel", "CountBackground", "Item", "NewTag", "Highlight", "PriceTag_Blank", "PriceTag_Crystals", "PriceTag_Gold", "Lock" };
		// Twenty-six slots, PurchaseSlot1 to PurchaseSlot26, with no message target set.
		for(int i = 1; i <= 26; ++i)
		{
			GameObject slot = Button(store.GridObject, "PurchaseSlot" + i, null, "SlotBackgroundPress");
			slot.AddComponent<StoreSlotHelper>();
			slot.AddComponent<UIDragObject>();
			foreach(string name in slotSprites)
			{
				Sprite(slot, name, name.ToLower());
			}
			foreach(string name in new string[] { "BannerLabel", "CountLabel", "PriceLabel", "YouOwnLabel" })
			{
				Label(slot, name);
			}
			// The Buttons child sends ButtonPress to its own slot object.
			Button(slot, "Buttons", slot, "ButtonPress");
			foreach(string name in new string[] { "ActiveBox", "ActiveBoxChecked" })
			{
				// Find relies on the ActiveBox and ActiveBoxChecked sprites made above under
				// exactly these names; without them it returns null and this line throws.
				UIButtonMessage activate = slot.transform.Find(name).gameObject.AddComponent<UIButtonMessage>();
				activate.target = slot;
				activate.functionName = "SlotActivePress";
			}
		}
		
		// the small components, each placed once
		GameObject sign = Make("TapSign", null);
		sign.AddComponent<TapSign>();
		// The sign's Rigidbody starts with a velocity of one unit per second along x.
		sign.AddComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0f);
		RotatableGUITexture rotatable = Add<RotatableGUITexture>(null, "RotatableGUITexture");
		rotatable.texture = new Texture2D(64, 64);
		rotatable.angle = 30f;
		rotatable.transform.position = new Vector3(0.5f, 0.5f, 0f);
		Add<TestAnimation>(null, "TestAnimation").gameObject.AddComponent<Animation>();
		Add<TestKeyboardInput>(null, "TestKeyboardInput");
		// It gets the sign as its target, a delay of 2 and the function name OnTouchSign.
		ExecuteDelayed delayed = Add<ExecuteDelayed>(null, "ExecuteDelayed");
		delayed.target = sign;
		delayed.delay = 2f;
		delayed.functionName = "OnTouchSign";
		Add<FlurryManager>(null, "FlurryManager");
		Add<TapjoyBannerHelper>(null, "TapjoyBannerHelper");
	}
}
