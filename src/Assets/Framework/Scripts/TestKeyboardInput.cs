/*
 * Opens the on-screen keyboard with preset text and, when the user finishes, logs the entered
 * text.
 */
using UnityEngine;

public class TestKeyboardInput : MonoBehaviour {

	
	private TouchScreenKeyboard keyboard;
	

	public void ShowKeyboard() {
		        NGUIDebug.Log("ShowKeyboard called");
		keyboard = TouchScreenKeyboard.Open("hello world", TouchScreenKeyboardType.ASCIICapable);
	}
	
	void Update() {
		if (keyboard != null && keyboard.done) {
			NGUIDebug.Log( "Keyboard text returned " + keyboard.text );
			
			// Clearing the reference makes the text log once rather than on every later frame.
			keyboard = null;
		}
	}
}
