/*
 * Waits the set delay on start, then sends the named message to the target, or to this object when
 * no target is set.
 */
using UnityEngine;
using System.Collections;

public class ExecuteDelayed : MonoBehaviour {
	public GameObject target;
	public float delay;
	public string functionName = "DelayedExecute";
	
	private IEnumerator Start()
	{
		GameObject go = (target != null) ? target : gameObject;
		
		if ( delay > 0.0f ) {
			yield return new WaitForSeconds( delay );
		}
		
		go.SendMessage( functionName, SendMessageOptions.DontRequireReceiver );
	}
}
