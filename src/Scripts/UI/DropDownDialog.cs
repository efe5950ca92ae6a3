/*
 * Tells every PopupClosed subscriber, through one static event, that this dialog was closed.
 */
using UnityEngine;

public class DropDownDialog : MonoBehaviour
{
	public static event System.EventHandler PopupClosed;
	
	public GameObject yesButton;
	public GameObject noButton;
	public UILabel yesButtonText;
	public UILabel noButtonText;
	public UILabel textLabel;
	
	// sent by the dialog's close button
	void ClosePressed()
	{
		// Skipping a null event avoids throwing when nobody has subscribed.
		if(PopupClosed != null)
		{
			PopupClosed(this, new System.EventArgs());
		}
	}
}
