/*
 * Runs one round: StartNewGame begins from zero and starts the timer a frame later, while
 * ContinueGame restores the counts, score, level and time that Quit saved. Gold, crystals and
 * customers are counted in the keeper components, which BeginRound resets directly, and every
 * earning also raises the score. A round ends one of two ways. Quit stores everything for a later
 * continue without touching the purse. The timer's expiry banks the round's gold and crystals into
 * the purse, hands the result to the story map or the quest tracker, and clears the save. Both
 * paths call Match3Ended, passing true only for a finished round.
 */
using UnityEngine;
using System.Collections;

// The round. The match-3 board itself (tiles, matching, customers walking in) is not part of this
// program: a plain stand-in for it lets the player drive the round with messages to this object:
// EarnGold N, EarnCrystals N, ServeCustomer and Quit (leaves the round early).
public class Match3 : MonoBehaviour
{
	public PrefHelper prefHelper;
	public M3GoldKeeper goldKeeper;
	public M3CrystalKeeper crystalKeeper;
	public TimerBar timerBar;
	public StoryRequirementsInGame storyRequirements;
	
	public bool storyMode = false;
	public int score = 0;
	public float roundLength = 90f;
	
	// score for each piece earned
	const int goldScore = 10;
	const int crystalScore = 50;
	const int customerScore = 100;
	
	/// <summary>
	/// TimerExpired is static, so the handler is removed in OnDestroy; otherwise the event would go
	/// on calling a destroyed round.
	/// </summary>
	void Awake()
	{
		TimerBar.TimerExpired += OnTimerExpired;
	}
	
	void OnDestroy()
	{
		TimerBar.TimerExpired -= OnTimerExpired;
	}
	
	public IEnumerator StartNewGame(bool story)
	{
		PlayerPrefsX.SetBool("saveStoryModeActive", story);
		BeginRound(story, 0, 0, 0, 0);
		
		// the board is laid out here
		yield return null;
		
		// The second value is a quarter of the round: 22.5 for the default 90 seconds.
		timerBar.SetupValues(roundLength, roundLength * 0.25f);
		timerBar.activeTimer = true;
	}
	
	public void ContinueGame(bool story)
	{
		StoryLevelItem.SetNextLevel(PlayerPrefsX.GetInt("saveStoryLevel", false));
		// The keepers start at the saved amounts, so when the timer runs out the whole round's
		// gold and crystals are banked once, not just what was earned after continuing.
		BeginRound(story, prefHelper.saveGold, prefHelper.saveCrystals, PlayerPrefsX.GetInt("saveCustomers", false), PlayerPrefsX.GetInt("saveScore", false));
		timerBar.SetupValues(roundLength, roundLength * 0.25f, PlayerPrefsX.GetFloat("saveTimeLeft", roundLength));
		timerBar.activeTimer = true;
	}
	
	void BeginRound(bool story, int gold, int crystals, int customers, int startScore)
	{
		storyMode = story;
		goldKeeper.gold = gold;
		crystalKeeper.crystals = crystals;
		M3Customer.customersServedLastGame = customers;
		score = startScore;
		
		// The in-round requirements panel is hidden first and set up again only in story mode.
		storyRequirements.gameObject.SetActiveRecursively(false);
		if(storyMode)
		{
			storyRequirements.Setup(this);
		}
	}
	
	public void PlaySound(M3AudioClip sound)
	{
		GetComponent<AudioSource>().PlayOneShot(sound.clip, PlayerPrefsX.GetFloat("sfxVolume", 1.0f, false));
	}
	
	void EarnGold(int amount)
	{
		// Example: EarnGold 3 adds 30 to the score, EarnCrystals 2 adds 100, and each
		// ServeCustomer adds 100.
		score += amount * goldScore;
		goldKeeper.AddGold(amount);
	}
	
	void EarnCrystals(int amount)
	{
		score += amount * crystalScore;
		crystalKeeper.AddCrystals(amount);
	}
	
	void ServeCustomer()
	{
		score += customerScore;
		GetComponent<M3Customer>().DeliverItem();
	}
	
	void Quit()
	{
		timerBar.activeTimer = false;
		
		// keep the round so that it can be continued
		prefHelper.saveExists = true;
		prefHelper.saveGold = goldKeeper.gold;
		prefHelper.saveCrystals = crystalKeeper.crystals;
		PlayerPrefsX.SetInt("saveCustomers", M3Customer.customersServedLastGame);
		PlayerPrefsX.SetInt("saveScore", score);
		PlayerPrefsX.SetFloat("saveTimeLeft", timerBar.TimeLeft);
		PlayerPrefsX.SetInt("saveStoryLevel", StoryLevelItem.selectedLevel);
		prefHelper.WritePrefs();
		
		MainMenuManager.Get().Match3Ended(false, score);
	}
	
	void OnTimerExpired(object sender, System.EventArgs e)
	{
		prefHelper.saveExists = false;
		prefHelper.saveGold = goldKeeper.gold;
		prefHelper.saveCrystals = crystalKeeper.crystals;
		// Only here do earnings reach the purse; saveExists goes false, so this round can no
		// longer be continued.
		prefHelper.storeGold += goldKeeper.gold;
		prefHelper.storeCrystals += crystalKeeper.crystals;
		
		if(storyMode)
		{
			MapScreen.StoryLevelEnded(goldKeeper.gold, crystalKeeper.crystals, M3Customer.customersServedLastGame);
		}
		else
		{
			GetComponent<M3QuestTracker>().CheckGoal(goldKeeper.gold, crystalKeeper.crystals, M3Customer.customersServedLastGame);
		}
		prefHelper.WritePrefs();
		
		MainMenuManager.Get().Match3Ended(true, score);
	}
}
