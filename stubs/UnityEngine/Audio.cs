// Stand-in for the Unity engine (not Unity's code): sounds (printed, not heard) and a simple rigid body.
using System.Globalization;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		/// <summary>
		/// Stays true until Stop here; Unity's read-only isPlaying turns false when the clip ends.
		/// </summary>
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
			Say(clip, volume);
		}

		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip, float volume = 1f) => Say(clip, volume);

		void Say(AudioClip c, float v)
		{
			Engine.output("sound: " + c?.name + " " + v.ToString("0.##", CultureInfo.InvariantCulture));
		}
	}

	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		public float mass = 1f;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity = velocity + force * ((mode == ForceMode.Impulse ? 1f : Time.deltaTime) / mass);
		}
	}
}
