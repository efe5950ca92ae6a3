/*
 * Drives the main menu through the same input lines as the start program and checks screens, saved
 * options, the back key, links, help pages and small scene components. Each test starts a fresh
 * Game with its own prefs file, and Restart stands in for a new process.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static UISprite Sprite(string path)
	{
		return Game.Object(path).GetComponent<UISprite>();
	}
	
	[Fact]
	public void StartShowsTheLoadingMessageThenTheMenuWithItsMusic()
	{
		using Game game = new Game();
		// The game is quit and built again by hand so the first frames can be checked before
		// Start's one-second wait.
		Engine.Quit();
		int from = game.output.Count;
		Scene.Build();
		Engine.Load();
		Engine.Frame();
		
		Assert.Equal(Language.Get("WAIT_LOADING_STARTUP"), Game.Text("popupMessage/label"));
		// The first frame only shows the loading popup and prints nothing; the menu and its music
		// come with the next frame.
		Assert.Equal(from, game.output.Count);
		Engine.Frame();
		Assert.Null(Game.Object("popupMessage"));
		Assert.Equal(Language.Get("PLAY"), Game.Text("NewGameSmallButtonLabel"));
		Assert.Contains("sound: music_mainmenu 1", game.output.Skip(from));
	}
	
	[Fact]
	public void OptionsSwitchScreensSaveAtOnceAndComeBackOnTheNextStart()
	{
		using Game game = new Game();
		game.Play("click ButtonOptions", "wait 1");
		Assert.NotNull(Game.Object("goOptions"));
		game.Play("click ButtonRules", "wait 1");
		Assert.Equal((false, true), (Game.Object("goOptions") != null, Game.Object("goRules") != null));
		game.Play("click ButtonCredits", "wait 1");
		Assert.Equal((false, true), (Game.Object("goRules") != null, Game.Object("goCredits") != null));
		game.Play("click ButtonSubOptions", "wait 1");
		Assert.Equal((true, false), (Game.Object("goOptions") != null, Game.Object("goCredits") != null));
		
		// Each checkbox and slider is saved at once under its own key, and the music slider also
		// sets the menu's AudioSource volume.
		game.Play("click checkboxHelp", "click checkboxHints", "slide sliderMusic 0.3", "slide sliderSFX 0.6");
		Assert.Equal((false, false, 0.3f, 0.6f), (PlayerPrefsX.GetBool("helpEnabled", true), PlayerPrefsX.GetBool("hintsEnabled", true), PlayerPrefsX.GetFloat("musicVolume", 1f), PlayerPrefsX.GetFloat("sfxVolume", 1f)));
		Assert.Equal(0.3f, Game.Object("MainMenu").GetComponent<AudioSource>().volume);
		Assert.Contains("log: main_menu_buttons_in", game.Said("click ButtonBack", "wait 1"));
		
		int from = game.output.Count;
		game.Restart();
		GameOptionsManager options = Game.Find<GameOptionsManager>();
		// After Restart the option controls are filled from the saved values.
		Assert.Equal((false, false, 0.3f, 0.6f), (options.checkboxHelp.isChecked, options.checkboxHints.isChecked, options.sliderMusic.sliderValue, options.sliderSFX.sliderValue));
		// SetupMenu's "musicVolume" key: the menu music starts at the saved volume
		Assert.Contains("sound: music_mainmenu 0.3", game.output.Skip(from));
		
		game.Play("click ButtonHelp", "wait 1");
		Assert.NotNull(Game.Object("goRules"));
		Assert.Equal(Language.Get("HELP_HOWTOPLAY"), Game.Text("HelpDialog/BodyText"));
	}
	
	[Fact]
	public void BackKeyClosesPagesThenAsksBeforeQuitting()
	{
		using Game game = new Game();
		StoreManager store = Game.Find<StoreManager>();
		game.Play("click goStoreBigButton", "wait 1");
		Assert.True(store.IsStoreVisible());
		game.Play("back", "wait 1");
		Assert.False(store.IsStoreVisible());
		game.Play("click ButtonNewGame", "click noButton", "wait 1");
		Assert.NotNull(Game.Object("goNewGameBigButton"));
		game.Play("back", "wait 1");
		Assert.Null(Game.Object("goNewGameBigButton"));
		game.Play("click ButtonOptions", "wait 1");
		Assert.NotNull(Game.Object("goOptions"));
		game.Play("back", "wait 1");
		Assert.Null(Game.Object("goOptions"));
		Assert.DoesNotContain(game.output, line => line.StartsWith("android: ifquit"));
		
		// At the main menu a first back asks the activity with ifquit, and a second back within
		// the two seconds of waitfortime quits.
		Assert.Equal("android: ifquit(12123)\nquit", game.Said("back", "wait 1", "back"));
		// After three seconds the quit flag is cleared again, so each back only asks.
		Assert.Equal("android: ifquit(12123)\nandroid: ifquit(12123)", game.Said("wait 3", "back", "wait 3", "back"));
	}
	
	[Fact]
	public void MenuLinksQuitAndTheRatingDialog()
	{
		using Game game = new Game();
		Assert.Contains("url: http://game.xiaomi.com/", game.Said("click ButtonMoreGames"));
		Assert.Contains("url: http://www.studio-games.example/wwingame.php", game.Said("click ButtonSupport"));
		Assert.StartsWith("android: ShareWeiChat(", game.Said("send MainMenu SetupRateGamePopup", "click yesButton"));
		game.Play("click noButton");
		// Declining the rating popup saves ShownRating and closes the dialog.
		Assert.True(PlayerPrefsX.GetBool("ShownRating", false));
		Assert.Null(Game.Object("goDropdownDialog"));
		Assert.Contains("quit", game.Said("click ButtonQuitGame"));
	}
	
	[Fact]
	public void HelpPagesShowAdvanceWrapAndTellTheListener()
	{
		using Game game = new Game();
		game.Play("click ButtonOptions", "wait 1", "click ButtonRules", "send HelpDialog DisplayHelp Hearts");
		Assert.Equal(("help_header_hearts", "help_hearts", Language.Get("HELP_HEARTS")), (Sprite("HelpDialog/Heading").spriteName, Sprite("HelpDialog/Screenshot").spriteName, Game.Text("HelpDialog/BodyText")));
		game.Play("click ButtonNextPage");
		Assert.Equal("help_header_tiles", Sprite("HelpDialog/Heading").spriteName);
		// The page after the tiles page is how-to-play.
		game.Play("click ButtonNextPage");
		Assert.Equal(Language.Get("HELP_HOWTOPLAY"), Game.Text("HelpDialog/BodyText"));
		// The cleared text comes back after ChangedLanguage, which shows that the dialog refills
		// its text from the language strings.
		Game.Object("HelpDialog/BodyText").GetComponent<UILabel>().text = "";
		game.Play("send HelpDialog ChangedLanguage ZH");
		Assert.Equal(Language.Get("HELP_HOWTOPLAY"), Game.Text("HelpDialog/BodyText"));
		
		// With no listener, showing and closing print nothing; with a listener that has no
		// receivers, each of HelpShow and HelpHidden gives one error line.
		Assert.Equal("", game.Said("send HelpDialog Show", "click ButtonOK"));
		Game.Find<HelpDialog>().ListeningObject = new GameObject("Listener");
		Assert.Equal("error: SendMessage HelpShow has no receiver!\nerror: SendMessage HelpHidden has no receiver!", game.Said("send HelpDialog Show", "click ButtonOK"));
	}
	
	[Fact]
	public void SmallComponentsRunAsPlaced()
	{
		using Game game = new Game();
		Rigidbody sign = Game.Object("TapSign").GetComponent<Rigidbody>();
		Animation animation = Game.Object("TestAnimation").animation;
		// Exactly one texture has been drawn so far: a 64-pixel square at 608, 368, rotated by 30
		// degrees.
		Assert.Equal((new Rect(608f, 368f, 64f, 64f), 30f), GUI.draws.Single());
		game.Play("send TapSign OnTouchSign");
		Assert.Equal(2f, sign.velocity.x);
		// While the body is kinematic, a touch leaves its velocity at 2.
		game.Play("send TapSign EnableKinematic 1", "send TapSign OnTouchSign", "send TapSign EnableKinematic 0");
		Assert.Equal(2f, sign.velocity.x);
		// After 2.7 more seconds the sign moves at 3.
		game.Play("wait 2.7");
		Assert.Equal(3f, sign.velocity.x);
		Assert.Contains("log: Keyboard text returned hi", game.Said("send TestKeyboardInput ShowKeyboard", "type hi"));
		Assert.False(animation.isPlaying);
		// The animation starts only after a tenth of a second.
		game.Play("wait 0.1");
		Assert.True(animation.isPlaying);
		// No step of the test printed an error line.
		Assert.DoesNotContain(game.output, line => line.StartsWith("error:"));
	}
}
