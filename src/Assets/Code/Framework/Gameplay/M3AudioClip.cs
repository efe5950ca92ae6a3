using UnityEngine;

// A sound of the round
public class M3AudioClip
{
	public AudioClip clip;
}
