/*
 * Stores an integer state that callers set and read directly.
 */
using UnityEngine;

public class StateMachine : MonoBehaviour
{
	public int currentState = 0;
	
	public void SetState(int state)
	{
		currentState = state;
	}
}
