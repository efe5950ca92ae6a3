/*
 * Names the pet kinds, NONE included, whose count of five sizes PrefHelper's purchased-pets array.
 */
using UnityEngine;

public class M3Pet : MonoBehaviour
{
	public enum PetType
	{
		NONE,
		CAT,
		OWL,
		TOAD,
		DRAGON
	};
}
