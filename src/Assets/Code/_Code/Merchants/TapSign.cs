/*
 * Gives a tapped sign a one-unit sideways impulse in the direction it is already moving, unless
 * the body is kinematic.
 */
using UnityEngine;

public class TapSign : MonoBehaviour
{
	void OnTouchSign()
	{
		if (rigidbody.isKinematic) return;
	
		// An x velocity of zero or less pushes left.
		Vector3 dirForce = (rigidbody.velocity.x > 0) ? Vector3.right : Vector3.left;
		
		rigidbody.AddForce(dirForce, ForceMode.Impulse);
	}

	void EnableKinematic(int enable)
	{
		print("enable kinematic = " + enable);

		rigidbody.isKinematic = (enable == 1);
	}
}
