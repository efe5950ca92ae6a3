/*
 * Mirrors the saved game in public fields. Start reads every field from PlayerPrefs, waits one
 * frame, then raises the static PrefsLoaded event. WritePrefs stores every field back under the
 * same keys. Match3 and M3QuestTracker change the fields and then call WritePrefs. The store
 * arrays are saved as comma-separated lists of integers, with bools as 1 and 0, and every value
 * goes through PlayerPrefsX without its secure option.
 */
using UnityEngine;
using System;
using System.Collections;

// The saved game: loaded from PlayerPrefs at start, written back by WritePrefs
public class PrefHelper : MonoBehaviour
{
	public static event System.EventHandler PrefsLoaded;
	
	public bool saveExists = false;		// a round was left early and can be continued
	public int saveGold = 0;			// what the last round earned
	public int saveCrystals = 0;
	public int storeGold = 0;			// the player's purse
	public int storeCrystals = 0;
	
	public int[] storePurchasedTiles;	// indexed by TileData.TileType
	public bool[] storePurchasedBackgroundTiles;
	public bool[] storePurchasedPets;
	public bool[] storeActiveTiles;
	/// <summary>
	/// Read with -1 as the default when the key was never saved.
	/// </summary>
	public int storeActiveBackgroundTile = -1;
	public int storeActivePet = -1;
	
	IEnumerator Start()
	{
		ReadPrefs();
		
		// let the other scripts run their Start (and subscribe) first
		yield return null;
		
		if(PrefsLoaded != null)
		{
			PrefsLoaded(this, new System.EventArgs());
		}
	}
	
	void ReadPrefs()
	{
		saveExists = PlayerPrefsX.GetBool("saveExists", false);
		saveGold = PlayerPrefsX.GetInt("saveGold", false);
		saveCrystals = PlayerPrefsX.GetInt("saveCrystals", false);
		storeGold = PlayerPrefsX.GetInt("storeGold", false);
		storeCrystals = PlayerPrefsX.GetInt("storeCrystals", false);
		
		// The array sizes come from the enum member counts, so adding a member grows the default
		// arrays built when nothing is saved.
		int tileTypes = Enum.GetNames(typeof(TileData.TileType)).Length;
		storePurchasedTiles = ReadInts("storePurchasedTiles", tileTypes);
		storePurchasedBackgroundTiles = ReadBools("storePurchasedBackgroundTiles", Enum.GetNames(typeof(M3BackTile.BackTileType)).Length);
		storePurchasedPets = ReadBools("storePurchasedPets", Enum.GetNames(typeof(M3Pet.PetType)).Length);
		storeActiveTiles = ReadBools("storeActiveTiles", tileTypes);
		storeActiveBackgroundTile = PlayerPrefsX.GetInt("storeActiveBackgroundTile", -1);
		storeActivePet = PlayerPrefsX.GetInt("storeActivePet", -1);
	}
	
	public void WritePrefs()
	{
		PlayerPrefsX.SetBool("saveExists", saveExists);
		PlayerPrefsX.SetInt("saveGold", saveGold);
		PlayerPrefsX.SetInt("saveCrystals", saveCrystals);
		PlayerPrefsX.SetInt("storeGold", storeGold);
		PlayerPrefsX.SetInt("storeCrystals", storeCrystals);
		
		WriteInts("storePurchasedTiles", storePurchasedTiles);
		// Bools are stored as 1 and 0 so that ReadBools can parse them back through ReadInts.
		WriteInts("storePurchasedBackgroundTiles", Array.ConvertAll(storePurchasedBackgroundTiles, b => b ? 1 : 0));
		WriteInts("storePurchasedPets", Array.ConvertAll(storePurchasedPets, b => b ? 1 : 0));
		WriteInts("storeActiveTiles", Array.ConvertAll(storeActiveTiles, b => b ? 1 : 0));
		PlayerPrefsX.SetInt("storeActiveBackgroundTile", storeActiveBackgroundTile);
		PlayerPrefsX.SetInt("storeActivePet", storeActivePet);
	}
	
	static int[] ReadInts(string key, int length)
	{
		string saved = PlayerPrefsX.GetString(key, string.Empty);
		if(saved.Length == 0)
		{
			// Only an empty or missing entry uses length; a saved list gives as many entries as it
			// holds, whatever length is.
			return new int[length];
		}
		// Example: "1,0,3" gives {1, 0, 3}; a non-numeric entry makes int.Parse throw.
		return Array.ConvertAll(saved.Split(','), int.Parse);
	}
	
	static bool[] ReadBools(string key, int length)
	{
		// Any non-zero number reads as true.
		return Array.ConvertAll(ReadInts(key, length), n => n != 0);
	}
	
	static void WriteInts(string key, int[] values)
	{
		// An empty array is written as an empty string, which ReadInts turns back into a
		// zero-filled array of the enum's length.
		PlayerPrefsX.SetString(key, string.Join(",", values));
	}
}
