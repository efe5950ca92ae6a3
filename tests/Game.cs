using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the start program runs it, driven by the same input lines, with a prefs file of its own
public class Game : IDisposable
{
	public List<string> output = new List<string>();
	/// <summary>
	/// A new file for each game, so runs never share saved progress.
	/// </summary>
	string prefs = Path.Combine(Path.GetTempPath(), "witch-test-" + Guid.NewGuid() + ".txt");
	
	public Game()
	{
		// The variable is process-wide, which is why tests run one at a time.
		Environment.SetEnvironmentVariable("WITCH_PREFS_FILE", prefs);
		Start();
	}
	
	// a start of the program: statics as a new process has them, the scene, then the saved data loads
	public void Start()
	{
		// Statics survive a Restart in one process, so they are reset to what a new process has. A
		// new private static that holds progress needs a line here too.
		MainMenuManager.isDone = false;
		StoryLevelItem.SetNextLevel(0);
		Static(typeof(MapScreen), "currentPage").SetValue(null, 0);
		Static(typeof(M3GoldKeeper), "GoldEarned").SetValue(null, null);
		Static(typeof(M3CrystalKeeper), "CrystalEarned").SetValue(null, null);
		Static(typeof(M3Customer), "ItemDelivered").SetValue(null, null);
		AndroidJavaObject.billingPaysForTests = false;
		Engine.output = output.Add;
		Scene.Build();
		Engine.Load();
		Engine.Frame();
		// One second lets the loading message clear, so the first test line meets the menu.
		Play("wait 1");
	}
	
	static System.Reflection.FieldInfo Static(Type type, string name)
	{
		return type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
	}
	
	public void Restart()
	{
		Engine.Quit();
		Start();
	}
	
	public void Play(params string[] lines)
	{
		foreach(string line in lines)
		{
			Program.Command(line);
		}
	}
	
	// what the start program prints for these lines
	public string Said(params string[] lines)
	{
		int from = output.Count;
		Play(lines);
		return string.Join("\n", output.Skip(from));
	}
	
	public static T Find<T>() where T : Component
	{
		// First throws when no object has the component.
		return Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);
	}
	
	public static GameObject Object(string path)
	{
		return GameObject.Find(path);
	}
	
	public static string Text(string path)
	{
		return Object(path).GetComponent<UILabel>().text;
	}
	
	// a challenge round from the main menu: the board's messages, then the clock runs out and the game-over page counts up
	public void ChallengeRound(params string[] board)
	{
		Play("click ButtonNewGame", "click noButton", "wait 1", "click goNewGameBigButton", "wait 1.1");
		Play(board.Select(message => "send Match3 " + message).ToArray());
		Play("wait 100");
	}
	
	public void Dispose()
	{
		Engine.Quit();
		File.Delete(prefs);
	}
}
