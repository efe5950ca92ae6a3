/*
 * Shows a text, then hides itself and its children after the given seconds; zero or fewer seconds
 * leave it shown.
 */
using UnityEngine;

public class MessagePopup : MonoBehaviour
{
	public UILabel label;
	
	private float timeLeft = 0f;
	
	public void Display(string text, float seconds)
	{
		SetActive(true);
		label.text = text;
		timeLeft = seconds;
	}
	
	public void SetActive(bool bActive)
	{
		gameObject.SetActiveRecursively(bActive);
	}
	
	void Update()
	{
		if(timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if(timeLeft <= 0f)
			{
				SetActive(false);
			}
		}
	}
}
