using UnityEngine;

// Shows an amount on the label beside it, at once or counting up or down to it
public class UpdateCurrency : MonoBehaviour
{
	private float shown = 0f;
	private float target = 0f;
	private float speed = 0f;
	
	public void SetImmediate(int amount)
	{
		shown = target = amount;
		Show();
	}
	
	public void SetCountTo(int amount, float seconds)
	{
		target = amount;
		speed = Mathf.Abs(target - shown) / Mathf.Max(seconds, Time.deltaTime);
	}
	
	void Update()
	{
		if(shown != target)
		{
			float step = speed * Time.deltaTime;
			shown = Mathf.Abs(target - shown) <= step ? target : shown + (target > shown ? step : -step);
			Show();
		}
	}
	
	void Show()
	{
		GetComponent<UILabel>().text = Mathf.RoundToInt(shown).ToString();
	}
}
