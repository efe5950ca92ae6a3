/*
 * One page of the story map, grouping level nodes and connecting path objects. DisplayLevelStage
 * refreshes every node, shows the paths and re-selects the node matching the static selected
 * level. The ItemSelected handler clears every highlight, so only the node being selected keeps
 * one.
 */
using UnityEngine;
using System;

public class StoryPage : MonoBehaviour
{	
	public StoryLevelItem[] levels;
	public GameObject[] paths;			// now sticks
	public int nStars;
	public int nMaxStars;				// total to earn
	public string MapNameKey = string.Empty;
	public string MapName = string.Empty;

	void Start()
	{
		// The event is static, so OnDestroy must remove this handler, or it would keep firing on a
		// destroyed page.
		StoryLevelItem.ItemSelected += OnLevelSelected;
	}
	void OnDestroy()
	{
		StoryLevelItem.ItemSelected -= OnLevelSelected;
	}

	public void SetActive(bool bEnable)
	{
		gameObject.SetActiveRecursively(bEnable);
		foreach(var level in levels)
		{
			level.SetActive(bEnable);
		}	
	}

	public void DisplayLevelStage()
	{
		int nLevelStage = 1;
		StoryLevelItem goSelected = null;

		if(MapNameKey != null)
		{
			MapName = Language.Get(MapNameKey);
		}
		foreach(var x in levels)
		{
			x.Activate ();

			nLevelStage++;

			// The alert shows for levels carrying a special item whose index is not below the
			// highest completed level.
			x.goAlert.active = MapScreen.GetLevelRequirements(x.nRealLevel).SpecialItem && !(MapScreen.GetMaxCompletedStoryLevel() > x.nRealLevel);
			
			if(x.nRealLevel == StoryLevelItem.selectedLevel)
				goSelected = x;
		}
		foreach(var path in paths)
		{
			path.active = true;
		}

		// OnSelected raises the event first, which clears all highlights here, and then sets its
		// own highlight, so the order leaves exactly this node lit.
		if(goSelected != null)
		{
			goSelected.OnSelected();
		}
	}

	private void OnLevelSelected(object obj, EventArgs args)
	{
		foreach(var level in levels)
		{
			level.goSelectHighlight.active = false;
		}
	}
}
