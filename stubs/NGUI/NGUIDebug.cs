// Stand-in for the NGUI widget library (not NGUI's code): its on-screen debug log, sent to the engine's log.
using UnityEngine;

public static class NGUIDebug
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
