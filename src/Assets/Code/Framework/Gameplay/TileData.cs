using UnityEngine;

public class TileData : MonoBehaviour
{
	// the special tiles of the store's items category and the potions;
	// the first six potions (up to TILE_BOMB_POTION) count against the limit of six active potions
	public enum TileType
	{
		/// <summary>
		/// Values follow this order, DRAGON_FIRE being 0; an entry added mid-list shifts every
		/// later value.
		/// </summary>
		DRAGON_FIRE,
		HEART,
		WILD_CARD,
		REFLEX_SHIELD_POTION,
		MATCH_BONUS_POTION,
		TELEPORT_POTION,
		LEVEL_SWITCH_POTION,
		TIME_FREEZE_POTION,
		TILE_BOMB_POTION,
		EXTRA_BALL_POTION,
		DOUBLE_TAP_POTION,
		CHARM_POTION,
		CLOCK
	};
}
