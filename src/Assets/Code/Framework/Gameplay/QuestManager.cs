/*
 * Shows or hides the goal panel and writes the tracker's current goal text, adding the done text
 * once it's complete.
 */
using UnityEngine;

// A panel showing the current challenge goal
public class QuestManager : MonoBehaviour
{
	public M3QuestTracker questTracker;
	public UILabel label;
	
	public void Show(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}
	
	public void Refresh()
	{
		label.text = Language.Get(questTracker.goalKey) + (questTracker.currGoalComplete ? " " + Language.Get("QUEST_DONE") : "");
	}
}
