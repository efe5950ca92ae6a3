using UnityEngine;

public class TestAnimation : MonoBehaviour {
	int timeCheck;
	int minTickCount = 120;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Plays once after the counter passes minTickCount, about 121 frames. -1 then stops
		// counting, so it never repeats.
		if(timeCheck > minTickCount)
		{
			timeCheck = -1;
			animation.Play();
		}
		else if(timeCheck >= 0 )
		{
			timeCheck += 1;
		}
	}
}
