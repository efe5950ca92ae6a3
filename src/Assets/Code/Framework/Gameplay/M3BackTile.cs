/*
 * Names the four back-tile kinds, whose count sizes a PrefHelper array.
 */
using UnityEngine;

public class M3BackTile : MonoBehaviour
{
	public enum BackTileType
	{
		STONE,
		WOOD,
		MARBLE,
		CRYSTAL
	};
}
