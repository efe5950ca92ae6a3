// Stand-in for the Unity engine (not Unity's code): the runtime driving the scripts, with Time, Input, Application, Debug and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameTime = 1f / 30f;
		public static Action<string> output = Console.WriteLine;
		public static List<GameObject> objects = new List<GameObject>();
		public static bool quitRequested;

		internal static bool loaded;
		internal static double now;
		internal static int frame;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static List<(double at, MonoBehaviour script, string method)> invokes = new List<(double, MonoBehaviour, string)>();
		static List<Coroutine> routines = new List<Coroutine>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		const double Epsilon = 1e-4;

		public static void Load()
		{
			loaded = true;
			foreach (var g in objects.ToArray())
			{
				g.active = g.active;
			}
		}

		public static void Frame()
		{
			if (!loaded)
			{
				Load();
			}
			frame++;
			foreach (var b in Live())
			{
				if (!b.started)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator e)
					{
						StartCoroutine(e);
					}
				}
			}
			foreach (var b in Live())
			{
				if (b.started)
				{
					Call(b, "Update");
				}
			}
			foreach (var c in routines.ToArray())
			{
				if (c.frame < frame && c.wait == null && now + Epsilon >= c.until)
				{
					Step(c);
				}
			}
			routines.RemoveAll(c => c.done);
			foreach (var i in invokes.ToArray())
			{
				if (now + Epsilon >= i.at)
				{
					invokes.Remove(i);
					var m = FindMethod(i.script.GetType(), i.method);
					if (m == null)
					{
						Debug.LogError("Invoke " + i.method + " has no receiver!");
					}
					else
					{
						Run(i.script, m, null);
					}
				}
			}
			GUI.draws.Clear();
			GUI.matrix = Matrix4x4.identity;
			foreach (var b in Live())
			{
				if (b.started)
				{
					// Called once per frame here; Unity calls OnGUI several times per frame, once
					// for each GUI event.
					Call(b, "OnGUI");
				}
			}
			now += frameTime;
			keys.Clear();
		}

		public static void Run(float seconds)
		{
			double end = now + seconds - Epsilon;
			while (now < end)
			{
				Frame();
			}
		}

		public static void PressKey(KeyCode key) => keys.Add(key);

		public static void Type(string text)
		{
			var k = TouchScreenKeyboard.open;
			if (k == null)
			{
				Debug.LogError("no keyboard open");
				return;
			}
			k.text = text;
			k.done = true;
			TouchScreenKeyboard.open = null;
		}

		public static void Pause(bool paused)
		{
			foreach (var b in All())
			{
				Call(b, "OnApplicationPause", paused);
			}
		}

		public static void Quit()
		{
			var all = All();
			foreach (var b in all)
			{
				Call(b, "OnApplicationQuit");
			}
			foreach (var b in all)
			{
				if (b.awoken)
				{
					Call(b, "OnDestroy");
				}
			}
			foreach (var g in objects)
			{
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			keys.Clear();
			now = 0;
			frame = 0;
			loaded = quitRequested = false;
			TouchScreenKeyboard.open = null;
			GUI.draws.Clear();
			GUI.matrix = Matrix4x4.identity;
		}

		internal static Coroutine StartCoroutine(IEnumerator e)
		{
			var c = new Coroutine { e = e };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			do
			{
				c.frame = frame;
				c.until = 0;
				c.wait = null;
				object y = null;
				try
				{
					c.done = !c.e.MoveNext();
					y = c.e.Current;
				}
				catch (Exception ex)
				{
					Fail(ex);
					c.done = true;
				}
				if (c.done)
				{
					foreach (var outer in routines.ToArray())
					{
						if (outer.wait == c)
						{
							Step(outer);
						}
					}
					return;
				}
				if (y is WaitForSeconds w)
				{
					c.until = now + w.seconds;
				}
				else
				{
					c.wait = y is IEnumerator n ? StartCoroutine(n) : y as Coroutine;
				}
			}
			while (c.wait != null && c.wait.done);
		}

		static List<Behaviour> All()
		{
			var list = new List<Behaviour>();
			foreach (var g in objects.ToArray())
			{
				foreach (var c in g.components.ToArray())
				{
					if (c is Behaviour b)
					{
						list.Add(b);
					}
				}
			}
			return list;
		}

		static IEnumerable<Behaviour> Live()
		{
			foreach (var b in All())
			{
				if (b.awoken && b.enabled && b.gameObject.active)
				{
					yield return b;
				}
			}
		}

		internal static void Refresh(Behaviour b)
		{
			var g = b.gameObject;
			if (!loaded || g == null)
			{
				return;
			}
			if (g.active && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool on = g.active && b.enabled;
			if (on && !b.live)
			{
				b.live = true;
				Call(b, "OnEnable");
			}
			else if (!on)
			{
				b.live = false;
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out var found))
			{
				for (var t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (m.Name == name && m.GetParameters().Length < 2)
						{
							found = m;
							break;
						}
					}
				}
				methods[(type, name)] = found;
			}
			return found;
		}

		static object Call(object target, string name, object arg = null)
		{
			var m = FindMethod(target.GetType(), name);
			return m == null ? null : Run(target, m, arg);
		}

		internal static object Run(object target, MethodInfo m, object arg)
		{
			try
			{
				var ps = m.GetParameters();
				return m.Invoke(target, ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) });
			}
			catch (Exception e)
			{
				Fail(e);
				return null;
			}
		}

		static object Convert(object arg, Type type)
		{
			if (arg == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(arg))
			{
				return arg;
			}
			if (type.IsEnum)
			{
				return arg is string s ? Enum.Parse(type, s) : Enum.ToObject(type, arg);
			}
			return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}

		static void Fail(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator e;
		internal Coroutine wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step here; Unity measures each frame's real duration.
		/// </summary>
		public static float deltaTime => Engine.frameTime;
		public static float time => (float)Engine.now;
		/// <summary>
		/// Equals game time here; Unity's counts real seconds since startup, unaffected by
		/// timeScale.
		/// </summary>
		public static float realtimeSinceStartup => (float)Engine.now;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
	}

	public static class Application
	{
		/// <summary>
		/// Fixed to false here, while Unity reports whether a level is loading and whether it runs
		/// in the editor.
		/// </summary>
		public static bool isLoadingLevel => false;
		public static bool isEditor => false;
		/// <summary>
		/// Prints the address here instead of opening it.
		/// </summary>
		public static void OpenURL(string url) => Engine.output("url: " + url);

		/// <summary>
		/// Only prints and sets a flag here; Unity's player closes the application.
		/// </summary>
		public static void Quit()
		{
			Engine.output("quit");
			Engine.quitRequested = true;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Fixed to false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;
		public static void Log(object message) => Engine.output("log: " + message);
		public static void LogError(object message) => Engine.output("error: " + message);
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
