using System;
using System.Globalization;
using UnityEngine;

// The start: does Unity's part for the game's scripts. It builds the scene, runs the frames and takes
// the player's taps and typing as lines on standard input (README lists the commands).
public class Program
{
	static void Main()
	{
		Scene.Build();
		Engine.Load();
		Engine.Frame();
		
		string line;
		while(!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			Command(line);
		}
		Engine.Quit();
	}
	
	// one line of the player's input, then one frame
	public static void Command(string line)
	{
		// Only the first space splits, so the rest stays whole for click, type, wait and show, and
		// an object path or typed text may hold spaces.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		// At most three arguments: the third keeps its spaces, so send can pass a whole sentence
		// as the message's argument.
		string[] args = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch(words.Length > 0 ? words[0] : string.Empty)
		{
		case "click":
			Find(rest)?.SendMessage("OnClick");
			break;
		case "send":
			if(args.Length > 2)
				Find(args[0])?.SendMessage(args[1], args[2]);
			else if(args.Length == 2)
				Find(args[0])?.SendMessage(args[1]);
			break;
		case "slide":
			float value;
			// Invariant culture, so "0.3" parses the same on every machine; a comma decimal is
			// refused.
			if(args.Length < 2 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				Engine.output("error: slide needs a slider and a number: " + line);
				break;
			}
			GameObject slider = Find(args[0]);
			if(slider != null)
				slider.GetComponent<UISlider>().sliderValue = value;
			break;
		case "type":
			Engine.Type(rest);
			break;
		case "back":
			Engine.PressKey(KeyCode.Escape);
			break;
		case "wait":
			float seconds;
			if(float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				Engine.Run(seconds);
			else
				Engine.output("error: wait needs a number of seconds: " + line);
			break;
		case "show":
			if(rest.Length > 0)
			{
				GameObject root = Find(rest);
				if(root != null)
					Show(root.transform);
				break;
			}
			foreach(GameObject go in Engine.objects)
			{
				if(go.transform.parent == null)
					Show(go.transform);
			}
			break;
		case "":
			break;
		default:
			Engine.output("error: unknown command " + line);
			break;
		}
		// Every line, even an empty or unknown one, runs one frame.
		Engine.Frame();
	}
	
	static GameObject Find(string path)
	{
		GameObject go = GameObject.Find(path);
		if(go == null)
		{
			// Logs the miss but still returns null; callers use ?. or a null check.
			Engine.output("error: no active object " + path);
		}
		return go;
	}
	
	// each active object under this one: its path, its label's text and its sprite
	static void Show(Transform transform)
	{
		// An inactive object is not printed, but its children are still walked.
		if(transform.gameObject.active)
		{
			string path = transform.name;
			for(Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}
			UILabel label = transform.GetComponent<UILabel>();
			UISprite sprite = transform.GetComponent<UISprite>();
			// Newlines in a label print as \n, so each object stays on one output line.
			Engine.output(path + (label != null ? " \"" + label.text.Replace("\n", "\\n") + "\"" : "") + (sprite != null ? " " + sprite.spriteName : ""));
		}
		for(int i = 0; i < transform.childCount; ++i)
		{
			Show(transform.GetChild(i));
		}
	}
}
