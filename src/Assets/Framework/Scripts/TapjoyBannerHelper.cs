/*
 * Works out screen coordinates for a banner: (0, 0) for the top, or a point derived from this
 * object's position relative to the screen centre.
 */
using UnityEngine;

public class TapjoyBannerHelper : MonoBehaviour {

public bool displayTop;
	
	private int x, y;
	
	void Start () {
		GameObject tapjoyhelper = GameObject.Find("TapjoyHelpers");
		
		if(tapjoyhelper)
		{
		}
	}
	
	public void EnableTapjoyAds() {


		if(displayTop) {
			x = 0;
			y = 0;
		} else {
			// At 1024×768 with position (100, 50), x = 512 + 100 + 24 = 636 and y = 384 − 50 − 24
			// − 57 = 253; y is flipped because screen rows count downward.
			x = Screen.currentResolution.width / 2 + (int)this.transform.position.x + 24; 
			y = Screen.currentResolution.height / 2 - (int)this.transform.position.y - 24 - 57;
		}
	}
	
	public void DisableTapjoyAds() {
	}
}
