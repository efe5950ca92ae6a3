/*
 * One level node on the story map: Activate rebuilds its visuals from the public unlock,
 * completion and star fields, and OnSelected, for unlocked nodes only, records the node's level in
 * a static shared by every instance and raises a static event for other map components.
 */
using UnityEngine;
using System;

public class StoryLevelItem : MonoBehaviour
{
	public GameObject goBackground;
	public GameObject goAlert;
	public GameObject goComplete;
	public GameObject goLabel;
	public GameObject goLock;
	public GameObject goSelectHighlight;
	public GameObject[] goStars;

	public int nStars;
	public int nRealLevel;

	public bool bUnlocked;
	public bool bComplete;

	private static int s_selectedLevel = 0;

	public static event System.EventHandler ItemSelected;
	public static int selectedLevel
	{
		get
		{
			return s_selectedLevel;
		}
	}
	/// <summary>
	/// s_selectedLevel changes only when at least one handler is subscribed, so with no listeners a
	/// click records nothing.
	/// </summary>
	protected virtual void OnItemSelected()
	{
		if(ItemSelected != null)
		{
			s_selectedLevel = nRealLevel;
			ItemSelected(this, new System.EventArgs());
		}
	}

	/// <summary>
	/// Indexes at or beyond MapScreen.GetMaxLevels() are silently ignored, leaving the previous
	/// selection.
	/// </summary>
	public static void SetNextLevel(int nIndex)
	{
		if(nIndex < MapScreen.GetMaxLevels())
		{
			s_selectedLevel = nIndex;
		}
	}

	public void SetActive(bool bActive)
	{
		gameObject.SetActiveRecursively(bActive);
	}

	public void Activate()
	{	
		// Labels are one-based: nRealLevel 0 shows "1".
		int literalLevel = nRealLevel+1;

		// Everything is switched off first so that children from a previous state don't stay
		// visible, and then only the wanted parts are re-enabled.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;		
		goBackground.active = true;
		goComplete.active = bComplete;
		goLock.active = !bUnlocked;
		goSelectHighlight.active = false;

		goLabel.active = bUnlocked;
		goLabel.GetComponent<UILabel>().text = literalLevel.ToString();
		goAlert.active = false;
		
		SetNumStars(nStars);
	}

	public void SetNumStars(int nStars)
	{
		foreach(var star in goStars)
		{
			// Post-decrement lights the first nStars entries: with nStars 2 and three stars, the
			// first two are on and the third is off.
			star.active = (nStars--) > 0;
		}
	}

	public void OnSelected()
	{
		if (goLock.active)
			return;

		OnItemSelected();

		goSelectHighlight.active = true;
	}
}
