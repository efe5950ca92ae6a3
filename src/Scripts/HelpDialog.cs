/*
 * Shows a paged help dialog whose three parallel arrays hold, per page, a heading sprite, a
 * screenshot sprite and a localization key for the body text. Start finds the child objects by
 * path and shows page 0. DisplayHelp jumps to the page for an enum entry, and AdvanceHelp steps
 * forward with wrap-around. Show, AdvanceHelp and OnOK notify an optional listener by message.
 */
using UnityEngine;

public class HelpDialog : MonoBehaviour {
	public enum helpSequence
	{
		HowToPlay,
		FillingOrders,
		Dragonfire,
		SpecialItems,
		Hearts,
		Tiles
	};
	
	GameObject goHeading;
	GameObject goBodyText;
	GameObject goImage;
	
	private int nSequence;
	
	public GameObject ListeningObject;
	
	public string[] headerSequence;
	public string[] imageSequence;
	public string[] textSequence;
	bool   m_wasShown = false;
	
	/// <summary>
	/// The enum value is used directly as the page index, so the enum order must match the arrays:
	/// HowToPlay is page 0 and Tiles is page 5.
	/// </summary>
	public void DisplayHelp( helpSequence entry ) 
	{
		Debug.LogError( "called" );
	
		// Go to the first sequence for the correct sequence
		// Turn on the dialog
		nSequence = (int)entry;
		RefreshCurrentSequence();
		
	}
	
	void Start () {
		// Grab children and store them
		goHeading = GameObject.Find( gameObject.name + "/Heading" );
		goBodyText = GameObject.Find( gameObject.name + "/BodyText" );
		goImage = GameObject.Find( gameObject.name + "/Screenshot" );
		
		// Sanity check headercount == imagecount == textcount
		if ((headerSequence.Length != imageSequence.Length) || (imageSequence.Length != textSequence.Length)) {
			Debug.LogError( "Invalid help dialog configuration" );
			return;
		}
		
		if (headerSequence.Length > 0) {
			goHeading.GetComponent<UISprite>().spriteName = headerSequence[0];
			goImage.GetComponent<UISprite>().spriteName = imageSequence[0];
			goBodyText.GetComponent<UILabel>().key = textSequence[0];
			goHeading.GetComponent<UISprite>().MakePixelPerfect();
			goImage.GetComponent<UISprite>().MakePixelPerfect();
		}
	}
	
	void AdvanceHelp() {
		nSequence++;
		// Wraps back to the first page: with 6 pages, index 5 advances to 0.
		if (nSequence >= headerSequence.Length)
			nSequence = 0;
		
		RefreshCurrentSequence();
		
		if (ListeningObject)
			ListeningObject.SendMessage ("HelpAdvance");
	}
	
	public void Show()
	{
		m_wasShown = true;
		
		if ( ListeningObject )
			ListeningObject.SendMessage ("HelpShow");
	}
	
	void RefreshCurrentSequence() {
		
		// goHeading stays null until Start has run, so an earlier call only keeps the stored index
		// and changes nothing on screen.
		if ( null == goHeading )
			return;
		
		goHeading.GetComponent<UISprite>().spriteName = headerSequence[nSequence];
		goImage.GetComponent<UISprite>().spriteName = imageSequence[nSequence];
		
		goHeading.GetComponent<UISprite>().MakePixelPerfect();
		goImage.GetComponent<UISprite>().MakePixelPerfect();

		goBodyText.GetComponent<UILabel>().key = textSequence[nSequence];
		goBodyText.SendMessage ("ChangedLanguage", Language.CurrentLanguage());
	}
	
	void OnOK() {
		if ( m_wasShown ) {
			m_wasShown = false;
		}
		
		if ( ListeningObject )
			ListeningObject.SendMessage ("HelpHidden");

	}
	
	void ChangedLanguage ( LanguageCode code ) {
		RefreshCurrentSequence();
	}
	
}
