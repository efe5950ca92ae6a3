// Stand-in for the Unity engine (not Unity's code): animations that only keep time (no poses) and fire an end event.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
		public GameObject eventTarget;
		public string eventFunction;
	}

	public class AnimationState
	{
		public string name;
		public float weight;
		public bool enabled;

		/// <summary>
		/// Does nothing here; Unity restricts the state to that transform and its children.
		/// </summary>
		public void AddMixingTransform(Transform mix)
		{
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		Queue<AnimationClip> queued = new Queue<AnimationClip>();
		AnimationClip defaultClip, playing;
		float end;

		public AnimationClip clip { get => defaultClip ??= GetClip("default"); set => defaultClip = value; }
		public bool isPlaying => playing != null;

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out var s))
				{
					states[name] = s = new AnimationState { name = name };
				}
				return s;
			}
		}

		public AnimationClip GetClip(string name)
		{
			if (!clips.TryGetValue(name, out var c))
			{
				clips[name] = c = new AnimationClip { name = name };
			}
			return c;
		}

		public void Play() => Play(clip);
		/// <summary>
		/// An unknown name plays a new one-second clip here; Unity logs an error instead.
		/// </summary>
		public void Play(string name) => Play(GetClip(name));

		public void PlayQueued(string name)
		{
			if (playing != null)
			{
				queued.Enqueue(GetClip(name));
			}
			else
			{
				Play(name);
			}
		}

		void Play(AnimationClip c)
		{
			queued.Clear();
			Begin(c);
		}

		void Begin(AnimationClip c)
		{
			playing = c;
			end = Time.time + c.length;
		}

		void Update()
		{
			if (playing == null || Time.time + 1e-4f < end)
			{
				return;
			}
			var done = playing;
			playing = null;
			if (queued.Count > 0)
			{
				Begin(queued.Dequeue());
			}
			if (done.eventTarget && done.eventFunction != null)
			{
				done.eventTarget.SendMessage(done.eventFunction);
			}
		}
	}
}
