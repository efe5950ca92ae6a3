/*
 * Whenever a level node raises ItemSelected, shows that level's number and its gold, crystal and
 * customer thresholds for each of the three stars, then plays an intro animation followed by a
 * loop. It relies on GetCurrentLevelRequirements already reflecting the new selection.
 */
using UnityEngine;
using System;

public class StoryRequirements : MonoBehaviour
{
	public UILabel levelNum;

	public UILabel[] goldRequirements;
	public UILabel[] crystalRequirements;
	public UILabel[] customerRequirements;

	void Start()
	{
		StoryLevelItem.ItemSelected += OnLevelSelected;
	}
	void OnDestroy()
	{
		StoryLevelItem.ItemSelected -= OnLevelSelected;
	}

	private void OnLevelSelected(object obj, EventArgs args)
	{
		MapScreen.LevelRequirements requirements = MapScreen.GetCurrentLevelRequirements();

		// The selected level is stored zero-based, so level 0 shows as "1".
		levelNum.text = (StoryLevelItem.selectedLevel+1).ToString();

		// Indexes 0, 1 and 2 hold the one-, two- and three-star values, so each array needs at
		// least three labels.
		goldRequirements[0].text = requirements.OneStar.Gold.ToString();
		goldRequirements[1].text = requirements.TwoStar.Gold.ToString();
		goldRequirements[2].text = requirements.ThreeStar.Gold.ToString();

		crystalRequirements[0].text = requirements.OneStar.Crystals.ToString();
		crystalRequirements[1].text = requirements.TwoStar.Crystals.ToString();
		crystalRequirements[2].text = requirements.ThreeStar.Crystals.ToString();

		customerRequirements[0].text = requirements.OneStar.Customers.ToString();
		customerRequirements[1].text = requirements.TwoStar.Customers.ToString();
		customerRequirements[2].text = requirements.ThreeStar.Customers.ToString();

		// PlayQueued starts the loop only after the intro clip finishes.
		animation.Play("requirements_in");
		animation.PlayQueued("requirements_loop");
	}
}
