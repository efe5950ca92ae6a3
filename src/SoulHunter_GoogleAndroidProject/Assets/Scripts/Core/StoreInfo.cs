/*
 * Builds the whole store catalog in field initializers, so every category is already filled when
 * the component is constructed, before any of its methods run. Each category field calls a chain
 * of static helpers: Tiles or Currencies wraps a list of items in a category, while Tile, Fill and
 * Money create each item and set its fields. Fill sets the fields shared by all items priced in
 * gold or crystals and returns the subtype it was given, so pets, tiles and background tiles all
 * go through it. Money alone tells Kindle exchange packs from store packs, by whether the Android
 * product ID is empty.
 */
using UnityEngine;

// The store's catalog: every category and item shown by StoreManager
public class StoreInfo : MonoBehaviour
{
	public enum CurrencyType
	{
		Gold = 0,
		Crystals = 1
	}
	
	/// <summary>
	/// Fields shared by every item bought with gold or crystals; each subclass adds only the enum
	/// value saying what is sold.
	/// </summary>
	[System.Serializable]
	public class NonCurrencyItem
	{
		public string itemName = "";
		public string description = "";
		public UISprite sprite;
		public int cost;
		public CurrencyType costUnit;
		public int quantity = 1;
		public int lockedLevel;
		public string bannerDescription = "";
		public bool NewItem;
	}
	
	[System.Serializable]
	public class TileItem : NonCurrencyItem
	{
		public TileData.TileType tileType;
	}
	
	[System.Serializable]
	public class BackgroundTileItem : NonCurrencyItem
	{
		public M3BackTile.BackTileType backgroundTileType;
	}
	
	[System.Serializable]
	public class PetItem : NonCurrencyItem
	{
		public M3Pet.PetType petType;
	}
	
	// On the Kindle build (otherInAppID "kindle") currencyType is what the item is paid with
	// and costDollars its price in that currency; elsewhere costDollars is the real price
	[System.Serializable]
	public class CurrencyItem
	{
		public string itemName = "";
		public string description = "";
		public UISprite sprite;
		public int quantity;
		public int costDollars;
		public CurrencyType currencyType;
		public int lockedLevel;
		public string bannerDescription = "";
		public string otherInAppID = "";
		public string androidInAppID = "";
	}
	
	[System.Serializable]
	public class CurrencyCategory
	{
		public CurrencyItem[] items;
	}
	
	[System.Serializable]
	public class PetCategory
	{
		public PetItem[] items;
	}
	
	[System.Serializable]
	public class TileCategory
	{
		public TileItem[] items;
	}
	
	[System.Serializable]
	public class BackgroundTileCategory
	{
		public BackgroundTileItem[] items;
	}
	
	/// <summary>
	/// Short aliases for the two currencies, used by the tables below and by the sprite test in
	/// Money.
	/// </summary>
	private const CurrencyType G = CurrencyType.Gold;
	private const CurrencyType C = CurrencyType.Crystals;
	
	/// <summary>
	/// Each Money call lists name, description, currency, quantity received, price and Android
	/// product ID; a non-empty ID marks these as store purchases.
	/// </summary>
	public CurrencyCategory goldCategory = Currencies(
		Money("金币", "1000枚金币", G, 1000, 5, "gold_1000"),
		Money("一袋金币", "2500枚金币", G, 2500, 8, "gold_2500"),
		Money("一箱金币", "5500枚金币", G, 5500, 16, "gold_5500"),
		Money("金币宝库", "8500枚金币", G, 8500, 25, "gold_8500"));
	
	public CurrencyCategory crystalsCategory = Currencies(
		Money("水晶", "30颗水晶", C, 30, 5, "crystals_30"),
		Money("一袋水晶", "75颗水晶", C, 75, 8, "crystals_75"),
		Money("一箱水晶", "165颗水晶", C, 165, 16, "crystals_165"),
		Money("水晶宝库", "250颗水晶", C, 250, 25, "crystals_250"));
	
	// Kindle: gold is bought with crystals and crystals with gold, at the same rate both ways
	public CurrencyCategory kindleGoldCategory = Currencies(
		Money("小份金币", "用水晶换1000枚金币", C, 1000, 30, ""),
		Money("中份金币", "用水晶换2500枚金币", C, 2500, 75, ""),
		Money("大份金币", "用水晶换5500枚金币", C, 5500, 165, ""),
		Money("特大份金币", "用水晶换8500枚金币", C, 8500, 250, ""));
	
	/// <summary>
	/// The prices mirror the pack above: 1000 gold buys 30 crystals here, and 30 crystals buy 1000
	/// gold there.
	/// </summary>
	public CurrencyCategory kindleCrystalsCategory = Currencies(
		Money("小份水晶", "用金币换30颗水晶", G, 30, 1000, ""),
		Money("中份水晶", "用金币换75颗水晶", G, 75, 2500, ""),
		Money("大份水晶", "用金币换165颗水晶", G, 165, 5500, ""),
		Money("特大份水晶", "用金币换250颗水晶", G, 250, 8500, ""));
	
	/// <summary>
	/// Optional arguments are positional, so the toad and dragon pass quantity 1 again to reach
	/// lockedLevel, and the dragon also passes an empty banner before its NewItem flag.
	/// </summary>
	public PetCategory petsCategory = new PetCategory { items = new PetItem[] {
		Fill(new PetItem { petType = M3Pet.PetType.CAT }, "猫咪", "黑猫陪你一起消除", "Pet_CAT", 800, G),
		Fill(new PetItem { petType = M3Pet.PetType.OWL }, "猫头鹰", "聪明的猫头鹰帮你找组合", "Pet_OWL", 1500, G),
		Fill(new PetItem { petType = M3Pet.PetType.TOAD }, "蟾蜍", "会施法的大蟾蜍", "Pet_TOAD", 20, C, 1, 36),
		Fill(new PetItem { petType = M3Pet.PetType.DRAGON }, "小龙", "喷火的小龙", "Pet_DRAGON", 40, C, 1, 12, "", true) } };
	
	/// <summary>
	/// These tiles come three per purchase; the heart passes lockedLevel 0 only to reach its banner
	/// text, and the clock has lockedLevel 24 and is marked new.
	/// </summary>
	public TileCategory specialTilesCategory = Tiles(
		Tile(TileData.TileType.DRAGON_FIRE, "龙焰", "烧掉一整行方块", 300, G, 3),
		Tile(TileData.TileType.HEART, "爱心", "恢复你的生命", 400, G, 3, 0, "热卖"),
		Tile(TileData.TileType.WILD_CARD, "万能牌", "能和任何方块配对", 10, C, 3),
		Tile(TileData.TileType.CLOCK, "时钟", "为本局增加时间", 600, G, 3, 24, "", true));
	
	/// <summary>
	/// Background tiles pass their sprite names by hand, as Back_ plus the type; the crystal board
	/// costs 15 crystals and has lockedLevel 30.
	/// </summary>
	public BackgroundTileCategory backgroundTilesCategory = new BackgroundTileCategory { items = new BackgroundTileItem[] {
		Fill(new BackgroundTileItem { backgroundTileType = M3BackTile.BackTileType.STONE }, "石板", "朴素的石头底板", "Back_STONE", 100, G),
		Fill(new BackgroundTileItem { backgroundTileType = M3BackTile.BackTileType.WOOD }, "木板", "温暖的木头底板", "Back_WOOD", 500, G),
		Fill(new BackgroundTileItem { backgroundTileType = M3BackTile.BackTileType.MARBLE }, "大理石", "光亮的大理石底板", "Back_MARBLE", 1200, G),
		Fill(new BackgroundTileItem { backgroundTileType = M3BackTile.BackTileType.CRYSTAL }, "水晶板", "闪耀的水晶底板", "Back_CRYSTAL", 15, C, 1, 30) } };
	
	/// <summary>
	/// Potions keep the defaults of Tile: one per purchase, no lockedLevel and no banner; their
	/// sprites are named from the type, such as Tile_CHARM_POTION.
	/// </summary>
	public TileCategory potionsCategory = Tiles(
		Tile(TileData.TileType.REFLEX_SHIELD_POTION, "护盾药水", "挡住一次失误", 200, G),
		Tile(TileData.TileType.MATCH_BONUS_POTION, "奖励药水", "消除得分更多", 150, G),
		Tile(TileData.TileType.TELEPORT_POTION, "传送药水", "交换任意两个方块", 250, G),
		Tile(TileData.TileType.LEVEL_SWITCH_POTION, "换关药水", "跳到另一块棋盘", 300, G),
		Tile(TileData.TileType.TIME_FREEZE_POTION, "冰冻药水", "让时间暂停片刻", 400, G),
		Tile(TileData.TileType.TILE_BOMB_POTION, "炸弹药水", "炸掉周围的方块", 350, G),
		Tile(TileData.TileType.EXTRA_BALL_POTION, "魔球药水", "多得一颗魔法球", 8, C),
		Tile(TileData.TileType.DOUBLE_TAP_POTION, "连击药水", "一次点击两次效果", 600, G),
		Tile(TileData.TileType.CHARM_POTION, "魅惑药水", "让宠物更卖力", 12, C));
	
	/// <summary>
	/// The UISprite only carries the name here; none of its other fields are set.
	/// </summary>
	private static UISprite Sprite( string spriteName )
	{
		UISprite sprite = new UISprite();
		sprite.spriteName = spriteName;
		return sprite;
	}
	
	/// <summary>
	/// Optional arguments default to one per purchase, lockedLevel 0, no banner and not new; the
	/// toad, for example, passes 20, Crystals, 1, 36 and ends with cost 20 in crystals and
	/// lockedLevel 36.
	/// </summary>
	private static T Fill<T>( T item, string name, string desc, string spriteName, int cost, CurrencyType unit, int quantity = 1, int lockedLevel = 0, string banner = "", bool newItem = false ) where T : NonCurrencyItem
	{
		item.itemName = name;
		item.description = desc;
		item.sprite = Sprite(spriteName);
		item.cost = cost;
		item.costUnit = unit;
		item.quantity = quantity;
		item.lockedLevel = lockedLevel;
		item.bannerDescription = banner;
		item.NewItem = newItem;
		return item;
	}
	
	private static TileItem Tile( TileData.TileType type, string name, string desc, int cost, CurrencyType unit, int quantity = 1, int lockedLevel = 0, string banner = "", bool newItem = false )
	{
		// Concatenating the enum gives its member name, so HEART makes the sprite name Tile_HEART.
		return Fill(new TileItem { tileType = type }, name, desc, "Tile_" + type, cost, unit, quantity, lockedLevel, banner, newItem);
	}
	
	private static TileCategory Tiles( params TileItem[] items )
	{
		// The params array itself becomes the category's items, in the order the call lists them.
		return new TileCategory { items = items };
	}
	
	// An empty androidID makes a Kindle item, bought in game through otherInAppID "kindle"
	private static CurrencyItem Money( string name, string desc, CurrencyType type, int quantity, int cost, string androidID )
	{
		bool kindle = androidID.Length == 0;
		CurrencyItem item = new CurrencyItem();
		item.itemName = name;
		item.description = desc;
		// The inequality works as an exclusive or, so the sprite shows what is received: a store
		// gold pack (Gold, not Kindle) gets gold_1000, a Kindle gold pack paid in crystals
		// (Crystals, Kindle) also gets gold_1000, and a Kindle crystal pack paid in gold gets
		// crystals_30.
		item.sprite = Sprite(((type == G) != kindle ? "gold_" : "crystals_") + quantity);
		item.quantity = quantity;
		item.costDollars = cost;
		item.currencyType = type;
		item.otherInAppID = kindle ? "kindle" : "";
		item.androidInAppID = androidID;
		return item;
	}
	
	private static CurrencyCategory Currencies( params CurrencyItem[] items )
	{
		return new CurrencyCategory { items = items };
	}
}
