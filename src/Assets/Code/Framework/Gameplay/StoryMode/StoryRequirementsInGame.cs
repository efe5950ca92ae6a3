/*
 * Shows star thresholds during a match and tracks progress toward them. Setup fills the labels,
 * keeps the Match3 reference and subscribes to gold, crystal and delivery events. Each event
 * rechecks the current totals against the next unearned star, and when all three totals reach it,
 * plays trumpets, advances lastReportedStar and plays that star's animation. Setup must run before
 * any of those events arrive, since the handler uses m3.
 */
using UnityEngine;
using System;

public class StoryRequirementsInGame : MonoBehaviour
{
	public UILabel[] goldLevels;
	public UILabel[] crystalLevels;
	public UILabel[] CustomerLevels;
	
	public M3AudioClip soundTrumpets = null;
	
	private int lastReportedStar = 0;
	private Match3 m3;

	public void Setup(Match3 match3)
	{
		MapScreen.LevelRequirements requirements = MapScreen.GetCurrentLevelRequirements();
		
		m3 = match3;
		// The counter is reset before the null check, so a reused instance starts from zero stars
		// even when no requirements exist.
		lastReportedStar = 0;

		// With no requirements, the object is not activated and no events are subscribed.
		if(requirements == null)
			return;	// too many error tests, but testing just to be safe.

		gameObject.SetActiveRecursively(true);

		goldLevels[0].text = requirements.OneStar.Gold.ToString();
		goldLevels[1].text = requirements.TwoStar.Gold.ToString();
		goldLevels[2].text = requirements.ThreeStar.Gold.ToString();
		
		crystalLevels[0].text = requirements.OneStar.Crystals.ToString();
		crystalLevels[1].text = requirements.TwoStar.Crystals.ToString();
		crystalLevels[2].text = requirements.ThreeStar.Crystals.ToString();
		
		CustomerLevels[0].text = requirements.OneStar.Customers.ToString();
		CustomerLevels[1].text = requirements.TwoStar.Customers.ToString();
		CustomerLevels[2].text = requirements.ThreeStar.Customers.ToString();
		
		animation.Play("requirements_ingame_idle");

		// These are static events, which OnDestroy unsubscribes.
		M3GoldKeeper.GoldEarned += OnUpdateGoldCrystalsCustomers;
		M3CrystalKeeper.CrystalEarned += OnUpdateGoldCrystalsCustomers;
		M3Customer.ItemDelivered += OnUpdateGoldCrystalsCustomers;
	}

	void OnDestroy()
	{
		M3GoldKeeper.GoldEarned -= OnUpdateGoldCrystalsCustomers;
		M3CrystalKeeper.CrystalEarned -= OnUpdateGoldCrystalsCustomers;
		M3Customer.ItemDelivered -= OnUpdateGoldCrystalsCustomers;
	}
	
	private void OnUpdateGoldCrystalsCustomers(object sender, EventArgs e)
	{
		MapScreen.LevelRequirements requirements = MapScreen.GetCurrentLevelRequirements();
		if(requirements == null)
			return;	// too many error tests, but testing just to be safe.

		if(lastReportedStar == 3)		// already at max stars (0=star, 1=1star, 2=2stars, 3=3stars; SO lastreportedstar represents the stars earned so far)
			return;
		
		if(m3.storyMode == false)		// outside of storymode
			return;
		int nGold = m3.goldKeeper.gold;
		int nCrystals = m3.crystalKeeper.crystals;
		// Customers come from a static count on M3Customer, not from the Match3 instance.
		int nCustomers = M3Customer.customersServedLastGame;

		int nGoldGoal = 99999;		// just treat these as infinite
		int nCrystalGoal = 99999;
		int nCustomerGoal = 99999;
		
		string triggerString = string.Empty;
		
		switch(lastReportedStar)
		{
		case 0:		nGoldGoal = requirements.OneStar.Gold;		nCrystalGoal = requirements.OneStar.Crystals;		nCustomerGoal = requirements.OneStar.Customers;		triggerString = "requirements_ingame_1Star";  break;
		case 1:		nGoldGoal = requirements.TwoStar.Gold;		nCrystalGoal = requirements.TwoStar.Crystals;		nCustomerGoal = requirements.TwoStar.Customers;		triggerString = "requirements_ingame_2Stars"; break;
		case 2:		nGoldGoal = requirements.ThreeStar.Gold;	nCrystalGoal = requirements.ThreeStar.Crystals;		nCustomerGoal = requirements.ThreeStar.Customers;	triggerString = "requirements_ingame_3Stars"; break;
		}

		// At most one star is awarded per event. If totals already meet both the one- and two-star
		// goals, this event advances to 1 and the next event advances to 2.
		if((nGold >= nGoldGoal) && (nCrystals >= nCrystalGoal) && (nCustomers >= nCustomerGoal))
		{
			m3.PlaySound(soundTrumpets);

			lastReportedStar++;

			animation.Play(triggerString);
		}
	}
}
