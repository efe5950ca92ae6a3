/*
 * Plays story mode through its map: the rules and story buttons, choosing levels, rounds with
 * their stars and awards, the last level, saved progress, and the star rule itself. Open enters
 * story mode from the main menu and runs extra command lines in the same call. Round feeds a round
 * its gold, crystals and customers and waits it out. AssertGoals compares a level's three star
 * requirements from MapScreen with labels on screen, and storyMaxCompletedLevel set before Open
 * decides which levels are open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
	/// <summary>
	/// yesButton leads to the story map; any extra lines run in the same Play call.
	/// </summary>
	static void Open(Game game, params string[] lines)
	{
		game.Play(new[] { "click ButtonNewGame", "click yesButton", "wait 1" }.Concat(lines).ToArray());
	}
	
	/// <summary>
	/// For (100, 0, 3) this sends EarnGold 100, EarnCrystals 0, three ServeCustomer lines and a
	/// 100-second wait that runs the round out, then returns the printed output.
	/// </summary>
	static string Round(Game game, int gold, int crystals, int customers)
	{
		return game.Said(new[] { "send Match3 EarnGold " + gold, "send Match3 EarnCrystals " + crystals }.Concat(Enumerable.Repeat("send Match3 ServeCustomer", customers)).Append("wait 100").ToArray());
	}
	
	/// <summary>
	/// level is zero-based, so the map's Level6 is level 5. Labels are named by prefix plus star
	/// index, e.g. goldRequirements0 to goldRequirements2 for the one- to three-star values.
	/// </summary>
	static void AssertGoals(int level, string gold, string crystals, string customers)
	{
		MapScreen.LevelRequirements goals = MapScreen.GetLevelRequirements(level);
		MapScreen.StarRequirements[] stars = { goals.OneStar, goals.TwoStar, goals.ThreeStar };
		for(int i = 0; i < 3; ++i)
		{
			Assert.Equal(stars[i].Gold.ToString(), Game.Text(gold + i));
			Assert.Equal(stars[i].Crystals.ToString(), Game.Text(crystals + i));
			Assert.Equal(stars[i].Customers.ToString(), Game.Text(customers + i));
		}
	}
	
	/// <summary>
	/// Name of the method the story button calls; empty when the button is locked.
	/// </summary>
	static string Replay => Game.Object("ReplayLevelButton").GetComponent<UIButtonMessage>().functionName;
	
	[Fact]
	public void IntoStoryModeTheMapOpensWithRulesAndStoryButtonsTheStoryLockedOnlyOnALockedPage()
	{
		using Game game = new Game();
		Open(game);
		Assert.NotNull(Game.Object("Page1/Level1"));
		Assert.Null(Game.Object("Page2"));
		Assert.Equal(("规则", "故事模式"), (Game.Text("NextLevelButton/Label"), Game.Text("ReplayLevelButton/Label")));
		
		// NextLevelButton shows the rules text and, clicked again, returns to the map;
		// ReplayLevelButton shows the intro story.
		game.Play("click NextLevelButton");
		Assert.Equal(Language.Get("STORY_MODE_RULES"), Game.Text("TextBox"));
		Assert.Null(Game.Object("MapContentRoot"));
		Assert.Equal("回到地图", Game.Text("NextLevelButton/Label"));
		game.Play("click NextLevelButton");
		Assert.Null(Game.Object("textRoot"));
		Assert.NotNull(Game.Object("Page1/Level1"));
		game.Play("click ReplayLevelButton");
		Assert.Equal(Language.Get("MAIN_INTRO"), Game.Text("TextBox"));
		
		// SetPage 1 shows the second page, whose levels are still locked: the story button
		// switches to its locked sprite and calls nothing.
		game.Play("send goStoryMapScreen SetPage 1", "click ReplayLevelButton");
		Assert.NotNull(Game.Object("Page2/Level13/goLock"));
		Assert.Equal("button_blank_locked", Game.Object("ReplayLevelButton/Background").GetComponent<UISprite>().spriteName);
		Assert.Equal(string.Empty, Replay);
		
		// Leaving and reopening story mode goes back to page one, with the story button working
		// again.
		game.Play("back", "wait 1");
		Open(game);
		Assert.NotNull(Game.Object("Page1/Level1"));
		Assert.Equal("MapStory", Replay);
	}
	
	[Fact]
	public void ChoosingAnOpenLevelHighlightsItAndShowsItsGoalsALockedOneDoesNothing()
	{
		using Game game = new Game();
		// With one level completed, Level2 is the highest open level: choosing it highlights it
		// and shows the goals for index 1, while clicking the locked Level3 changes nothing.
		PlayerPrefsX.SetInt("storyMaxCompletedLevel", 1);
		Open(game, "click Level2");
		Assert.NotNull(Game.Object("Level2/goSelectHighlight"));
		Assert.Null(Game.Object("Level1/goSelectHighlight"));
		Assert.Equal("2", Game.Text("levelNum"));
		AssertGoals(1, "goldRequirements", "crystalRequirements", "customerRequirements");
		
		game.Play("click Level3");
		Assert.Null(Game.Object("Level3/goSelectHighlight"));
		Assert.NotNull(Game.Object("Level2/goSelectHighlight"));
		Assert.Equal("2", Game.Text("levelNum"));
		Assert.NotNull(Game.Object("Level6/goAlert"));
		Assert.Null(Game.Object("Level5/goAlert"));
	}
	
	[Fact]
	public void AStoryRoundMarksItsStarsShowsItsResultAndGivesTheAwardOnlyTheFirstTime()
	{
		using Game game = new Game();
		PlayerPrefsX.SetInt("storyMaxCompletedLevel", 5);
		// Level6 is open after five completed levels; 400 gold, 3 crystals and 7 customers make
		// two stars, each played with a trumpet sound.
		Open(game, "click Level6", "click goNewGameBigButton");
		AssertGoals(5, "goldLevels", "crystalLevels", "CustomerLevels");
		string said = Round(game, 400, 3, 7);	// two stars
		Assert.Equal(2, said.Split('\n').Count(line => line.StartsWith("sound: trumpets")));
		
		Assert.Equal("第6关", Game.Text("gameOverLevelNum"));
		Assert.NotNull(Game.Object("gameOverStars1"));
		Assert.Null(Game.Object("gameOverStars2"));
		Assert.Equal(("400", "3", "7"), (Game.Text("gameOverStoryInfo/gold"), Game.Text("gameOverStoryInfo/crystals"), Game.Text("gameOverStoryInfo/customers")));
		// The required values shown are those of the star reached, and the next-star box lists the
		// three-star values 600, 6 and 10.
		Assert.Equal(("400", "3", "7"), (Game.Text("goldRequired"), Game.Text("crystalsRequired"), Game.Text("customersRequired")));
		Assert.Equal(("600", "6", "10"), (Game.Text("nextLevelGold"), Game.Text("nextLevelCrystals"), Game.Text("nextLevelCustomers")));
		Assert.Equal(string.Format(Language.Get("NEXT_STARS_REQUIREMENTS"), 3), Game.Text("nextStarHeader"));
		// The first pass awards HEART tiles, raising the owned count to 3, and marks level 6
		// completed.
		Assert.Equal(Game.Find<StoreManager>().GetItemName(TileData.TileType.HEART), Game.Text("gameStoryModeAward/header"));
		Assert.Equal(Language.Get("AWARD_EARNED"), Game.Text("gameStoryModeAward/title"));
		Assert.Equal(3, Game.Find<PrefHelper>().storePurchasedTiles[(int)TileData.TileType.HEART]);
		Assert.Equal(6, MapScreen.GetMaxCompletedStoryLevel());
		
		// A replay shows the same level but gives no award and leaves the count and progress as
		// they were.
		game.Play("click ReplayLevelButton");
		Round(game, 225, 1, 4);
		Assert.Equal("第6关", Game.Text("gameOverLevelNum"));
		Assert.Null(Game.Object("gameStoryModeAward"));
		Assert.Equal(3, Game.Find<PrefHelper>().storePurchasedTiles[(int)TileData.TileType.HEART]);
		Assert.Equal(6, MapScreen.GetMaxCompletedStoryLevel());
	}
	
	[Fact]
	public void NextLevelOpensTheMapAtItAfterAStarReplayPlaysTheLevelAgainAndTheFinalLevelEndsTheStory()
	{
		using Game game = new Game();
		Open(game, "click goNewGameBigButton");
		// 100 gold, 0 crystals and 3 customers are exactly one star on the first level, as the
		// CountStars test shows; NextLevelButton then opens the map with Level2 highlighted.
		Round(game, 100, 0, 3);
		game.Play("click NextLevelButton", "wait 1");
		Assert.NotNull(Game.Object("Level2/goSelectHighlight"));
		Assert.Equal("2", Game.Text("levelNum"));
		
		game.Play("click goNewGameBigButton");
		// A round with nothing earned gives no star, so no next-level button appears and progress
		// stays at 1; Replay starts the same level again with level index 1's goals.
		Round(game, 0, 0, 0);
		Assert.Null(Game.Object("NextLevelButton"));
		Assert.Equal(1, MapScreen.GetMaxCompletedStoryLevel());
		game.Play("click ReplayLevelButton");
		Assert.NotNull(Game.Object("Match3"));
		Assert.Equal(MapScreen.GetLevelRequirements(1).OneStar.Gold.ToString(), Game.Text("goldLevels0"));
		
		game.Play("wait 100", "click ButtonDone", "wait 1");
		// Jump to 47 completed levels; SetPage 3 shows the fourth page, which holds Level48.
		PlayerPrefsX.SetInt("storyMaxCompletedLevel", 47);
		Open(game, "send goStoryMapScreen SetPage 3", "click Level48", "click goNewGameBigButton");
		Round(game, 1275, 11, 18);
		Assert.Equal("第48关", Game.Text("gameOverLevelNum"));
		// After level 48 only Replay is offered, and Done shows the STORY_END text where the
		// challenge rules would go.
		Assert.NotNull(Game.Object("ReplayLevelButton"));
		Assert.Null(Game.Object("NextLevelButton"));
		game.Play("click ButtonDone", "wait 1");
		Assert.Equal(Language.Get("STORY_END"), Game.Text("goChallengeModeText"));
	}
	
	[Fact]
	public void ProgressStarsAndAwardsSurviveANewStartAndTheNextPageOpensWithItsFirstLevel()
	{
		using Game game = new Game();
		PlayerPrefsX.SetInt("storyMaxCompletedLevel", 11);
		// Page index 1 stays locked while 11 levels are done.
		Assert.False(MapScreen.IsStoryPageUnlocked(1));
		Open(game, "click Level12", "click goNewGameBigButton");
		Round(game, 375, 2, 6);
		// Level12's award is a pet, the DRAGON.
		Assert.Equal(Language.Get("STORYMODE_PET"), Game.Text("gameStoryModeAward/description"));
		Assert.Equal(Game.Find<StoreManager>().GetPetName(M3Pet.PetType.DRAGON), Game.Text("gameStoryModeAward/header"));
		
		game.Restart();
		// After a restart the completed level 12 unlocks page 1 but not page 2, Level12 shows one
		// star marker and no alert, and replaying it gives no second award.
		Assert.True(MapScreen.IsStoryPageUnlocked(1));
		Assert.False(MapScreen.IsStoryPageUnlocked(2));
		Open(game);
		Assert.NotNull(Game.Object("Level12/goStars0"));
		Assert.Null(Game.Object("Level12/goStars1"));
		Assert.Null(Game.Object("Level12/goAlert"));
		game.Play("click Level12", "click goNewGameBigButton");
		Round(game, 375, 2, 6);
		Assert.Equal("第12关", Game.Text("gameOverLevelNum"));
		Assert.Null(Game.Object("gameStoryModeAward"));
	}
	
	[Fact]
	public void EachStarNeedsItsGoldCrystalsAndCustomersAndTheStarsBeforeIt()
	{
		// Level index 0's goals: each star needs all three amounts and every star before it.
		MapScreen.LevelRequirements first = MapScreen.GetLevelRequirements(0);
		// 99 gold misses the first star by one and 100 passes; two customers fail it even with 300
		// gold and 4 crystals, while 3 pass.
		Assert.Equal(0, MapScreen.CountStars(first, 99, 0, 3));
		Assert.Equal(0, MapScreen.CountStars(first, 300, 4, 2));
		Assert.Equal(1, MapScreen.CountStars(first, 100, 0, 3));
		// One crystal stops at one star though gold and customers match the three-star case; 3
		// crystals stop at two even with 999 gold and 99 customers, since the third star needs the
		// 4 of the last line.
		Assert.Equal(1, MapScreen.CountStars(first, 300, 1, 8));
		Assert.Equal(2, MapScreen.CountStars(first, 200, 2, 5));
		Assert.Equal(2, MapScreen.CountStars(first, 999, 3, 99));
		Assert.Equal(3, MapScreen.CountStars(first, 300, 4, 8));
	}
}
