/*
 * Drives whole challenge rounds through the scripted Game player and checks what the screens,
 * saved prefs and printed output show. It covers the rules page before a round, the game-over
 * tally and high-score name, skipping a quest with crystals, continuing a quit round, and the
 * round timer. Each test builds its own Game in a using block and feeds it command lines through
 * Play, Said or ChallengeRound. PlayerPrefsX values set before a Play call shape what that call
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
	/// <summary>
	/// Starts the round from the rules page; the round itself appears only after the page slides
	/// out, between 0.5 and 1.1 seconds later, as the first test checks.
	/// </summary>
	const string Start = "click goNewGameBigButton";
	
	/// <summary>
	/// Opens the challenge rules page from the main menu: ButtonNewGame, then noButton (StoryTests
	/// reaches the story map with yesButton instead), then a second's wait for the screen.
	/// </summary>
	static string[] NewGame = { "click ButtonNewGame", "click noButton", "wait 1" };
	
	/// <summary>
	/// Crystals held by the store, read fresh from PrefHelper on each use.
	/// </summary>
	static int Crystals => Game.Find<PrefHelper>().storeCrystals;
	
	/// <summary>
	/// Checks the round that Continue brings back: the 20 gold, 2 crystals and 1 customer sent
	/// before quitting, a score of 400, and a timer at most 0.1 s below the saved time, so it
	/// resumed rather than restarted.
	/// </summary>
	static void AssertRound(float timeLeft)
	{
		Match3 round = Game.Find<Match3>();
		Assert.NotNull(Game.Object("Match3"));
		Assert.Equal((20, 2, 1, 400), (round.goldKeeper.gold, round.crystalKeeper.crystals, M3Customer.customersServedLastGame, round.score));
		Assert.InRange(round.timerBar.TimeLeft, timeLeft - 0.1f, timeLeft);
	}
	
	[Fact]
	public void ChallengeRoundStartsFromTheRulesPageWhenItSlidesOut()
	{
		using Game game = new Game();
		// With quest 8 as the current quest, no quest label shows on the rules page.
		PlayerPrefsX.SetInt("currentQuest", 8);
		game.Play(NewGame);
		Assert.Null(Game.Object("goQuestRoot"));
		
		// Quest index 0 is shown with the QUEST_1 text.
		PlayerPrefsX.SetInt("currentQuest", 0);
		game.Play("back", "wait 1");
		game.Play(NewGame);
		Assert.Equal(Language.Get("CHALLENGE_MODE_RULES"), Game.Text("goChallengeModeText"));
		Assert.Equal(Language.Get("QUEST_1"), Game.Text("goQuestRoot/label"));
		
		// Half a second after Start the round has not begun; 0.6 s later it has, the in-game music
		// has played, and this counts as the first play session.
		string said = game.Said(Start, "wait 0.5");
		Assert.Null(Game.Object("Match3"));
		said += game.Said("wait 0.6");
		Assert.NotNull(Game.Object("Match3"));
		Assert.Contains("sound: music_ingame", said);
		Assert.Equal(1, PlayerPrefsX.GetInt("NumPlaySessions", false));
	}
	
	[Fact]
	public void GameOverCountsUpTheRoundPaysTheReachedGoalAndAHighScoreTakesAName()
	{
		using Game game = new Game();
		game.ChallengeRound("EarnGold 150", "EarnCrystals 4", "ServeCustomer");
		
		Assert.Equal("1800", Game.Text("gameOverGameScore"));
		Assert.Equal("150", Game.Text("gameOverGameGold"));
		Assert.Equal("4", Game.Text("gameOverGameCrystals"));
		Assert.Equal("350", Game.Text("gameOverTotalGold"));	// 150 earned + the first goal's 200
		Assert.Equal("4", Game.Text("gameOverTotalCrystals"));
		Assert.Equal(Language.Get("QUEST_2"), Game.Text("GameOver_Goal_root/label"));
		// The score earns a high score, so a popup asks for a name and an empty keyboard opens.
		Assert.Equal(Language.Get("EARNED_HIGHSCORE"), Game.Find<MessagePopup>().label.text);
		Assert.Contains("keyboard: open \"\"", game.output);
		
		// The typed name is saved with the score: it heads the table both now and after a restart.
		game.Play("type Annie", "click ButtonDone", "wait 1");
		Assert.NotNull(Game.Object("goMainButtons/ButtonNewGame"));
		Assert.Null(Game.Object("goDropdownDialog"));
		game.Play("click ButtonHighScore", "wait 1");
		Assert.Equal(("Annie", "1800"), (Game.Text("nameLabels0"), Game.Text("scoreLabels0")));
		game.Restart();
		game.Play("click ButtonHighScore", "wait 1");
		Assert.Equal(("Annie", "1800"), (Game.Text("nameLabels0"), Game.Text("scoreLabels0")));
	}
	
	[Fact]
	public void FromGameOverASkipSpendsCrystalsTheStoreOpensAtItsPageAndTheRatingIsAskedOnce()
	{
		using Game game = new Game();
		// Two earlier sessions are on record before this round; the rating prompt then shows once
		// the skip returns to the menu.
		PlayerPrefsX.SetInt("NumPlaySessions", 2);
		game.ChallengeRound("EarnCrystals 5");
		Assert.Equal(Language.Get("QUEST_1"), Game.Text("GameOver_Goal_root/label"));
		
		// Skipping the unreached QUEST_1 spends the 5 earned crystals down to 0, moves on to
		// QUEST_2 and returns to the main menu.
		game.Play("click ButtonSkipQuest", "wait 1");
		Assert.Equal(0, Crystals);
		Assert.NotNull(Game.Object("goMainButtons/ButtonNewGame"));
		Assert.Equal(Language.Get("RATE_NOW"), Game.Text("goDropdownDialog/textLabel"));
		
		game.Play("click noButton", "wait 1");
		// Marks where the output stands, so only the next round's lines are searched for a
		// keyboard, which would mean a name prompt.
		int from = game.output.Count;
		game.ChallengeRound();
		Assert.Equal(Language.Get("QUEST_2"), Game.Text("GameOver_Goal_root/label"));
		Assert.DoesNotContain(game.output.Skip(from), line => line.StartsWith("keyboard:"));
		Assert.NotNull(Game.Object("goStoreBigButton"));
		// ButtonMoreGold on the game-over screen opens the store at its gold page, and no rating
		// dialog comes back.
		game.Play("click ButtonMoreGold", "wait 1");
		Assert.Equal(Language.Get("CATEGORY_GOLD"), Game.Text("CategoryLabel"));
		Assert.Null(Game.Object("goDropdownDialog"));
		
		game.Play("click ButtonClose", "wait 1");
		game.ChallengeRound();
		game.Play("click ButtonMoreCrystals", "wait 1");
		Assert.Equal(Language.Get("CATEGORY_CRYSTALS"), Game.Text("CategoryLabel"));
	}
	
	[Fact]
	public void SkipFromTheRulesPageSpendsCrystalsAndWithTooFewEitherSkipOpensTheCrystalsStore()
	{
		using Game game = new Game();
		game.ChallengeRound("EarnCrystals 5");
		game.Play("click ButtonDone", "wait 1");
		game.Play(NewGame);
		game.Play("click ButtonSkip");
		Assert.Equal(Language.Get("QUEST_2"), Game.Text("goQuestRoot/label"));
		Assert.Equal(0, Crystals);
		
		game.Play("wait 1", "click ButtonSkip", "wait 1");
		Assert.Equal(Language.Get("CATEGORY_CRYSTALS"), Game.Text("CategoryLabel"));
		Assert.Equal(0, Crystals);
		
		game.Play("click ButtonClose", "wait 1");
		game.ChallengeRound();
		game.Play("click ButtonSkipQuest", "wait 1");
		Assert.Equal(Language.Get("CATEGORY_CRYSTALS"), Game.Text("CategoryLabel"));
	}
	
	[Fact]
	public void ContinueResumesTheQuitRoundWithItsTimeLeftAlsoAfterANewStart()
	{
		using Game game = new Game();
		game.Play(NewGame);
		// The round gets 20 gold, 2 crystals and a customer, runs about ten seconds and is quit;
		// these are the values AssertRound expects back.
		game.Play(Start, "wait 1.1", "send Match3 EarnGold 20", "send Match3 EarnCrystals 2", "send Match3 ServeCustomer", "wait 10", "click ButtonQuit", "wait 1");
		float left = Game.Find<TimerBar>().TimeLeft;
		Assert.InRange(left, 75f, 85f);
		Assert.Equal(Language.Get("GAMECONTINUE_INFO"), Game.Text("popupMessage/label"));
		Assert.Equal(Language.Get("NEW_GAME"), Game.Text("NewGameSmallButtonLabel"));
		
		game.Play("click goContinueButton");
		AssertRound(left);
		
		// A second quit shows no continue popup, yet the round it saved still comes back after
		// Restart.
		game.Play("wait 1", "click ButtonQuit", "wait 1");
		Assert.Null(Game.Object("popupMessage"));
		left = Game.Find<TimerBar>().TimeLeft;
		game.Restart();
		game.Play("click goContinueButton");
		AssertRound(left);
	}
	
	[Fact]
	public void TimerBarCountsDownBlinksInColor2AndExpiresOnce()
	{
		using Game game = new Game();
		// TimerExpired is static, so the counter is attached before the round and removed at the
		// end, keeping it from counting in other tests.
		int expired = 0;
		EventHandler count = (sender, e) => expired++;
		TimerBar.TimerExpired += count;
		game.Play(NewGame);
		game.Play(Start, "wait 11");
		TimerBar timer = Game.Find<TimerBar>();
		UISlicedSprite bar = timer.scaleSprite.GetComponent<UISlicedSprite>();
		// About ten seconds into the round the bar still has its start color.
		Assert.InRange(timer.TimeLeft, 79f, 81f);
		Assert.Equal(timer.startColor, bar.color);
		
		// By now the bar blinks: its RGB stays color2 while eight samples 0.2 s apart must catch
		// alpha at both 0 and 1.
		game.Play("wait 60");
		List<float> alphas = new List<float>();
		for(int i = 0; i < 8; ++i)
		{
			game.Play("wait 0.2");
			Assert.Equal((timer.color2.r, timer.color2.g, timer.color2.b), (bar.color.r, bar.color.g, bar.color.b));
			alphas.Add(bar.color.a);
		}
		Assert.Contains(0f, alphas);
		Assert.Contains(1f, alphas);
		
		// After 11 + 60 + 1.6 + 17 seconds of waiting nothing has expired; 10 more pass the end,
		// and a count of exactly 1 shows the event fires once and leads to game over.
		game.Play("wait 17");
		Assert.Equal(0, expired);
		game.Play("wait 10");
		TimerBar.TimerExpired -= count;
		Assert.Equal(1, expired);
		Assert.NotNull(Game.Object("goGameOver"));
	}
}
