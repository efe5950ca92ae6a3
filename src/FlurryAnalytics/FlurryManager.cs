/*
 * Tracks one process-wide flag marking the analytics session as started. The object running Start
 * survives scene loads and starts the session. Each static report call returns at once in debug
 * builds, and otherwise starts the session first if it has not been started yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
	static bool _initialized = false;
	
	void Start()
	{
		DontDestroyOnLoad( this.gameObject );

		StartFlurrySession();
	}

	void OnApplicationPause( bool bPause ) {
	}

	void OnApplicationQuit() {
	
	}
	
	static string flurryKey_GooglePlay = "FLURRY_KEY_GOOGLE_PLAY";
	static string flurryKey_Kindle     = "FLURRY_KEY_KINDLE";
	static string flurryKey_Nook       = "FLURRY_KEY_NOOK";

	static void StartFlurrySession()
	{
		_initialized = true;
	}
	
	/// <summary>
	/// Lets the static report calls work before any FlurryManager has run Start; once the flag is
	/// set, later calls skip the restart.
	/// </summary>
	static void ValidateInstance()
	{
		if ( !_initialized )
		{
			StartFlurrySession();
			_initialized = true;
		}
	}

	static public void ReportEvent( string eventItem )
	{
		//	don't report in Unity editor
		if ( Debug.isDebugBuild )
			return;

		ValidateInstance();
	}

	static public void ReportEvent( string eventItem,  Dictionary< string, string > eventParams )
	{
		//	don't report in Unity editor
		if ( Debug.isDebugBuild )
			return;
		
		ValidateInstance();
	}

	static public void ReportTimedEvent( string eventItem )
	{
		//	don't report in Unity editor
		if ( Debug.isDebugBuild )
			return;
		
		ValidateInstance();
	}

	static public void EndTimedEvent( string eventItem )
	{
		//	don't report in Unity editor
		if ( Debug.isDebugBuild )
			return;
		
		ValidateInstance();
	}
}
