/*
 * Holds a round's crystal count and raises the static CrystalEarned event after each addition,
 * even of zero.
 */
using UnityEngine;

public class M3CrystalKeeper : MonoBehaviour
{
	public static event System.EventHandler CrystalEarned;
	
	public int crystals = 0;
	
	public void AddCrystals(int amount)
	{
		crystals += amount;
		if(CrystalEarned != null)
		{
			CrystalEarned(this, new System.EventArgs());
		}
	}
}
