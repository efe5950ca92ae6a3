/*
 * Runs the main menu of a match-3 game. It waits for saved preferences to load, then builds the
 * menu and switches between its screens: options, rules, credits, high scores, a reset popup, a
 * drop-down dialog, the story map and the challenge screen. It hands control to the Match3
 * gameplay root and takes it back through Match3Ended to show an animated game-over summary.
 * Button handlers are reached by name through UIButtonMessage, SendMessage and Invoke, and most of
 * them share the static isDone latch, which ResetDone clears a second later. The bStoryMode field
 * is set from saved prefs or from the start-game dialog, and it chooses which game-over widgets,
 * button mappings and start page are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuManager : MonoBehaviour {
	// static stuff
	private static string inputName = "";
	/// <summary>
	/// The score waiting for a name. It is set when the keyboard opens and read in Update when
	/// typing finishes; zero when the last score did not place.
	/// </summary>
	private static int   inputScore = 0;
	
	/// <summary>
	/// Name of the timed analytics event that GotoGameLevel started. Match3Ended ends it only when
	/// it is non-empty, so nothing is ended before the first game.
	/// </summary>
	private string lastFlurryLevelEvent = "";
	
	/// <summary>
	/// Non-null only while high-score name entry is open; Update polls it each frame and clears it
	/// once done.
	/// </summary>
	private TouchScreenKeyboard keyboard;
	
	// These need to be setup in the inspector
	public GameObject MainMenuSceneRoot;
	public GameObject InGameMenuRoot;
	public GameObject Match3Root;
	
	public GameObject goAnnie;
	
	public GameObject goStoreBigButton;
	public GameObject goStoreManager;
	
	public UILabel    NewGameSmallButtonLabel;
	
	public GameObject goNewGameBigButton;
	public GameObject goContinueButton;
	public GameObject goOptions;
	public GameObject goRules;
	public GameObject goRulesText;
	public GameObject goCredits;
	public GameObject goHighScore;
	public GameObject goSubMenuButtons;
	public GameObject goSubMenuButtons2;
	public GameObject NextLevelButton;
	public GameObject ReplayLevelButton;
	
	public GameObject goPopupWindow;
	
	public GameObject goMainButtons;
	public GameObject goGameOver;
	public GameObject goQuestRoot;
	public GameObject goSubMenuSign;
	public GameObject goSign;
	public GameObject goChallengeScreen;
	public GameObject goOpenFeintButton;
	public GameObject goDropdownDialog;
	
	public GameObject goStoryMapScreen;
	public GameObject goStaticStoreBackground;
	
	public UILabel    goChallengeModeText;
	
	public AudioSource sfxSource = null;
	public AudioSource musicSource = null;
	public AudioClip   musicMainMenu = null;
	public AudioClip   musicInGame = null;
	public AudioClip   happySound = null;
	
	public QuestManager gameOverGoals;
	public GameOptionsManager optionsMgr;
	public UpdateCurrency gameOverGameScore;
	public UpdateCurrency gameOverGameGold;
	public UpdateCurrency gameOverGameGoldStory;
	public UpdateCurrency gameOverGameCrystals;
	public UpdateCurrency gameOverGameCrystalsStory;
	public UpdateCurrency gameOverGameGoldFly;
	public UpdateCurrency gameOverGameGoldFlyStory;
	public UpdateCurrency gameOverGameCrystalsFly;
	public UpdateCurrency gameOverGameCrystalsFlyStory;
	public UpdateCurrency gameOverTotalGold;
	public UpdateCurrency gameOverTotalCrystals;
	public UpdateCurrency gameOverTotalCustomers;
	
	public GameObject[] gameOverStars;
	
	public HighScoreTable highScoreTable;
	
	
	public GameObject gameOverChallengeModeRoot;
	public GameObject gameOverStoryModeRoot;
	public GameObject gameStoryModeAward;
	
	public UILabel popupBodyText;
	public UILabel gameOverTopLabel; // text over the score
	public UILabel gameOverLevelNum;
	public StoryModeGameOverPage gameOverStoryInfo;
	
	public Match3 match3;
	public MessagePopup popupMessage;
	
	public GameObject winGameBackground;
	public GameObject newGameBackground;
	
	private bool bStoryMode = false; // is story mode enabled

	/// <summary>
	/// Each handler that sets this latch also schedules ResetDone one second later. Because the
	/// field is static, a press on any guarded button blocks every other guarded button for that
	/// second.
	/// </summary>
	public static bool isDone = false; // to limit one input per second during animation
	/// <summary>
	/// Set by the first Escape press on the plain main menu; while it stays true, the next Escape
	/// quits the application. Start sets it back to false.
	/// </summary>
	public static bool ifquit = false;
	/// <summary>
	/// Assigned in Start; the static helpers below work through it.
	/// </summary>
	private static MainMenuManager _instance = null;
	private AndroidJavaObject activity; //发送分享消息
	
	// Use this for initialization
	void Start () {
		// Until Start runs, Get returns null and the static sound helpers have no instance to use.
		_instance = gameObject.GetComponent<MainMenuManager>();
		goStoreBigButton.SetActiveRecursively(false);
		goNewGameBigButton.SetActiveRecursively(false);
		
		// Loading text shown for up to 25 seconds; AnimateMainButtons hides it once the prefs have
		// loaded.
		popupMessage.Display(Language.Get("WAIT_LOADING_STARTUP"), 25.0f);
		
		Match3Root.SetActiveRecursively(false);
		
		// Menu setup waits for this event because SetupMenu and AnimateMainButtons read saveExists
		// and the volume prefs. OnDestroy removes the handler.
		PrefHelper.PrefsLoaded += MenuBeginOnPrefsLoaded;
		
		
		
		// Replaces any source assigned in the inspector with this object's own AudioSource.
		musicSource = GetComponent<AudioSource>();
		
		ifquit  = false;
	}
	
	/// <summary>
	/// Plays Annie's entrance again; MoreGames and QuitGame schedule it one second after they run.
	/// </summary>
	void RestMenu()
	{
		goAnnie.GetComponent<Animation>().Play("annie_menu_in"); 
	}
	
	void MoreGames()
	{
		Application.OpenURL("http://game.xiaomi.com/");
		Invoke ("RestMenu", 1);
	}
	
	void QuitGame()
	{
		Application.Quit();
		Invoke ("RestMenu", 1);
	}
	
	void OnDestroy() {
		PrefHelper.PrefsLoaded -= MenuBeginOnPrefsLoaded;
	}
	
	/// <summary>
	/// Handler for PrefHelper.PrefsLoaded. The menu is built first, then the main buttons animate
	/// in with the variant that fits whether a save exists.
	/// </summary>
	void MenuBeginOnPrefsLoaded(System.Object obj, System.EventArgs args) {
		// now that saved data has loaded we can do things we couldn't before
		SetupMenu();
		AnimateMainButtons(true);
		
		// On the Nook build the OpenFeint pref is forced off and the rating is marked as shown, so
		// GameOverInactive never offers the rating dialog there.
		if(_Globals.isNookBuild)
		{
			PlayerPrefsX.SetBool("openFeintEnabled", false, false);
			PlayerPrefsX.SetBool("ShownRating", true, false);
		}
		
		// Restores the mode of the saved game, so the Back and game-over paths act on the right
		// mode before the player picks a new one.
		bStoryMode = PlayerPrefsX.GetBool("saveStoryModeActive", false, false);
	}
	
	/// <summary>
	/// Delayed branch of ActivateAndPlay. Unlike the immediate branch, it does not check that the
	/// object has an Animation component before playing.
	/// </summary>
	IEnumerator ActivateAndPlayDelayed(GameObject obj, string anim, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		obj.SetActiveRecursively(true);
		
		if(anim != null)
		{
			obj.GetComponent<Animation>().Play(anim);
		}	
	}
	
	/// <summary>
	/// With a delay above zero, activation and the clip run later on a coroutine; otherwise they
	/// run now. A null clip name only activates the object. For example, Options_in with 0.75
	/// appears after the main buttons have begun sliding out.
	/// </summary>
	void ActivateAndPlay(GameObject obj, string anim, float delay = 0.0f)
	{
		if(delay > 0.0f)
		{
			StartCoroutine(ActivateAndPlayDelayed(obj, anim, delay));
		}
		else
		{
			obj.SetActiveRecursively(true);
			
			if(obj.GetComponent<Animation>() && anim != null)
			{
				obj.GetComponent<Animation>().Play(anim);
				Debug.Log(anim);
			}
		}
	}	
	
	/// <summary>
	/// Picks one of four clips from the direction and whether a save exists. For example, going in
	/// with a save plays main_menu_buttons_in_cont. The small button's label becomes NEW_GAME when
	/// a save exists and PLAY otherwise.
	/// </summary>
	public void AnimateMainButtons(bool bIn)
	{
		bool bSaveExists = match3.prefHelper.saveExists;
		// Also removes the startup loading message the first time it runs.
		popupMessage.SetActive(false);
		
		string anim = string.Empty;
		
		if(bIn)
		{
			anim = bSaveExists ? "main_menu_buttons_in_cont" : "main_menu_buttons_in";
		}
		else 
		{
			anim = bSaveExists ? "main_menu_buttons_out_cont" : "main_menu_buttons_out";
		}
		
		NewGameSmallButtonLabel.text = Language.Get(bSaveExists ? "NEW_GAME" : "PLAY");
		
		ActivateAndPlay(goMainButtons, anim, 0.0f);
	}
	
	/// <summary>
	/// Resets the whole menu scene to its idle state: every sub-screen off, panels back at the
	/// origin, and the menu music restarted. It runs after prefs load, when leaving game over, when
	/// cancelling a new game and after a game ends without a score page.
	/// </summary>
	void SetupMenu() {
		// move the dropdown ad out of the way
		Vector3 newpos = new Vector3(0.0f, 1000.0f, 0.0f);
		goDropdownDialog.transform.position = newpos;
		goDropdownDialog.SetActiveRecursively(false);
		DropDownDialog.PopupClosed -= DismissRatingsDialog;
		
		goAnnie.SetActiveRecursively(true);
		goAnnie.GetComponent<Animation>().Play("annie_menu_in");
		
		goStaticStoreBackground.active = true;
		
		ActivateAndPlay(goSign, "sign_menu_in", 0.1f);
		
		InGameMenuRoot.SetActiveRecursively(false);
		MainMenuSceneRoot.SetActiveRecursively(true);
		
		goNewGameBigButton.SetActiveRecursively(false);
		
		// The Continue button is visible only when a saved game exists.
		goContinueButton.SetActiveRecursively(match3.prefHelper.saveExists);
		
		goOptions.SetActiveRecursively(false);
		goRules.SetActiveRecursively	(false);
		goCredits.SetActiveRecursively(false);
		goHighScore.SetActiveRecursively(false);
		goGameOver.SetActiveRecursively(false);
		goSubMenuButtons.SetActiveRecursively(false);
		goSubMenuButtons2.SetActiveRecursively(false);
		goStoreBigButton.SetActiveRecursively(true);
		goPopupWindow.SetActiveRecursively(false);
		goChallengeScreen.SetActiveRecursively(false);
		goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);
		goQuestRoot.SetActiveRecursively(false); // this one we turn it on when we're ready
		
		
		goOptions.transform.position 		= Vector3.zero;
		goRules.transform.position 			= Vector3.zero;
		goCredits.transform.position 		= Vector3.zero;
		goHighScore.transform.position		= Vector3.zero;
		goGameOver.transform.position		= Vector3.zero;
		goSubMenuButtons.transform.position = Vector3.zero;
		goSubMenuButtons2.transform.position= Vector3.zero;
		goStoryMapScreen.transform.position = Vector3.zero;

		
		musicSource.Stop();
		musicSource.clip = musicMainMenu;
		// The volume is read only when the key exists; otherwise the source keeps its current
		// volume. GameOverActive and GotoGameLevel instead fall back to 1.0.
		if(PlayerPrefs.HasKey("musicVolume"))
		{
			musicSource.volume = PlayerPrefsX.GetFloat("musicVolume", 1.0f, false);
		}
		Debug.Log("Volume"+musicSource.volume);
		musicSource.Play();
	}
	
	/// <summary>
	/// When bShow is true, this hides the main buttons and every sub-screen. When it is false, it
	/// only brings Annie and the sign back and hides the sub-menu sign. HandleBackButton calls it
	/// with true and then false to fully return to the menu. Both paths hide the Next and Replay
	/// buttons.
	/// </summary>
	public void HideAllSubMenus(bool bShow)
	{
		if(bShow)
		{
			AnimateMainButtons(false);
			
			goQuestRoot.SetActiveRecursively(false);
			goGameOver.SetActiveRecursively(false);
			goCredits.SetActiveRecursively(false);
			goOptions.SetActiveRecursively(false);
			goRules.SetActiveRecursively(false);
			goHighScore.SetActiveRecursively(false);
			goSubMenuButtons.SetActiveRecursively(false);
			goSubMenuButtons2.SetActiveRecursively(false);
			goPopupWindow.SetActiveRecursively(false);
			goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);
			
			winGameBackground.active = false;
			goChallengeScreen.SetActiveRecursively(false);
		}
		else
		{
			ActivateAndPlay(goAnnie, "annie_menu_in", 0.0f);
			ActivateAndPlay(goSign, "sign_menu_in", 0.0f);
			
			goSubMenuSign.SetActiveRecursively(false);
		}
		
		
		NextLevelButton.SetActiveRecursively(false);
		ReplayLevelButton.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// If SkipQuest returns false, the latch is cleared first so that GameOverMoreCrystalsPressed
	/// passes its own isDone check and opens the store on the crystals page. Either way, analytics
	/// records whether the skip worked.
	/// </summary>
	void SkipQuestPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			Dictionary <string, string> flurryEvent = new Dictionary<string, string>();
			flurryEvent.Add("Source Screen", "Main Menu");

			if(!match3.GetComponent<M3QuestTracker>().SkipQuest())
			{
				ResetDone();
				GameOverMoreCrystalsPressed();
				flurryEvent.Add("Successful", "No");
			}
			else
			{
				goQuestRoot.GetComponent<QuestManager>().Refresh();
				flurryEvent.Add("Successful", "Yes");
			}
			
			FlurryManager.ReportEvent("Skipped quest", flurryEvent);
		}
	}
	
	/// <summary>
	/// Timing is staggered: the main buttons, Annie and the sign leave at once, the sub-menu
	/// buttons come in at 0.5 s, and the sub-menu sign and options panel at 0.75 s.
	/// </summary>
	void OptionsButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			AnimateMainButtons(false);
			
			ActivateAndPlay(goSubMenuSign, "SubMenu_in", 0.75f);	
			
			ActivateAndPlay(goAnnie, "annie_menu_out", 0.0f);
			ActivateAndPlay(goSign, "sign_menu_out", 0.0f);
			
			ActivateAndPlay(goSubMenuButtons, "SubMenuButtonsOptions_in", 0.5f);
			
			goQuestRoot.GetComponent<QuestManager>().Show(false);
			
			ActivateAndPlay(goOptions, "Options_in", 0.75f);
			
			optionsMgr.PreDisplayOptions();
			
			
			FlurryManager.ReportEvent("Viewed options");
		}
	}
	
	/// <summary>
	/// Same pattern as the options screen, but it uses the second sub-menu button row and the
	/// high-score panel, which appears at 0.75 s.
	/// </summary>
	void HighScoreButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			ActivateAndPlay(goAnnie, "annie_menu_out", 0.0f);
			ActivateAndPlay(goSign, "sign_menu_out", 0.0f);
			
			ActivateAndPlay(goSubMenuSign, "SubMenu_in", 1.0f);	
			
			ActivateAndPlay(goSubMenuButtons2, "SubMenuButtons2_in", 0.0f);	
			NextLevelButton.SetActiveRecursively(false);
			ReplayLevelButton.SetActiveRecursively(false);
			popupMessage.SetActive(false);
			AnimateMainButtons(false);
			
			goQuestRoot.GetComponent<QuestManager>().Show(false);
			
			ActivateAndPlay(goHighScore, "Highscore_in", 0.75f);
			
			FlurryManager.ReportEvent("Viewed high scores");
		}
	}
	/// <summary>
	/// Opens the sub-menu with credits showing, then after 0.5 s PressRules simulates a click on
	/// the rules button.
	/// </summary>
	void OptionsThenRules()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			
			AnimateMainButtons(false);
			
			ActivateAndPlay(goAnnie, "annie_menu_out", 0.0f);
			ActivateAndPlay(goSign, "sign_menu_out", 0.0f);
			
			goQuestRoot.GetComponent<QuestManager>().Show(false);
			goSubMenuButtons.SetActiveRecursively(true);
			goOptions.SetActiveRecursively(false);
			goRules.SetActiveRecursively(false);
			goCredits.SetActiveRecursively(true);
			
			Invoke ("PressRules", 0.5f);
		}
	}
	
	/// <summary>
	/// The latch is cleared first so that the handler reached by the simulated click is not blocked
	/// by the latch OptionsThenRules set. GameObject.Find only finds active objects, so both
	/// buttons must be active by now.
	/// </summary>
	void PressRules()
	{
		ResetDone();
		GameObject.Find("ButtonRules").SendMessage("SendClick",SendMessageOptions.DontRequireReceiver);
		
		GameObject.Find("ButtonBack").transform.localPosition = new Vector3(222.0205f, -317.0f, 0.0f);
	}
	
	/// <summary>
	/// Shows the rules panel but keeps its text child hidden.
	/// </summary>
	void RulesButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			goOptions.SetActiveRecursively(false);
			goCredits.SetActiveRecursively(false);
			goRules.SetActiveRecursively(true);
			goRulesText.SetActiveRecursively(false);
		}
	}
	
	void SubOptionsButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			goRules.SetActiveRecursively(false);
			goCredits.SetActiveRecursively(false);
			goOptions.SetActiveRecursively(true);
			
			optionsMgr.PreDisplayOptions();
		}
	}
	
	void CreditsButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			goOptions.SetActiveRecursively(false);
			goRules.SetActiveRecursively(false);
			goCredits.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// The target screen depends on which screen is visible. If the game-over label is showing, it
	/// leaves game over. If the new-game button or the story map is showing, it cancels the new
	/// game. Otherwise it returns to the main buttons and hides credits.
	/// </summary>
	void BackButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			if(gameOverTopLabel.gameObject.active)
			{
				GameOverInactive();
			}
			else if(goNewGameBigButton.active || goStoryMapScreen.active)
			{
				CancelNewGame();
			}
			else
			{
				AnimateMainButtons(true);
				goCredits.SetActiveRecursively(false);
			}

		}
	}
	
	/// <summary>
	/// Back button for the second sub-menu row (high scores and game over). It restores the main
	/// buttons and hides those panels directly.
	/// </summary>
	void BackButton2Pressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			AnimateMainButtons(true);
			goCredits.SetActiveRecursively(false);
			goHighScore.SetActiveRecursively(false);
			goGameOver.SetActiveRecursively(false);
			goSubMenuButtons2.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Leaves the game-over screen. In story mode, after the last level, it goes to the win screen
	/// instead. Otherwise it rebuilds the menu and may offer the rating dialog.
	/// </summary>
	void GameOverInactive()
	{
		// hand it over to done screen if possible
		if(bStoryMode && MapScreen.StoryModeGameLastLevelPlayed())
		{
			GameOverWinScreen();
			return;
		}
		
		SetupMenu();
		goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);
		
		goGameOver.SetActiveRecursively(false);
		gameOverChallengeModeRoot.SetActiveRecursively(false);
		gameOverStoryModeRoot.SetActiveRecursively(false);
		
		goMainButtons.SetActiveRecursively(true);
		goQuestRoot.SetActiveRecursively(false);
		
		ActivateAndPlay(goAnnie, "annie_menu_in", 0.0f);
		ActivateAndPlay(goSign, "sign_menu_in", 0.0f);
		ActivateAndPlay(goSubMenuSign, "SubMenu_out", 0.0f);
		ActivateAndPlay(goSubMenuButtons2, "SubMenuButtons2_GameOver_out", 0.0f);
		
		NextLevelButton.SetActiveRecursively(false);
		ReplayLevelButton.SetActiveRecursively(false);
		
		AnimateMainButtons(true);
		
		// NumPlaySessions goes up on each new game in GotoGameLevel. After the third new game it
		// is 3, which is greater than 2, so the prompt appears unless ShownRating is already set.
		if(PlayerPrefsX.GetInt("NumPlaySessions", false) > 2 && !PlayerPrefsX.GetBool("ShownRating", false))
		{
			SetupRateGamePopup();
			ActivateAndPlay(goDropdownDialog, "MoreGames_in", 0.0f);
		}
	}
	
	/// <summary>
	/// Entered from Match3Ended. It switches to the menu music at the saved volume, clears every
	/// menu screen and dialog, plays the game-over intro animations, and then starts
	/// GameOverUICoroutine to count up the results.
	/// </summary>
	void GameOverActive(int score)
	{
		musicSource.Stop();
		musicSource.clip = musicMainMenu;
		musicSource.volume = PlayerPrefsX.GetFloat("musicVolume", 1.0f, false);
		musicSource.Play();
		
		goChallengeScreen.SetActiveRecursively(false);
		goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);	
		
		goDropdownDialog.SetActiveRecursively(false);
		DropDownDialog.PopupClosed -= DismissRatingsDialog;
		
		popupMessage.SetActive(false);
		
		goNewGameBigButton.SetActiveRecursively(false);
		goAnnie.SetActiveRecursively(false);
		goSign.active = false;
		goMainButtons.SetActiveRecursively(false);
		goOptions.SetActiveRecursively(false);
		goCredits.SetActiveRecursively(false);
		goRules.SetActiveRecursively(false);
		goSubMenuButtons.SetActiveRecursively(false);
		goHighScore.SetActiveRecursively(false);
		goQuestRoot.SetActiveRecursively(false);
		goPopupWindow.SetActiveRecursively(false);
		
		ActivateAndPlay(goGameOver, "GameOver_in", 0.0f);	
		ActivateAndPlay(goSubMenuSign, "SubMenu_in", 0.0f);
		ActivateAndPlay(goSubMenuButtons2, "SubMenuButtons2_GameOver_out", 0.0f);
		
		// Story mode always shows the story bottom buttons. In challenge mode the game-over button
		// row appears only after the first game; on the very first game this call only sets the
		// flag.
		if(bStoryMode)
		{
			ActivateAndPlay(goSubMenuButtons2, "StoryModeButtonsBottom", 0.0f);
			PlayerPrefsX.SetBool("PlayedFirstGame", true);
		}
		else
		{
			if(PlayerPrefsX.GetBool("PlayedFirstGame", false))
			{
				ActivateAndPlay(goSubMenuButtons2, "SubMenuButtons2_GameOver_in", 0.0f);	
			}
			else
			{
				PlayerPrefsX.SetBool("PlayedFirstGame", true);	
			}
			
			gameOverGoals.GetComponent<QuestManager>().Refresh();
		}
		gameOverGoals.gameObject.active = false;
		
		StartCoroutine(GameOverUICoroutine(score));
	}
	
	/// <summary>
	/// Runs the game-over counting sequence. In challenge mode the score counts for 4 s (waiting 2
	/// s), then in both modes gold counts for 2 s (wait 1 s) and crystals for 1 s (wait 1 s). Then
	/// come the goals and totals clips and the flying counters, and finally the totals and the
	/// high-score entry.
	/// </summary>
	IEnumerator GameOverUICoroutine(int score)
	{
		bool earnedHighScore = false;
		
		UpdateCurrency goGoldSource = null;
		UpdateCurrency goCrystalsSource = null;
		UpdateCurrency goGoldFlySource = null;
		UpdateCurrency goCrystalFlySource = null;
		
		if(!bStoryMode)
		{
			// A return of 0 or more counts as earning a high score; a negative value means the
			// score did not place.
			earnedHighScore = highScoreTable.TestScore(score) >= 0;
			
			if(earnedHighScore)
			{
				popupMessage.Display(Language.Get("EARNED_HIGHSCORE"), 5.0f);
				
				// The store button stays hidden until name entry finishes in Update.
				goStoreBigButton.SetActiveRecursively(false);
			}
			else
			{
				inputScore = 0;
			}
			
			// Challenge and story mode have separate sets of gold and crystal counters; later
			// steps use whichever set is picked here.
			goGoldSource = gameOverGameGold;
			goCrystalsSource = gameOverGameCrystals;
			goGoldFlySource = gameOverGameGoldFly;
			goCrystalFlySource = gameOverGameCrystalsFly;
			
			gameOverTopLabel.text = Language.Get("GAMEOVER_CHALLENGE");
		}
		else
		{
			goGoldSource = gameOverGameGoldStory;
			goCrystalsSource = gameOverGameCrystalsStory;
			goGoldFlySource = gameOverGameGoldFlyStory;
			goCrystalFlySource = gameOverGameCrystalsFlyStory;
			
			// story mode level completed
			gameOverLevelNum.text = "第"+(MapScreen.lastLevelIndex+1)+"关";
			
			// The level label just above adds one to the zero-based lastLevelIndex, so index 4
			// shows level 5. Star counts 0 to 3 each choose a headline; any other value leaves the
			// previous text.
			switch(MapScreen.lastGameStars)
			{
			case 0:
				gameOverTopLabel.text = Language.Get("GAMEOVER_STORY_END0");
				break;
			case 1:
				gameOverTopLabel.text = Language.Get("GAMEOVER_STORY_END1");
				break;
			case 2:
				gameOverTopLabel.text = Language.Get("GAMEOVER_STORY_END2");
				break;
			case 3:
				gameOverTopLabel.text = Language.Get("GAMEOVER_STORY_END3");
				break;
			default:
				break;
			}
		}
		
		// Next Level needs story mode, at least one star and a selected level that is not the last
		// one. Replay needs only story mode.
		NextLevelButton.SetActiveRecursively   (bStoryMode && MapScreen.lastGameStars > 0 && !MapScreen.LastLevelSelected());
		ReplayLevelButton.SetActiveRecursively(bStoryMode);
		gameOverChallengeModeRoot.SetActiveRecursively(!bStoryMode);
		gameOverStoryModeRoot.SetActiveRecursively(bStoryMode);
		
		if(bStoryMode)
		{
			// refresh the information here
			gameOverStoryInfo.DrawStuff(match3.prefHelper.saveGold, match3.prefHelper.saveCrystals, M3Customer.customersServedLastGame);
			gameStoryModeAward.GetComponent<StoryModeAward>().CheckVisibleOnLevelCompleted();
			
			// set the stars
			for(int i = 0; i < 3; ++i)
			{
				// A star shows when its index is below the earned count; for 2 stars, stars 0 and
				// 1 show and star 2 does not.
				gameOverStars[i].active = i < MapScreen.lastGameStars;
			}
		}
		
		// The totals first show the stored balance minus this game's earnings. For example, 500
		// stored and 120 earned shows 380, then jumps to 500 after the fly animation, so the
		// earnings appear to be added.
		gameOverTotalGold.SetImmediate(match3.prefHelper.storeGold - match3.prefHelper.saveGold);
		gameOverTotalCrystals.SetImmediate(match3.prefHelper.storeCrystals - match3.prefHelper.saveCrystals);
		
		if(!bStoryMode)
		{
			gameOverGameScore.SetImmediate(0);
		}
		
		goGoldSource.SetImmediate(0);
		goCrystalsSource.SetImmediate(0);
		
		// The fly counters are hidden and placed on top of their source counters so their
		// animation starts from there.
		goGoldFlySource.gameObject.active   = false;
		goGoldFlySource.transform.position  = goGoldSource.transform.position;
		
		goCrystalFlySource.gameObject.active= false;
		goCrystalFlySource.transform.position = goCrystalsSource.transform.position;
		
		if(!bStoryMode)
		{
			gameOverGameScore.SetCountTo(score, 4.0f);
			yield return new WaitForSeconds(2.0f);
		}
		
		goGoldSource.SetCountTo(match3.prefHelper.saveGold, 2.0f);
		yield return new WaitForSeconds(1.0f);

		goCrystalsSource.SetCountTo(match3.prefHelper.saveCrystals, 1.0f);
		yield return new WaitForSeconds(1.0f);

		// Indexing the legacy Animation component gives each clip's state. AddMixingTransform
		// limits the clip to that sub-tree, and enabling it at full weight plays it alongside
		// other clips.
		AnimationState AnimationGoals = goGameOver.animation["GameOver_goals_in"]; //Goal
		AnimationState AnimationTotals = goGameOver.animation["GameOver_totals_in"]; //Totals
		
		if(!bStoryMode)
		{
			AnimationGoals.AddMixingTransform(goGameOver.transform.Find("ChallengeModeGameOverRoot/GameOver_Goal_root"));
			AnimationGoals.weight = 1;
			AnimationGoals.enabled = true;
		}
		
		yield return new WaitForSeconds(0.5f);

		AnimationTotals.AddMixingTransform(goGameOver.transform.Find("GameoverRoot_left"));
		AnimationTotals.weight = 1;
		AnimationTotals.enabled = true;

		yield return new WaitForSeconds(0.5f);
		
		goGoldFlySource.gameObject.active = true;
		goGoldFlySource.SetImmediate(match3.prefHelper.saveGold);
		goGoldFlySource.animation.Play();

		goCrystalFlySource.gameObject.active = true;
		goCrystalFlySource.SetImmediate(match3.prefHelper.saveCrystals);
		goCrystalFlySource.animation.Play();
		
		// Waits for the length of the gold fly clip before the totals are updated.
		yield return new WaitForSeconds(goGoldFlySource.animation.clip.length);
		
		if(!bStoryMode)
		{	
			// update goals TO AWARD
	        if( gameOverGoals.questTracker.currGoalComplete )
	        {
	            // Quest rewards are given only in challenge mode and only if the current goal is
	            // complete, before the goals panel refreshes.
	            gameOverGoals.questTracker.AwardQuestRewards();
	        }
			gameOverGoals.GetComponent<QuestManager>().Refresh();
		}
		
		goGoldFlySource.gameObject.active = false;
		goCrystalFlySource.gameObject.active = false;
		
		gameOverTotalGold.SetImmediate(match3.prefHelper.storeGold);
		gameOverTotalCrystals.SetImmediate(match3.prefHelper.storeCrystals);
		
		// The keyboard opens with the last name filled in; Update adds the score when typing is
		// done. Without a high score, the store button comes back now.
		if(earnedHighScore)
		{
			inputScore = score;
			keyboard = TouchScreenKeyboard.Open(inputName, TouchScreenKeyboardType.ASCIICapable);
		}
		else
		{
			goStoreBigButton.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Sends one analytics event per finished story level, with each value turned into a string.
	/// </summary>
	void ReportStoryGameOverInfo(int Level, int Stars, int Gold, int Crystals, int Customers)
	{
		Dictionary <string, string> flurryEvent = new Dictionary<string, string>();
		flurryEvent.Add("Level", Level.ToString());
		flurryEvent.Add("Stars", Stars.ToString());
		flurryEvent.Add("Gold Earned", Gold.ToString());
		flurryEvent.Add("Crystals Earned", Crystals.ToString());
		flurryEvent.Add("Customers Earned", Customers.ToString());
		
		FlurryManager.ReportEvent("Story Level", flurryEvent);
	}
	
	/// <summary>
	/// Leaves game over through GameOverInactive, then opens the store and jumps to its gold page.
	/// </summary>
	void GameOverMoreGoldPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
				
			FlurryManager.ReportEvent("More gold pressed from game over");
			
			GameOverInactive();
			goStoreManager.GetComponent<StoreManager>().StoreButtonPressed();
			goStoreManager.GetComponent<StoreManager>().MoreGoldPressed();
		}
	}
	
	void GameOverMoreCrystalsPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			FlurryManager.ReportEvent("More crystals pressed from game over");
			
			GameOverInactive();
			goStoreManager.GetComponent<StoreManager>().StoreButtonPressed();
			goStoreManager.GetComponent<StoreManager>().MoreCrystalsPressed();
		}
	}
	
	/// <summary>
	/// Unlike SkipQuestPressed, a successful skip here also leaves the game-over screen. A failed
	/// skip opens the crystals store page.
	/// </summary>
	void GameOverSkipQuestPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			Dictionary <string, string> flurryEvent = new Dictionary<string, string>();
			flurryEvent.Add("Source Screen", "Game Over");
			
			if(!match3.GetComponent<M3QuestTracker>().SkipQuest())
			{
				ResetDone();
				GameOverMoreCrystalsPressed();
				flurryEvent.Add("Successful", "No");
			}
			else
			{
				GameOverInactive();
				flurryEvent.Add("Successful", "Yes");
			}
			
			FlurryManager.ReportEvent("Skipped quest", flurryEvent);
		}	
	}
	
	/// <summary>
	/// Selects the level after the one just played, forces story mode, and opens the start page,
	/// which shows the map on that level's page.
	/// </summary>
	void NextLevel()
	{
		StoryLevelItem.SetNextLevel(MapScreen.lastLevelIndex + 1);
		bStoryMode = true;
		
		goGameOver.SetActiveRecursively(false);
		gameOverChallengeModeRoot.SetActiveRecursively(false);
		gameOverStoryModeRoot.SetActiveRecursively(false);
		goQuestRoot.SetActiveRecursively(false);
		
		ActivateAndPlay(goSubMenuSign, "SubMenu_out", 0.0f);
		
		NextLevelButton.SetActiveRecursively(false);
		ReplayLevelButton.SetActiveRecursively(false);
		
		goStoreBigButton.SetActiveRecursively(false);
		
		GotoStartGamePage();
	}
	
	/// <summary>
	/// Starts the same level again straight away, without going through the map.
	/// </summary>
	void ReplayLevel()
	{
		StoryLevelItem.SetNextLevel(MapScreen.lastLevelIndex);
		CallNewLevel();
	}
	
	/// <summary>
	/// Escape handling, in order of priority: close the store; cancel a new game or the map; close
	/// an open sub-screen; otherwise run a two-press quit. The first press calls the Android
	/// activity's ifquit method and sets the flag; the next press quits.
	/// </summary>
	void HandleBackButton()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			if(goStoreManager.GetComponent<StoreManager>().IsStoreVisible())
			{
				goStoreManager.GetComponent<StoreManager>().StoreButtonPressed();
			}
			else if(goNewGameBigButton.active || goStoryMapScreen.active)
			{
				CancelNewGame();
			}
			else if(goOptions.active || goGameOver.active || goHighScore.active || goRules.active)
			{
				// Calling it with true hides every panel, and calling it with false then brings
				// Annie and the sign back.
				HideAllSubMenus(true);
				
				HideAllSubMenus(false);
				
				AnimateMainButtons(true);
			}
			else
			{
				if(!ifquit)
				{
					StartCoroutine(AutoCtrl.waitfortime());
			        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");           
			        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			        jo.Call("ifquit","12123");	
					ifquit = true;
				}
				else
				{
					Application.Quit();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the instance recorded in Start, or null before then.
	/// </summary>
	public static MainMenuManager Get() // it's a pleasure to know you
	{
	    return _instance; 
	}

	/// <summary>
	/// Restores the default routing for Next Level and Replay, their labels (child index 1 holds
	/// the label) and their sprites, then hides both. GotoStartGamePage, GameOverWinScreen and
	/// NewGameBigButtonPressed call it to undo the map-screen mapping.
	/// </summary>
	public void ResetNextRetryButtons()
	{
		NextLevelButton.GetComponent<UIButtonMessage>().functionName = "NextLevel";
		NextLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "下一关";
		
		ReplayLevelButton.GetComponent<UIButtonMessage>().functionName = "ReplayLevel";
		ReplayLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "重玩";
		
		ReplayLevelButton.GetComponent<UIImageButton>().normalSprite = "button_blank_up";
		ReplayLevelButton.GetComponent<UIImageButton>().hoverSprite = "button_blank_up";
		ReplayLevelButton.GetComponent<UIImageButton>().pressedSprite = "button_blank_down";
		ReplayLevelButton.GetComponent<UIImageButton>().target.spriteName = "button_blank_up";
		
		NextLevelButton.SetActiveRecursively(false);
		ReplayLevelButton.SetActiveRecursively(false);
	}

	/// <summary>
	/// On the map, the two buttons become Rules and Story. If the current page is locked, the Story
	/// button gets the locked sprite and no function name.
	/// </summary>
	public void RemapNextRetryForMapscreen()
	{
		string replayBtnCall = "MapStory";
		string spriteUp 	 = "button_blank_up";
		string spriteDown	 = "button_blank_down";

		NextLevelButton.GetComponent<UIButtonMessage>().functionName = "MapRules";
		NextLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "规则";
		
		ReplayLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "故事模式";
		
		if(!MapScreen.IsStoryPageUnlocked(MapScreen.CurrentPage))
		{
			spriteUp = "button_blank_locked";
			spriteDown = "button_blank_locked";
			replayBtnCall = string.Empty;
		}
		ReplayLevelButton.GetComponent<UIButtonMessage>().functionName = replayBtnCall;
		ReplayLevelButton.GetComponent<UIImageButton>().normalSprite = spriteUp;
		ReplayLevelButton.GetComponent<UIImageButton>().hoverSprite = spriteUp;
		ReplayLevelButton.GetComponent<UIImageButton>().pressedSprite = spriteDown;
		ReplayLevelButton.GetComponent<UIImageButton>().target.spriteName = spriteUp;
		
		NextLevelButton.SetActiveRecursively(true);
		ReplayLevelButton.SetActiveRecursively(true);
	}

	/// <summary>
	/// Returns from a rules or story text page to the map with the default map buttons.
	/// </summary>
	void ShowMap()
	{
		MapScreen mscreen = goStoryMapScreen.GetComponent<MapScreen>();
		RemapNextRetryForMapscreen();
		mscreen.textRoot.SetActiveRecursively(false);
		mscreen.SetActive(true);
	}

	/// <summary>
	/// Remapping first resets the Story button, which MapStory may have turned into a back button.
	/// Then the map is replaced by the rules text, and Next becomes the way back to the map.
	/// </summary>
	void MapRules()
	{
		RemapNextRetryForMapscreen();

		MapScreen m = goStoryMapScreen.GetComponent<MapScreen>();
		m.MapContentRoot.SetActiveRecursively(false);

		NextLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "回到地图";
		NextLevelButton.GetComponent<UIButtonMessage>().functionName = "ShowMap";
		
		m.textRoot.SetActiveRecursively(true);
		m.TextBox.text = Language.Get("STORY_MODE_RULES");
	}
	
	/// <summary>
	/// Shows the story text for the current map page in place of the map; page 0 or any unlisted
	/// page shows the main intro.
	/// </summary>
	void MapStory()
	{
		RemapNextRetryForMapscreen();

		MapScreen m = goStoryMapScreen.GetComponent<MapScreen>();
		m.MapContentRoot.SetActiveRecursively(false);

		ReplayLevelButton.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = "回到地图";
		ReplayLevelButton.GetComponent<UIButtonMessage>().functionName = "ShowMap";
		
		m.textRoot.SetActiveRecursively(true);
		switch(MapScreen.CurrentPage)
		{
			case 0:
			default: m.TextBox.text = Language.Get("MAIN_INTRO");  break;
			case 1: m.TextBox.text = Language.Get("STORY_FARM"); break;
			case 2: m.TextBox.text = Language.Get("STORY_FOREST"); break;
			case 3: m.TextBox.text = Language.Get("STORY_CASTLE"); break;
		}
	}
	
	/// <summary>
	/// Plays a one-shot sound on the instance's sfx source at the saved sfxVolume, defaulting to
	/// 1.0.
	/// </summary>
	public static void PlayMenuSound(AudioClip sound)
	{
		_instance.sfxSource.PlayOneShot(sound, PlayerPrefsX.GetFloat("sfxVolume", 1.0f, false));
	}
	
	/// <summary>
	/// Lets the options screen apply a new music volume right away.
	/// </summary>
	public static void UpdateMusicVolume()
	{
		_instance.musicSource.volume = PlayerPrefsX.GetFloat("musicVolume", 1.0f, false);
	}
	
	/// <summary>
	/// A finished name entry is handled before Escape. The score is added once, the table is
	/// redrawn and keyboard is cleared so the next frame does not add it again.
	/// </summary>
	void Update() {
		if(keyboard != null && keyboard.done)
		{
			inputName = keyboard.text;
			highScoreTable.AddScore(inputName, inputScore);
			highScoreTable.SetupDisplay();
			keyboard = null;
			goStoreBigButton.SetActiveRecursively(true);
		}
		else if(Input.GetKeyDown(KeyCode.Escape))
		{
			HandleBackButton();
		}
	}
	
	
	
	/// <summary>
	/// Opens the reset-game popup; PopupOk and PopupClosed answer it.
	/// </summary>
	public void PromptResetGame()
	{
		goQuestRoot.GetComponent<QuestManager>().Show(false);
		
		AnimateMainButtons(false);
		
		ActivateAndPlay(goPopupWindow, "popup_show", 0.0f);
		popupBodyText.text = Language.Get("GAMERESET_QUESTION");
	}
	
	/// <summary>
	/// Drops the saved game by clearing saveExists, starts a timed analytics event, hides the popup
	/// once its hide clip ends, and opens the store.
	/// </summary>
	void PopupOk()
	{
		match3.prefHelper.saveExists = false;
		FlurryManager.ReportTimedEvent("Reset game in progress");
		
		goPopupWindow.animation.Play("popup_hide");
		Invoke("DeactivatePopup", goPopupWindow.animation.GetClip("popup_hide").length);
		
		// pop open the store
		goStoreManager.SendMessage("StoreButtonPressed");
	}
		
	/// <summary>
	/// Cancelling the popup brings the main buttons back and hides the popup once its hide clip
	/// ends.
	/// </summary>
	void PopupClosed()
	{
		AnimateMainButtons(true);
		
		goPopupWindow.animation.Play("popup_hide");
		Invoke("DeactivatePopup", goPopupWindow.animation.GetClip("popup_hide").length);
	}
	
	void DeactivatePopup()
	{
		goPopupWindow.SetActiveRecursively(false);
	}

	/// <summary>
	/// The bStoryMode parameter hides the field of the same name. A new game passes it to
	/// StartNewGame and adds one to NumPlaySessions. Continuing ignores it and uses the saved
	/// saveStoryModeActive pref instead.
	/// </summary>
	void GotoGameLevel(bool bStartNewGame, bool bStoryMode)
	{
		goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);
		goChallengeScreen.SetActiveRecursively(false);
		popupMessage.SetActive(false);
		
		MainMenuSceneRoot.SetActiveRecursively(false);
		
		// set the correct music setings
		musicSource.Stop();
		musicSource.clip = musicInGame;
		musicSource.volume = PlayerPrefsX.GetFloat("musicVolume", 1.0f, false);
		musicSource.Play();
		
		Match3Root.SetActiveRecursively(true);
		InGameMenuRoot.SetActiveRecursively(true);

		if(bStartNewGame)
		{
			lastFlurryLevelEvent = "Start new game";
		}
		else
		{
			lastFlurryLevelEvent = "Continue existing game";
		}
		
		FlurryManager.ReportTimedEvent(lastFlurryLevelEvent);
		
		if(bStartNewGame)
		{
			StartCoroutine(match3.StartNewGame(bStoryMode));
			
			// increment number of play sessions by 1
			int playSessions = PlayerPrefsX.GetInt("NumPlaySessions", false);
			PlayerPrefsX.SetInt("NumPlaySessions", playSessions + 1, false);
		}
		else
		{
			match3.ContinueGame(PlayerPrefsX.GetBool("saveStoryModeActive", false));
		}
	}
	
	/// <summary>
	/// Shows the continue hint once; after that the informAboutContinue pref stays true.
	/// </summary>
	void NotifyPlayerOfContinue()
	{
		if(!PlayerPrefsX.GetBool("informAboutContinue", false, false))
		{
			popupMessage.Display(Language.Get("GAMECONTINUE_INFO"), 10.0f);
			PlayerPrefsX.SetBool("informAboutContinue", true);
		}
	}
	
	/// <summary>
	/// Called when a match ends. It stops music and timed analytics and swaps the gameplay roots
	/// for the menu scene. ShowScorePage then chooses between the game-over screen (plus a story
	/// analytics report) and the plain menu with the continue hint.
	/// </summary>
	public void Match3Ended(bool ShowScorePage, int lastScore)
	{
		popupMessage.SetActive(false);
		musicSource.Stop();

		if(lastFlurryLevelEvent.Length > 0)
		{
			FlurryManager.EndTimedEvent(lastFlurryLevelEvent);
		}
		
		UpdateStoreDisplayCurrency();
		
		InGameMenuRoot.SetActiveRecursively(false);
		Match3Root.SetActiveRecursively(false);

		MainMenuSceneRoot.SetActiveRecursively(true);
		
		goStoreBigButton.SetActiveRecursively(true);
		
		if(ShowScorePage)
		{
			GameOverActive(lastScore);
			
			if(bStoryMode)
			{
				ReportStoryGameOverInfo(MapScreen.lastLevelIndex, MapScreen.lastGameStars, match3.prefHelper.saveGold, match3.prefHelper.saveCrystals, M3Customer.customersServedLastGame); 
			}
		}
		else
		{	
			SetupMenu();
			AnimateMainButtons(true);
			NotifyPlayerOfContinue();
		}
	}
	
	/// <summary>
	/// Backs out of the new-game flow, whether from the challenge screen or the map, to the rebuilt
	/// main menu.
	/// </summary>
	void CancelNewGame() {
		goStaticStoreBackground.active = true;
		
		if(!goStoryMapScreen.active) // this shouldn't trigger if were cancelling from mapscreen..
		{
			goChallengeScreen.GetComponent<Animation>().Play("CancelNewGame"); 
		}
		
		goStoryMapScreen.SetActiveRecursively(false);
		goNewGameBigButton.SetActiveRecursively(false);
		
		goStoreBigButton.SetActiveRecursively(true);
		
		SetupMenu();
		
		popupMessage.SetActive(false);
		
		AnimateMainButtons(true);
		
		winGameBackground.active = false;
	}
	
	/// <summary>
	/// Reuses the challenge screen to show the story ending text on the win background, with
	/// default Next and Replay routing and no quest panel.
	/// </summary>
	void GameOverWinScreen()
	{
		goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);	
		
		goGameOver.SetActiveRecursively(false);
		gameOverChallengeModeRoot.SetActiveRecursively(false);
		gameOverStoryModeRoot.SetActiveRecursively(false);
		
		AnimateMainButtons(false);
		
		goStoreBigButton.SetActiveRecursively(true);
		
		goChallengeModeText.text = Language.Get("STORY_END");
		
		ActivateAndPlay(goChallengeScreen, "storyscreen_in", 0.0f);
		
		winGameBackground.active = true;
		newGameBackground.active = false;
		
		ResetNextRetryButtons();
		
		goQuestRoot.SetActiveRecursively(false);
	}
	
	void ResetDone() {
		isDone = false;	
	}
	
	/// <summary>
	/// Asks for the mode with the drop-down dialog: Yes starts story mode and No starts challenge
	/// mode. If there is no DropDownDialog component, it goes straight to the start page with
	/// challenge mode, which was set just above.
	/// </summary>
	void NewGamePressed()
	{
		if(!isDone)
		{
			isDone = true;
			bStoryMode = false;
			Invoke ("ResetDone", 1.0f);

			DropDownDialog dropdownDlg = goDropdownDialog.GetComponent<DropDownDialog>();
			if(dropdownDlg == null)
			{
				// We tried to pop up a dialog which doesn't exist 
				GotoStartGamePage();
				return;
			}

			// hook up the callbacks for the yes/no buttons
			dropdownDlg.yesButton.GetComponent<UIButtonMessage>().target = this.gameObject;
			dropdownDlg.noButton.GetComponent<UIButtonMessage>().target = this.gameObject;
			dropdownDlg.yesButton.GetComponent<UIButtonMessage>().functionName = "StartStoryModeGame";
			dropdownDlg.noButton.GetComponent<UIButtonMessage>().functionName = "StartChallengeModeGame";
			// Closing the dialog runs DismissNewGameDialog, which removes this handler again;
			// CommonStartupStuff also removes it when a mode is chosen.
			DropDownDialog.PopupClosed += DismissNewGameDialog;
			
			dropdownDlg.yesButton.SetActiveRecursively(true);
			dropdownDlg.noButton.SetActiveRecursively(true);
			dropdownDlg.yesButtonText.text = Language.Get("STARTGAME_OPTION1");
			dropdownDlg.noButtonText.text = Language.Get("STARTGAME_OPTION2");
			dropdownDlg.textLabel.text = Language.Get("STARTGAME_QUESTION");
			// it seems to have moved the label down a tiny 4 pixels -- so fix that up now
			Vector3 textPos = dropdownDlg.textLabel.transform.localPosition;
			textPos.z = 0.0f;
			dropdownDlg.textLabel.transform.localPosition = textPos;
			
			ActivateAndPlay(goDropdownDialog, "MoreGames_in", 0.0f);
			NextLevelButton.SetActiveRecursively(false);
			ReplayLevelButton.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Removes itself and parks and hides the dialog, as the other dialog-closing paths do.
	/// </summary>
	void DismissNewGameDialog(System.Object sender, System.EventArgs e) {
		DropDownDialog.PopupClosed -= DismissNewGameDialog;
		
		Vector3 newpos = new Vector3(0.0f, 1000.0f, 0.0f);
		goDropdownDialog.transform.position = newpos;
		goDropdownDialog.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Shared first step for both modes: Annie and the sign leave, and the mode dialog is unhooked
	/// and parked out of view.
	/// </summary>
	void CommonStartupStuff()
	{
		goSign.GetComponent<Animation>().Play("sign_menu_out");
		goAnnie.GetComponent<Animation>().Play("annie_menu_out");
		
		DropDownDialog.PopupClosed -= DismissNewGameDialog;
		// move the dropdown ad out of the way
		Vector3 newpos = new Vector3(0.0f, 1000.0f, 0.0f);
		goDropdownDialog.transform.position = newpos;
		goDropdownDialog.SetActiveRecursively(false);
	}
	
	void StartStoryModeGame()
	{
		CommonStartupStuff();
		bStoryMode = true;
		GotoStartGamePage();
	}
	
	void StartChallengeModeGame()
	{
		CommonStartupStuff();
		bStoryMode = false;
		GotoStartGamePage();
	}
	
	/// <summary>
	/// In story mode the map opens on the page holding the selected level, found by integer
	/// division; level 7 with 5 levels per page gives page 1. In challenge mode the rules screen
	/// shows, and the quest panel appears only when the tracker has a goal.
	/// </summary>
	void GotoStartGamePage()
	{
		AnimateMainButtons(false);
		
		goStoreBigButton.SetActiveRecursively(false);
    		    		
		goNewGameBigButton.SetActiveRecursively(true);
		
		goQuestRoot.GetComponent<QuestManager>().Show(false);
		
		ActivateAndPlay(goSubMenuButtons2, "StoryModeButtonsBottom", 0.0f);
		
		if(bStoryMode)
		{
			goStoryMapScreen.GetComponent<MapScreen>().SetActive(true);
			
			goStoryMapScreen.GetComponent<MapScreen>().SetPage(StoryLevelItem.selectedLevel / MapScreen.levelsPerPage);
			RemapNextRetryForMapscreen();
		}
		else
		{
			goChallengeModeText.text = Language.Get("CHALLENGE_MODE_RULES");
			
			ActivateAndPlay(goChallengeScreen, "storyscreen_in", 0.0f);
			winGameBackground.active = false;
			newGameBackground.active = true;
			
			ResetNextRetryButtons();
			
			if(goQuestRoot.GetComponent<QuestManager>().questTracker.hasGoal)
			{
				goQuestRoot.SetActiveRecursively(true);
				goQuestRoot.GetComponent<QuestManager>().Show(true);
				goQuestRoot.GetComponent<QuestManager>().Refresh();
			}
			else
			{
				goQuestRoot.SetActiveRecursively(false);
			}
			
		}
	}
	
	/// <summary>
	/// In story mode this starts the selected level at once. In challenge mode it only plays the
	/// challenge screen's exit animation and does not start the match itself.
	/// </summary>
	void NewGameBigButtonPressed()
	{
		if(!isDone)
		{
			isDone = true;
			Invoke ("ResetDone", 1.0f);
			
			goSubMenuButtons2.SetActiveRecursively(false);
			
			if(bStoryMode)
			{
				ResetNextRetryButtons();
				goStoryMapScreen.GetComponent<MapScreen>().SetActive(false);
				CallNewLevel();
			}
			else
			{
				goQuestRoot.GetComponent<QuestManager>().Show(false);
				goChallengeScreen.GetComponent<Animation>().Play("storyscreen_out");
				
				winGameBackground.active = false;
				newGameBackground.active = true;
			}
		}
	}
	
	void CallNewLevel()
	{
		GotoGameLevel(true, bStoryMode);
	}
	
	/// <summary>
	/// Resumes the saved game; GotoGameLevel reads the saved mode rather than the value passed
	/// here.
	/// </summary>
	void ContinueGame()
	{
		AnimateMainButtons(false);
		goQuestRoot.GetComponent<QuestManager>().Show(false);
		
		GotoGameLevel(false, bStoryMode);
	}
	
	/// <summary>
	/// Only reports the press and refreshes the store's currency display.
	/// </summary>
	void ShowOpenFeintDashboard()
	{
		FlurryManager.ReportEvent("Pressed OpenFeint Button");
		UpdateStoreDisplayCurrency();
	}
	
	void ShowMoreGames()
	{
		FlurryManager.ReportEvent("Clicked support button");
		UpdateStoreDisplayCurrency();
		Application.OpenURL("http://www.studio-games.example/wwingame.php");
	}
	
	/// <summary>
	/// Fills in the dialog for the rating question and wires Yes and No, but does not show it;
	/// GameOverInactive plays the in-animation afterwards. It returns silently when the component
	/// is missing.
	/// </summary>
	void SetupRateGamePopup()
	{
		DropDownDialog dropdownDlg = goDropdownDialog.GetComponent<DropDownDialog>();
		
		if(dropdownDlg == null)
		{
			return;
		}
		
		// hook up the callbacks for the yes/no buttons
		dropdownDlg.yesButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		dropdownDlg.noButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		dropdownDlg.yesButton.GetComponent<UIButtonMessage>().functionName = "ShowRatingScreen";
		dropdownDlg.noButton.GetComponent<UIButtonMessage>().functionName = "DisableRatingRequest";
		DropDownDialog.PopupClosed += DismissRatingsDialog;
		
		dropdownDlg.yesButton.SetActiveRecursively(true);
		dropdownDlg.noButton.SetActiveRecursively(true);
		dropdownDlg.yesButtonText.text = Language.Get("YES");
		dropdownDlg.noButtonText.text = Language.Get("NO_THANKS");
		dropdownDlg.textLabel.text = Language.Get("RATE_NOW");
		// it seems to have moved the label down a tiny 4 pixels -- so fix that up now
		Vector3 textPos = dropdownDlg.textLabel.transform.localPosition;
		textPos.z = 0.0f;
		dropdownDlg.textLabel.transform.localPosition = textPos;
	}
	
	/// <summary>
	/// Closing the rating dialog any other way counts as declining.
	/// </summary>
	void DismissRatingsDialog(System.Object sender, System.EventArgs e) {
		DisableRatingRequest();	
	}
	
	/// <summary>
	/// Hides the dialog and sets ShownRating so GameOverInactive stops offering it. It also unhooks
	/// the close handler so it runs only once.
	/// </summary>
	public void DisableRatingRequest()
	{		
		// move the dropdown ad out of the way
		Vector3 newpos = new Vector3(0.0f, 1000.0f, 0.0f);
		goDropdownDialog.transform.position = newpos;
		goDropdownDialog.SetActiveRecursively(false);
		
		PlayerPrefsX.SetBool("ShownRating", true, false);
		FlurryManager.ReportEvent("Did not rate the game");
		
		DropDownDialog.PopupClosed -= DismissRatingsDialog;
	}
	
	/// <summary>
	/// Gets the current Android activity and calls its ShareWeiChat method with two share messages
	/// and a link.
	/// </summary>
	public void ShowRatingScreen()
	{
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");           
        activity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
		
        string[] content=
    	{
			"哈哈,我在《女巫的作坊》里拯救了好多村民哦，让我们一起来拯救村民",
			"在女巫的作坊这款游戏中,你有机会做一个救世主拯救村民,让我们行动起来,扮演救世主吧",
    		"http://game.xiaomi.com/"
    	};
        activity.Call("ShareWeiChat",content);
	}
	
	void SecretCreditsButton()
	{
	}
	
	/// <summary>
	/// Tells the store to reload its currency display from prefs after balances change.
	/// </summary>
	public void UpdateStoreDisplayCurrency()
	{
		// make sure we told the store the visual information has changed
		goStoreManager.GetComponent<StoreManager>().UpdateCurrencyFromPrefs();
	}
}
