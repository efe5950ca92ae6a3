/*
 * Manages the options screen: help, hints, two social toggles, and music and effects volume.
 * Values load from PlayerPrefsX when PrefHelper raises PrefsLoaded. PreDisplayOptions then pushes
 * them into the checkboxes and sliders and wires each control to a named callback on this object.
 * Each callback copies the control's value back and stores it at once, and some also report an
 * analytics event or update the music volume. Start and OnEnable hide the social controls when
 * they are turned off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameOptionsManager : MonoBehaviour {
	public PrefHelper	prefHelper;
	public UICheckbox 	checkboxHelp;
	public UICheckbox 	checkboxHints;
	public UICheckbox	checkboxOpenFeint;
	public UICheckbox	checkboxFacebook;
	public UISlider 	sliderMusic;
	public UISlider 	sliderSFX;
	
	public  GameObject	goOF;
	public  GameObject	goFB;

	// Variables
	public bool bEnableOpenFeint = false;	//	marked public for Nook activating where it doesn't use the dialog code
    public bool bEnableFacebook = false;
	
	public bool bHelp = true;
	public bool bHint = true;
	public float fMusic = 0.9999f;
	public float fSFX = 0.9999f;
	/// <summary>
	/// Volumes are capped just under 1: loading falls back to this value, and both volume callbacks
	/// clamp slider values above it.
	/// </summary>
	const float maxVolume = 0.9999f;
     
    /// <summary>
    /// Set only after the first load, so SaveOptions cannot overwrite stored prefs with the field
    /// defaults.
    /// </summary>
    bool hasLoadedOptions = false;
    bool hasRunOpenFeintInit = false;
    bool hasRunFacebookInit = false;

    /// <summary>
    /// Set true at declaration and never cleared, so the Facebook toggle stays off and hidden and
    /// its saved value is ignored on load.
    /// </summary>
    private bool disableFacebook = true;


    void Start ()
    {
        // Subscribes so OnPrefsLoaded can fill the fields; OnDestroy removes the handler so the
        // static event does not keep calling a destroyed object.
        PrefHelper.PrefsLoaded += OnPrefsLoaded; 
        if ( _Globals.isNookBuild ) {
        	bEnableOpenFeint    = false;
        	bEnableFacebook     = false;

			goOF.SetActiveRecursively( false );
			goFB.SetActiveRecursively( false );

            disableFacebook = true;

		}

        if ( disableFacebook ) {
            bEnableFacebook = false;
			goFB.SetActiveRecursively( false );
        }


    }
	
	void SaveOptions()
	{
        if ( hasLoadedOptions ) {
            PlayerPrefsX.SetBool("hintsEnabled", bHint, false);
            PlayerPrefsX.SetBool("helpEnabled", bHelp, false);
            PlayerPrefsX.SetBool("openFeintEnabled", bEnableOpenFeint, false);
            PlayerPrefsX.SetBool("facebookEnabled", bEnableFacebook, false);
            PlayerPrefsX.SetFloat("musicVolume", fMusic, false);
            PlayerPrefsX.SetFloat("sfxVolume", fSFX, false);
        }
	}

    void OnDestroy () {
        PrefHelper.PrefsLoaded -= OnPrefsLoaded;
    }

    void OnPrefsLoaded (object obj, EventArgs args) {

        bHelp = PlayerPrefsX.GetBool("helpEnabled", true, false);
        bHint = PlayerPrefsX.GetBool("hintsEnabled", true, false);
        // Nook builds force OpenFeint off whatever the stored value, which matches the hidden
        // control.
        bEnableOpenFeint = !_Globals.isNookBuild && PlayerPrefsX.GetBool("openFeintEnabled", false, false);
        bEnableFacebook = !disableFacebook && PlayerPrefsX.GetBool("facebookEnabled", false, false);
        fMusic = PlayerPrefsX.GetFloat("musicVolume", maxVolume, false);
        fSFX = PlayerPrefsX.GetFloat("sfxVolume", maxVolume, false);

        PreDisplayOptions();
        hasLoadedOptions = true;
    }

    /// <summary>
    /// Reapplies the hiding on every enable, so the social controls stay hidden each time the
    /// screen is reopened.
    /// </summary>
    void OnEnable () {
		
		if ( _Globals.isNookBuild ) {
			bEnableOpenFeint            = false;
			bEnableFacebook             = false;
			
			goOF.SetActiveRecursively( false );
			goFB.SetActiveRecursively( false );
		}

        if ( disableFacebook ) {
            bEnableFacebook = false;
            goFB.SetActiveRecursively( false );
        }

    }

	
	public void PreDisplayOptions()
	{
		if ( checkboxHelp != null )
		{
			checkboxHelp.eventReceiver = gameObject;
			checkboxHelp.functionName = "OnClickHelpCB";
			checkboxHelp.isChecked = bHelp;
		}
		
		if ( checkboxHints != null )
		{
			checkboxHints.eventReceiver = gameObject;
			checkboxHints.functionName = "OnClickHintsCB";
			checkboxHints.isChecked = bHint;
		}
		
		// Inactive controls are left unwired, so a hidden social checkbox never calls back here.
		if ( checkboxOpenFeint != null && goOF.active == true )
		{
			checkboxOpenFeint.eventReceiver = gameObject;
			checkboxOpenFeint.functionName = "OnClickOpenFeintCB";
			checkboxOpenFeint.isChecked = bEnableOpenFeint;
		}
		
		if ( checkboxFacebook != null && goFB.active == true )
		{
			checkboxFacebook.eventReceiver = gameObject;
			checkboxFacebook.functionName = "OnClickFacebookCB";
			checkboxFacebook.isChecked = bEnableFacebook;
		}
		
		if ( sliderMusic != null )
		{
			sliderMusic.eventReceiver = gameObject;
			sliderMusic.functionName = "OnUpdateMusicCB";
			sliderMusic.sliderValue = fMusic;
		}
		
		if ( sliderSFX != null )
		{
			sliderSFX.eventReceiver = gameObject;
			sliderSFX.functionName = "OnUpdateSFXCB";
			sliderSFX.sliderValue = fSFX;
		}
	}
	
	void OnClickOpenFeintCB()
	{
		if ( checkboxOpenFeint != null )
		{
			bEnableOpenFeint = checkboxOpenFeint.isChecked;
		}
		
		// Each toggle is stored immediately, so the choice persists even without SaveOptions.
		PlayerPrefsX.SetBool("openFeintEnabled", bEnableOpenFeint, false);
		
		if ( bEnableOpenFeint == true && hasRunOpenFeintInit == false ) {
			hasRunOpenFeintInit = true;
		}
	}
	
	void OnClickFacebookCB()
	{
		if ( checkboxFacebook != null )
		{
			bEnableFacebook = checkboxFacebook.isChecked;
		}
		
		PlayerPrefsX.SetBool("facebookEnabled", bEnableFacebook, false);
		
		if ( bEnableFacebook == true && hasRunFacebookInit == false ) {
			hasRunFacebookInit = true;
		}
	}
	
	void OnClickHelpCB()
	{
		if ( checkboxHelp != null )
		{
			bHelp = checkboxHelp.isChecked;
		}
		
		PlayerPrefsX.SetBool("helpEnabled", bHelp, false);
		
		// Reports the new state as Enabled Yes or No; FlurryManager drops it in debug builds.
		Dictionary< string, string > dict = new Dictionary<string, string>();
		dict.Add( "Enabled", (bHelp) ? "Yes" : "No" );
		FlurryManager.ReportEvent("Option Help", dict );
	}
	
	void OnClickHintsCB()
	{
		if ( checkboxHints != null )
		{
			bHint = checkboxHints.isChecked;
		}
		
		PlayerPrefsX.SetBool("hintsEnabled", bHint, false);
		Dictionary< string, string > dict = new Dictionary<string, string>();
		dict.Add( "Enabled", (bHint) ? "Yes" : "No" );
		FlurryManager.ReportEvent("Option Hints", dict );
	}


	void OnUpdateMusicCB()
	{
		if ( sliderMusic != null )
			fMusic = sliderMusic.sliderValue;
		
		// Clamps a full slider value of 1.0 down to 0.9999 before storing.
		if ( fMusic > maxVolume )
			fMusic = maxVolume;
			
		PlayerPrefsX.SetFloat( "musicVolume", fMusic, false );
		
		// Only music volume is applied live here; effects volume is only stored.
		MainMenuManager.UpdateMusicVolume();
	}
	
	void OnUpdateSFXCB()
	{
		if ( sliderSFX != null )
			fSFX = sliderSFX.sliderValue;
		
		if ( fSFX > maxVolume )
			fSFX = maxVolume;
		
		PlayerPrefsX.SetFloat( "sfxVolume", fSFX, false );
	}
}
