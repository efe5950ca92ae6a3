/*
 * Fills the end-of-game panel in story mode with the amounts earned, the thresholds of the star
 * tier just reached and those of the next tier. It reads the level index and star count that
 * MapScreen stored for the last game, so those must be set before DrawStuff runs.
 */
using UnityEngine;

public class StoryModeGameOverPage : MonoBehaviour
{
	public UILabel gold;
	public UILabel crystals;
	public UILabel customers;

	public UILabel goldRequired;
	public UILabel crystalsRequired;
	public UILabel customersRequired;

	public UILabel nextStarHeader;
	public UILabel nextLevelGold;
	public UILabel nextLevelCrystals;
	public UILabel nextLevelCustomers;

	public GameObject nextGoalsGroup;

	public void DrawStuff(int nGold, int nCrystals, int nCustomers) 
	{
		MapScreen.LevelRequirements requirements = MapScreen.GetLevelRequirements(MapScreen.lastLevelIndex);
		if (requirements == null)
		{
			return;	// too many error tests, but testing just to be safe.
		}

		gold.text = nGold.ToString();
		crystals.text = nCrystals.ToString();
		customers.text = nCustomers.ToString();

		// The "required" rows show the tier reached, using the one-star values when no star was
		// earned, and the "next" rows show the tier after it. For example, 2 stars shows TwoStar
		// as required and ThreeStar as next. Case 3 leaves the next labels unchanged, and a value
		// outside 0–3 changes none of the required labels.
		switch(MapScreen.lastGameStars)
		{
		case 0:
			goldRequired.text = requirements.OneStar.Gold.ToString();
			crystalsRequired.text = requirements.OneStar.Crystals.ToString();
			customersRequired.text = requirements.OneStar.Customers.ToString();
			nextLevelGold.text = requirements.OneStar.Gold.ToString();
			nextLevelCrystals.text = requirements.OneStar.Crystals.ToString();
			nextLevelCustomers.text = requirements.OneStar.Customers.ToString();
			break;

		case 1:
			goldRequired.text = requirements.OneStar.Gold.ToString();
			crystalsRequired.text = requirements.OneStar.Crystals.ToString();
			customersRequired.text = requirements.OneStar.Customers.ToString();
			nextLevelGold.text = requirements.TwoStar.Gold.ToString();
			nextLevelCrystals.text = requirements.TwoStar.Crystals.ToString();
			nextLevelCustomers.text = requirements.TwoStar.Customers.ToString();
			break;
			
		case 2:
			goldRequired.text = requirements.TwoStar.Gold.ToString();
			crystalsRequired.text = requirements.TwoStar.Crystals.ToString();
			customersRequired.text = requirements.TwoStar.Customers.ToString();
			nextLevelGold.text = requirements.ThreeStar.Gold.ToString();
			nextLevelCrystals.text = requirements.ThreeStar.Crystals.ToString();
			nextLevelCustomers.text = requirements.ThreeStar.Customers.ToString();
			break;
			
		case 3:
			goldRequired.text = requirements.ThreeStar.Gold.ToString();
			crystalsRequired.text = requirements.ThreeStar.Crystals.ToString();
			customersRequired.text = requirements.ThreeStar.Customers.ToString();
			break;
		}

		// The header is formatted with one more than the stars earned, e.g. 1 star earned puts 2
		// into the localized text. The next-goals group is shown only below 3 stars.
		nextStarHeader.text = string.Format(Language.Get("NEXT_STARS_REQUIREMENTS"), MapScreen.lastGameStars+1);
		nextGoalsGroup.SetActiveRecursively(MapScreen.lastGameStars < 3);
	}
}
