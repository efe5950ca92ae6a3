// Stand-in for the NGUI widget library (not NGUI's code): buttons, checkboxes and sliders that send their messages.
using UnityEngine;

static class UIMessage
{
	public static void Send(GameObject receiver, string functionName, object arg)
	{
		if (receiver != null && !string.IsNullOrEmpty(functionName))
		{
			receiver.SendMessage(functionName, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>
	/// Only clicks send here, unlike NGUI's UIButtonMessage, whose trigger field chooses the event.
	/// </summary>
	void OnClick()
	{
		SendClick();
	}

	void SendClick()
	{
		UIMessage.Send(target != null ? target : gameObject, functionName, gameObject);
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;
	public GameObject eventReceiver;
	public string functionName;

	void OnClick()
	{
		isChecked = !isChecked;
		UIMessage.Send(eventReceiver, functionName, isChecked);
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;
	float current = 1f;

	public float sliderValue
	{
		get
		{
			return current;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (v != current)
			{
				current = v;
				UIMessage.Send(eventReceiver, functionName, v);
			}
		}
	}
}
