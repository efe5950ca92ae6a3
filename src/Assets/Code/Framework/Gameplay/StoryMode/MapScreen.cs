/*
 * Keeps the fixed requirements of the 48 story levels in a static table built once, and turns a
 * finished round's gold, crystals and customers into stars and progress saved through
 * PlayerPrefsX. StoryLevelEnded is the write path: it scores the selected level, sets the static
 * award and final-level flags for later readers, and saves the best stars and the progress count.
 * On the component side, Awake registers the instance, and SetActive and SetPage show one page and
 * refresh its level items from the saved values.
 */
using UnityEngine;

// The story map: 4 pages of 12 levels, each with the gold, crystals and customers that its stars need,
// and the levels that give an award. The player's progress is kept in the prefs.
public class MapScreen : MonoBehaviour
{
	public class StarRequirements
	{
		public int Gold;
		public int Crystals;
		public int Customers;
	}
	
	public class LevelAward
	{
		public M3Pet.PetType pet = M3Pet.PetType.NONE;
		public int count = 0;
		public TileData.TileType tile;
		public UISprite sprite;
	}
	
	public class LevelRequirements
	{
		public StarRequirements OneStar;
		public StarRequirements TwoStar;
		public StarRequirements ThreeStar;
		public bool SpecialItem = false;
		public LevelAward award = new LevelAward();
	}
	
	/// <summary>
	/// Twelve levels a page over four pages give the 48 entries, and level index i lies on page i /
	/// 12.
	/// </summary>
	public const int levelsPerPage = 12;
	const int numPages = 4;
	
	static LevelRequirements[] levels = MakeLevels();
	
	/// <summary>
	/// These statics hold the results of the latest StoryLevelEnded, and currentPage keeps the last
	/// page shown, so SetActive can reopen it.
	/// </summary>
	public static int lastLevelIndex = 0;
	public static int lastGameStars = 0;
	private static bool earnedAward = false;
	private static bool passedFinalLevel = false;
	private static int currentPage = 0;
	private static MapScreen instance = null;
	
	public StoryPage[] pages;
	public GameObject textRoot;
	public GameObject MapContentRoot;
	public UILabel TextBox;
	public UISprite storeBackground;
	
	/// <summary>
	/// Requirements grow with the index, using integer division; for level 5 one star needs 225
	/// gold, 1 crystal and 4 customers, two stars 400, 3 and 7, three stars 600, 6 and 10.
	/// </summary>
	static LevelRequirements[] MakeLevels()
	{
		LevelRequirements[] table = new LevelRequirements[numPages * levelsPerPage];
		for(int i = 0; i < table.Length; ++i)
		{
			table[i] = new LevelRequirements();
			table[i].OneStar = Stars(100 + 25 * i, i / 4, 3 + i / 3);
			table[i].TwoStar = Stars(200 + 40 * i, 2 + i / 3, 5 + i / 2);
			table[i].ThreeStar = Stars(300 + 60 * i, 4 + i / 2, 8 + i / 2);
		}
		// Every sixth level from index 5, the last of each half page, gets an award and
		// SpecialItem.
		Award(table, 5, M3Pet.PetType.NONE, TileData.TileType.HEART, 3);
		Award(table, 11, M3Pet.PetType.DRAGON, TileData.TileType.DRAGON_FIRE, 0);
		Award(table, 17, M3Pet.PetType.NONE, TileData.TileType.DRAGON_FIRE, 2);
		Award(table, 23, M3Pet.PetType.NONE, TileData.TileType.CLOCK, 0);
		Award(table, 29, M3Pet.PetType.NONE, TileData.TileType.WILD_CARD, 3);
		Award(table, 35, M3Pet.PetType.TOAD, TileData.TileType.DRAGON_FIRE, 0);
		Award(table, 41, M3Pet.PetType.NONE, TileData.TileType.HEART, 5);
		Award(table, 47, M3Pet.PetType.NONE, TileData.TileType.DRAGON_FIRE, 5);
		return table;
	}
	
	static StarRequirements Stars(int gold, int crystals, int customers)
	{
		StarRequirements stars = new StarRequirements();
		stars.Gold = gold;
		stars.Crystals = crystals;
		stars.Customers = customers;
		return stars;
	}
	
	static void Award(LevelRequirements[] table, int level, M3Pet.PetType pet, TileData.TileType tile, int count)
	{
		LevelAward award = table[level].award;
		table[level].SpecialItem = true;
		award.pet = pet;
		award.tile = tile;
		award.count = count;
		award.sprite = new UISprite();
		// The sprite is named "Pet_" plus the pet's name when the pet's underlying value is above
		// 0, otherwise "Tile_" plus the tile's name.
		award.sprite.spriteName = pet > 0 ? "Pet_" + pet : "Tile_" + tile;
	}
	
	public static MapScreen Get()
	{
		return instance;
	}
	
	public static int CurrentPage
	{
		get { return currentPage; }
	}
	
	public static int GetMaxLevels()
	{
		return levels.Length;
	}
	
	public static LevelRequirements GetLevelRequirements(int level)
	{
		// An index outside 0 to 47 gives null rather than throwing.
		return (level >= 0 && level < levels.Length) ? levels[level] : null;
	}
	
	public static LevelRequirements GetCurrentLevelRequirements()
	{
		return GetLevelRequirements(StoryLevelItem.selectedLevel);
	}
	
	// the number of levels passed in order: a level is open when its index is not above it
	public static int GetMaxCompletedStoryLevel()
	{
		// With nothing saved this reads 0, so only level 0 is open on a first start.
		return PlayerPrefsX.GetInt("storyMaxCompletedLevel", false);
	}
	
	public static int GetLevelStars(int level)
	{
		return PlayerPrefsX.GetInt("storyLevelStars" + level, false);
	}
	
	public static bool EarnedAwardOnLastLevel()
	{
		return earnedAward;
	}
	
	public static bool StoryModeGameLastLevelPlayed()
	{
		return passedFinalLevel;
	}
	
	public static bool LastLevelSelected()
	{
		return StoryLevelItem.selectedLevel == levels.Length - 1;
	}
	
	public static bool IsStoryPageUnlocked(int page)
	{
		// Page 1 opens once the count reaches 12, which is when its first level, 12, is open.
		return page * levelsPerPage <= GetMaxCompletedStoryLevel();
	}
	
	// each star needs its gold, crystals and customers, in order
	public static int CountStars(LevelRequirements requirements, int gold, int crystals, int customers)
	{
		int stars = 0;
		// Stars are earned in order, and counting stops at the first one missed; on level 5, 500
		// gold, 6 crystals and 10 customers give 2 stars, because three stars need 600 gold.
		foreach(StarRequirements star in new StarRequirements[] { requirements.OneStar, requirements.TwoStar, requirements.ThreeStar })
		{
			if(gold < star.Gold || crystals < star.Crystals || customers < star.Customers)
				break;
			stars++;
		}
		return stars;
	}
	
	// the result of the story round just played, on the selected level
	public static void StoryLevelEnded(int gold, int crystals, int customers)
	{
		int level = StoryLevelItem.selectedLevel;
		// This is read before the new stars are saved, so an award comes only with the first pass
		// of a level.
		bool passedBefore = GetLevelStars(level) > 0;
		
		lastLevelIndex = level;
		lastGameStars = CountStars(levels[level], gold, crystals, customers);
		earnedAward = levels[level].SpecialItem && lastGameStars > 0 && !passedBefore;
		passedFinalLevel = lastGameStars > 0 && level == levels.Length - 1;
		
		// Only a better result replaces the saved stars.
		if(lastGameStars > GetLevelStars(level))
		{
			PlayerPrefsX.SetInt("storyLevelStars" + level, lastGameStars);
		}
		// Progress moves on only when the frontier level is passed; replaying an earlier level
		// leaves the count as it is.
		if(lastGameStars > 0 && level == GetMaxCompletedStoryLevel())
		{
			PlayerPrefsX.SetInt("storyMaxCompletedLevel", level + 1);
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Hiding switches off the whole hierarchy; showing turns the root and the map content back on
	/// and reapplies the current page, which also refreshes its items.
	/// </summary>
	public void SetActive(bool bShow)
	{
		if(!bShow)
		{
			gameObject.SetActiveRecursively(false);
			return;
		}
		gameObject.active = true;
		MapContentRoot.SetActiveRecursively(true);
		SetPage(currentPage);
	}
	
	public void SetPage(int page)
	{
		currentPage = page;
		for(int p = 0; p < pages.Length; ++p)
		{
			pages[p].SetActive(p == page);
		}
		
		// Each item gets its stars, completion and lock state from the prefs before
		// DisplayLevelStage draws the page.
		foreach(StoryLevelItem item in pages[page].levels)
		{
			item.nStars = GetLevelStars(item.nRealLevel);
			item.bComplete = item.nStars > 0;
			item.bUnlocked = item.nRealLevel <= GetMaxCompletedStoryLevel();
		}
		pages[page].DisplayLevelStage();
	}
	
	public void SetStoreBackgroundAlpha(float alpha)
	{
		Color color = storeBackground.color;
		color.a = alpha;
		storeBackground.color = color;
	}
}
