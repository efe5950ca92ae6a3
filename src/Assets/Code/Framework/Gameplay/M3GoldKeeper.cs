/*
 * Holds the round's gold and raises the static GoldEarned event after each AddGold call.
 */
using UnityEngine;

public class M3GoldKeeper : MonoBehaviour
{
	public static event System.EventHandler GoldEarned;
	
	public int gold = 0;
	
	public void AddGold(int amount)
	{
		gold += amount;
		if(GoldEarned != null)
		{
			GoldEarned(this, new System.EventArgs());
		}
	}
}
