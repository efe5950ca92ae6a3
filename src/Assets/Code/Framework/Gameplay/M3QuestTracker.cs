/*
 * Walks the player through a fixed list of eight goals, keeping the current index in the
 * currentQuest pref so progress survives restarts. CheckGoal, called when a challenge round's
 * timer runs out, only sets currGoalComplete. AwardQuestRewards pays the reward and advances the
 * index, or SkipQuest advances it for a crystal fee. Once the index passes the last goal, hasGoal
 * turns false and goalKey gives the all-done key.
 */
using UnityEngine;

// The challenge goals: each is reached in one challenge round and pays a reward into the purse
public class M3QuestTracker : MonoBehaviour
{
	enum GoalType
	{
		Gold,
		Crystals,
		Customers
	};
	
	class Goal
	{
		public GoalType type;
		public int amount;
		public int rewardGold;
		public int rewardCrystals;
		public string key;
		
		public Goal(GoalType type, int amount, int rewardGold, int rewardCrystals, string key)
		{
			this.type = type;
			this.amount = amount;
			this.rewardGold = rewardGold;
			this.rewardCrystals = rewardCrystals;
			this.key = key;
		}
	}
	
	static Goal[] goals =
	{
		new Goal(GoalType.Gold, 100, 200, 0, "QUEST_1"),
		new Goal(GoalType.Customers, 5, 0, 5, "QUEST_2"),
		new Goal(GoalType.Crystals, 10, 300, 0, "QUEST_3"),
		new Goal(GoalType.Gold, 300, 0, 10, "QUEST_4"),
		new Goal(GoalType.Customers, 12, 500, 0, "QUEST_5"),
		new Goal(GoalType.Crystals, 25, 0, 15, "QUEST_6"),
		new Goal(GoalType.Gold, 600, 1000, 0, "QUEST_7"),
		new Goal(GoalType.Customers, 20, 0, 25, "QUEST_8")
	};
	
	public StoreManager store;
	public int skipPrice = 5;			// in crystals
	public bool currGoalComplete = false;
	
	/// <summary>
	/// Read from the prefs on every access rather than cached, so it changes as soon as NextGoal
	/// writes it; it is 0 when the key was never saved.
	/// </summary>
	int currGoal
	{
		get { return PlayerPrefsX.GetInt("currentQuest", false); }
	}
	
	public bool hasGoal
	{
		get { return currGoal < goals.Length; }
	}
	
	public string goalKey
	{
		get { return hasGoal ? goals[currGoal].key : "QUEST_ALL_DONE"; }
	}
	
	// at the end of a challenge round
	public void CheckGoal(int gold, int crystals, int customers)
	{
		currGoalComplete = false;
		if(!hasGoal)
			return;
		
		Goal goal = goals[currGoal];
		// Example: goal 0 needs 100 gold, so a round ending with 120 gold sets currGoalComplete,
		// while 90 leaves it false.
		int reached = goal.type == GoalType.Gold ? gold : (goal.type == GoalType.Crystals ? crystals : customers);
		currGoalComplete = reached >= goal.amount;
	}
	
	public void AwardQuestRewards()
	{
		Goal goal = goals[currGoal];
		store.AddCoins(goal.rewardGold);
		store.AddCrystals(goal.rewardCrystals);
		NextGoal();
	}
	
	public bool SkipQuest()
	{
		// With the default price of 5, a purse of 4 crystals refuses the skip and changes nothing;
		// a purse of 5 leaves 0 and moves to the next goal.
		if(!hasGoal || store.prefHelper.storeCrystals < skipPrice)
			return false;
		
		store.AddCrystals(-skipPrice);
		NextGoal();
		return true;
	}
	
	void NextGoal()
	{
		currGoalComplete = false;
		// Writing 8 after the last goal makes hasGoal false; WritePrefs then saves the PrefHelper
		// state along with it.
		PlayerPrefsX.SetInt("currentQuest", currGoal + 1);
		store.prefHelper.WritePrefs();
	}
}
