/*
 * Keeps a ranked table in HighScoreN and HighScoreNameN prefs, with N from 0 to one less than
 * nameLabels.Length, and shows it on the labels at Start.
 */
using UnityEngine;

// The high-score screen's table, kept in the prefs
public class HighScoreTable : MonoBehaviour
{
	public UILabel[] nameLabels;
	public UILabel[] scoreLabels;
	
	void Start()
	{
		SetupDisplay();
	}
	
	// the rank the score would take, -1 for none
	public int TestScore(int score)
	{
		for(int i = 0; i < nameLabels.Length; ++i)
		{
			// The test is strictly greater: a score equal to one in the table ranks below it, and
			// a table of stored zeros accepts any positive score.
			if(score > PlayerPrefsX.GetInt("HighScore" + i, false))
			{
				return i;
			}
		}
		return -1;
	}
	
	public void AddScore(string name, int score)
	{
		int rank = TestScore(score);
		if(rank < 0)
			return;
		
		// Shifts each entry below the rank down one place, dropping the last. Example: scores 500,
		// 300, 100, 0, 0 and a new 300 take rank 2, so 100 moves to 3 and 0 to 4.
		for(int i = nameLabels.Length - 1; i > rank; --i)
		{
			PlayerPrefsX.SetString("HighScoreName" + i, PlayerPrefsX.GetString("HighScoreName" + (i - 1)));
			PlayerPrefsX.SetInt("HighScore" + i, PlayerPrefsX.GetInt("HighScore" + (i - 1), false));
		}
		PlayerPrefsX.SetString("HighScoreName" + rank, name);
		PlayerPrefsX.SetInt("HighScore" + rank, score);
	}
	
	public void SetupDisplay()
	{
		for(int i = 0; i < nameLabels.Length; ++i)
		{
			int score = PlayerPrefsX.GetInt("HighScore" + i, false);
			nameLabels[i].text = PlayerPrefsX.GetString("HighScoreName" + i);
			// A zero score shows as blank.
			scoreLabels[i].text = score > 0 ? score.ToString() : string.Empty;
		}
	}
}
