/*
 * Counts served customers in a static field shared by every instance, raising ItemDelivered after
 * each delivery.
 */
using UnityEngine;

public class M3Customer : MonoBehaviour
{
	public static event System.EventHandler ItemDelivered;
	public static int customersServedLastGame = 0;
	
	public void DeliverItem()
	{
		customersServedLastGame++;
		if(ItemDelivered != null)
		{
			ItemDelivered(this, new System.EventArgs());
		}
	}
}
