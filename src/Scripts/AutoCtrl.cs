using UnityEngine;
using System.Collections;

// Bridge to the game's Android activity
public class AutoCtrl
{
	// after the first back press at the main menu, the next press within this wait quits
	public static IEnumerator waitfortime()
	{
		yield return new WaitForSeconds(2.0f);
		MainMenuManager.ifquit = false;
	}
	
	public static void PayCoins(string index)
	{
		// int.Parse throws on a non-number, and an index past the list throws too.
		Pay(StoreManager.instance.storeInfo.goldCategory.items[int.Parse(index)]);
	}
	
	public static void PayCrystals(string index)
	{
		Pay(StoreManager.instance.storeInfo.crystalsCategory.items[int.Parse(index)]);
	}
	
	// the activity's billing answers by sending purchaseAndroidIAPSucceededEvent to the store
	static void Pay(StoreInfo.CurrencyItem item)
	{
		// Both handles are disposed after the call, so none outlives it.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			jo.Call("Pay", item.androidInAppID);
		}
	}
}
