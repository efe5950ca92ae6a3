/*
 * Checks the store screen from saved prefs: opening and closing it, what each category's slots
 * show, choosing, buying, activating, billing, and what gets saved. Saved restarts a Game with
 * chosen PlayerPrefs strings, and Store also opens the store on it. Text, Shown and Open read a
 * label, whether a path is found, and whether StoreManager reports the store visible. Categories
 * are chosen with "click n" and slots by their PurchaseSlot path.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
	// a start on a saved game with these prefs ("key=value")
	static Game Saved(params string[] prefs)
	{
		Game game = new Game();
		// The prefs are written after Engine.Quit and before game.Start, so the start that follows
		// reads them as saved data.
		Engine.Quit();
		foreach(string pref in prefs)
		{
			// Each pref must hold one '=': without it pair[1] throws, and a second '=' cuts the
			// value off there.
			string[] pair = pref.Split('=');
			PlayerPrefs.SetString(pair[0], pair[1]);
		}
		game.Start();
		return game;
	}
	
	/// <summary>
	/// Same start, then the store button and a second's wait; with saveExists=1 this would land on
	/// the reset question instead, which is why the first test uses Saved.
	/// </summary>
	static Game Store(params string[] prefs)
	{
		Game game = Saved(prefs);
		game.Play("click goStoreBigButton", "wait 1");
		return game;
	}
	
	static string Text(string path)
	{
		// Null when the path is not found; a found object must carry a UILabel, since
		// GetComponent's result is not null-checked.
		return Game.Object(path)?.GetComponent<UILabel>().text;
	}
	
	static bool Shown(string path)
	{
		return Game.Object(path) != null;
	}
	
	/// <summary>
	/// Reads visibility from StoreManager rather than from a path.
	/// </summary>
	static bool Open()
	{
		return Game.Find<StoreManager>().IsStoreVisible();
	}
	
	[Fact]
	public void StoreOpensOnItemsWithThePurseAfterAskingToDropASavedRound()
	{
		using Game game = Saved("storeGold=1000", "storeCrystals=25", "saveExists=1");
		
		game.Play("click goStoreBigButton", "wait 1");
		// A saved round makes the store ask to drop it first; Cancel returns to the menu and keeps
		// the store closed.
		Assert.Equal(Language.Get("GAMERESET_QUESTION"), Text("goPopupWindow/popupBodyText"));
		Assert.False(Open());
		game.Play("click ButtonCancel", "wait 1");
		Assert.False(Shown("goPopupWindow"));
		Assert.True(Shown("goMainButtons/ButtonNewGame"));
		Assert.False(Open());
		
		// OK opens the store on its first category with the saved 1000 gold and 25 crystals.
		game.Play("click goStoreBigButton", "wait 1", "click ButtonOk", "wait 1");
		Assert.True(Open());
		Assert.Equal("道具", Text("CategoryLabel"));
		Assert.Equal("1000", Text("Store/goldLabel"));
		Assert.Equal("25", Text("Store/crystalsLabel"));
		
		game.Play("click ButtonClose", "wait 1");
		Assert.False(Open());
		Assert.True(Shown("goMainButtons/ButtonNewGame"));
		// The store button toggles: a second click closes the store.
		game.Play("click goStoreBigButton", "wait 1");
		Assert.True(Open());
		game.Play("click goStoreBigButton", "wait 1");
		Assert.False(Open());
		game.Restart();
		// After the restart saveExists reads 0: accepting the question dropped the saved round.
		Assert.Equal("0", PlayerPrefs.GetString("saveExists"));
	}
	
	[Fact]
	public void CategoriesFillTheSlotsWithPricesMarksLocksAndNewItems()
	{
		using Game game = Store("NumPlaySessions=3", "storyMaxCompletedLevel=12", "storePurchasedTiles=0,5", "storePurchasedPets=0,1", "storeActivePet=1");
		
		Assert.Equal(Language.Get("NEW_STORE_ITEMS"), Text("popupMessage/label"));
		// storePurchasedTiles=0,5 puts 5 in the second entry, shown as owned on slot 2.
		Assert.Equal("You own: 5", Text("PurchaseSlot2/YouOwnLabel"));
		Assert.Equal("300", Text("PurchaseSlot1/PriceLabel"));
		Assert.True(Shown("PurchaseSlot1/PriceTag_Gold"));
		Assert.True(Shown("PurchaseSlot3/PriceTag_Crystals"));
		// Slot 4 is marked new yet locked, so it has no buy buttons.
		Assert.True(Shown("PurchaseSlot4/NewTag") && Shown("PurchaseSlot4/Lock"));
		Assert.False(Shown("PurchaseSlot4/Buttons"));
		
		// Category 1 shows RMB prices and no fifth slot; category 2 is priced the same way.
		game.Play("click 1");
		Assert.Equal("金币", Text("CategoryLabel"));
		Assert.Equal("RMB:2", Text("PurchaseSlot1/PriceLabel"));
		Assert.Equal("x3k", Text("PurchaseSlot4/CountLabel"));
		Assert.Equal("RMB:12", Text("PurchaseSlot4/PriceLabel"));
		Assert.False(Shown("PurchaseSlot5"));
		game.Play("click 2");
		Assert.Equal("水晶", Text("CategoryLabel"));
		Assert.Equal("x100", Text("PurchaseSlot3/CountLabel"));
		Assert.Equal("RMB:6", Text("PurchaseSlot3/PriceLabel"));
		
		// Category 3 repeats the new-items popup; its slot 1 is the active pet, so it shows a
		// checked box instead of a price.
		game.Play("click 3");
		Assert.Equal("宠物", Text("CategoryLabel"));
		Assert.Equal(Language.Get("NEW_STORE_ITEMS"), Text("popupMessage/label"));
		Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
		Assert.False(Shown("PurchaseSlot1/PriceLabel"));
		Assert.Equal("1,500", Text("PurchaseSlot2/PriceLabel"));
		Assert.True(Shown("PurchaseSlot3/Lock"));
		Assert.False(Shown("PurchaseSlot3/Buttons"));
		Assert.True(Shown("PurchaseSlot4/NewTag") && Shown("PurchaseSlot4/Buttons"));
		Assert.False(Shown("PurchaseSlot4/Lock"));
		
		game.Play("click 5");
		Assert.Equal("底板", Text("CategoryLabel"));
		Assert.Equal("500", Text("PurchaseSlot2/PriceLabel"));
		game.Play("click 6");
		Assert.Equal("药水", Text("CategoryLabel"));
		Assert.True(Shown("PurchaseSlot7/PriceTag_Crystals"));
		Assert.Equal("8", Text("PurchaseSlot7/PriceLabel"));
		// Category 6 fills exactly nine slots.
		Assert.True(Shown("PurchaseSlot9"));
		Assert.False(Shown("PurchaseSlot10"));
		game.Play("click 4");
		Assert.False(Shown("popupMessage"));
	}
	
	[Fact]
	public void ChoosingShowsTheItemAndBuyingPaysOrSwitchesToTheMissingCurrency()
	{
		using Game game = Store("storeGold=1000", "storeCrystals=15");
		
		// Clicking a slot shows its title and text in the description group.
		game.Play("click PurchaseSlot2");
		Assert.Equal("爱心", Text("SmallDescriptionGroup/Title"));
		Assert.Equal("恢复你的生命", Text("SmallDescriptionGroup/Text"));
		// The two buys cost 1000 − 600 = 400 gold and 15 − 5 = 10 crystals between them; the
		// bought item is switched on, and the description follows the last slot chosen.
		game.Play("click PurchaseSlot2/Buttons", "click PurchaseSlot3/Buttons", "wait 2");
		Assert.Equal("600", Text("Store/goldLabel"));
		Assert.Equal("5", Text("Store/crystalsLabel"));
		Assert.Equal("You own: 3", Text("PurchaseSlot2/YouOwnLabel"));
		Assert.True(Shown("PurchaseSlot2/ActiveBoxChecked"));
		Assert.Equal("万能牌", Text("SmallDescriptionGroup/Title"));
		
		// With 600 gold left, the 1,500 item in category 3 can't be paid, so the store jumps to
		// category 1 with NOT_ENOUGH_GOLD; an unaffordable crystal item jumps to category 2 the
		// same way, and neither touches the purse.
		game.Play("click 3", "click PurchaseSlot2/Buttons");
		Assert.Equal("金币", Text("CategoryLabel"));
		Assert.Equal(Language.Get("NOT_ENOUGH_GOLD"), Text("popupMessage/label"));
		game.Play("click 6", "click PurchaseSlot9/Buttons", "wait 2");
		Assert.Equal("水晶", Text("CategoryLabel"));
		Assert.Equal(Language.Get("NOT_ENOUGH_CRYSTALS"), Text("popupMessage/label"));
		Assert.Equal("600", Text("Store/goldLabel"));
		Assert.Equal("5", Text("Store/crystalsLabel"));
		
		// Category 5 slot 2 costs 500: 600 − 500 = 100. Once owned and active, the slot loses its
		// buy buttons.
		game.Play("click 5", "click PurchaseSlot2/Buttons", "wait 2");
		Assert.Equal("100", Text("Store/goldLabel"));
		Assert.True(Shown("PurchaseSlot2/ActiveBoxChecked"));
		Assert.False(Shown("PurchaseSlot2/Buttons"));
	}
	
	[Fact]
	public void ActivatingKeepsOnePetAndOneBackgroundTileAndTogglesItemsAndPotions()
	{
		using Game game = Store("storePurchasedPets=0,1,1", "storePurchasedBackgroundTiles=1,1", "storePurchasedTiles=1,0,0,1,1,1,1,1,1,1", "storeActiveTiles=0,0,0,1,1,1,1,1,1");
		
		// Pets (3) and background tiles (5) each keep one active: checking slot 2 unchecks slot 1.
		foreach(string category in new[] { "3", "5" })
		{
			game.Play("click " + category, "click PurchaseSlot1/ActiveBox");
			Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
			game.Play("click PurchaseSlot2/ActiveBox");
			Assert.True(Shown("PurchaseSlot2/ActiveBoxChecked"));
			Assert.True(Shown("PurchaseSlot1/ActiveBox"));
			Assert.False(Shown("PurchaseSlot1/ActiveBoxChecked"));
		}
		
		// Category 4 items toggle on and off freely.
		game.Play("click 4", "click PurchaseSlot1/ActiveBox");
		Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
		game.Play("click PurchaseSlot1/ActiveBoxChecked");
		Assert.True(Shown("PurchaseSlot1/ActiveBox"));
		
		// with the first six potions on, a later one still goes on: the limit counts only the first six
		game.Play("click 6", "click PurchaseSlot7/ActiveBox");
		Assert.True(Shown("PurchaseSlot7/ActiveBoxChecked"));
		Assert.False(Shown("popupMessage"));
		game.Play("click PurchaseSlot1/ActiveBoxChecked", "click PurchaseSlot1/ActiveBox");
		Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
		Assert.Equal(6, Game.Find<StoreManager>().GetNumActivePotions());
	}
	
	[Fact]
	public void GoldAndCrystalsAreBoughtOnlyWhenTheBillingPays()
	{
		using Game game = Store("storeGold=100", "storeCrystals=5");
		
		// Before billing is set to pay, the purchase prints an unpaid line and the gold stays at
		// 100.
		Assert.Contains("billing: unpaid gold_1000", game.Said("click 1", "click PurchaseSlot1/Buttons", "wait 2"));
		Assert.Equal("100", Text("Store/goldLabel"));
		// From here billing pays, and the starting 100 gold and 5 crystals grow to 8600 and 170.
		AndroidJavaObject.billingPaysForTests = true;
		game.Play("click PurchaseSlot4/Buttons", "click 2", "click PurchaseSlot3/Buttons", "wait 2");
		Assert.Equal("8600", Text("Store/goldLabel"));
		Assert.Equal("170", Text("Store/crystalsLabel"));
	}
	
	[Fact]
	public void InventoryAndPurseAreSavedOnClosePauseAndQuitAndShownAfterARound()
	{
		using Game game = Store("storeGold=1000");
		
		// Buying the category 3 item costs 800 of the 1000 gold and makes it active, which
		// survives closing and reopening the store.
		game.Play("click 3", "click PurchaseSlot1/Buttons", "click ButtonClose", "wait 1", "click goStoreBigButton", "wait 1", "click 3");
		Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
		// Pausing writes the purse and the active pet to PlayerPrefs; the values are read while
		// still paused.
		Engine.Pause(true);
		Assert.Equal("200", PlayerPrefs.GetString("storeGold"));
		Assert.Equal("1", PlayerPrefs.GetString("storeActivePet"));
		Engine.Pause(false);
		
		// A category 5 item costs another 100, and both the 100 gold left and the item's active
		// state survive the restart.
		game.Play("click 5", "click PurchaseSlot1/Buttons");
		game.Restart();
		game.Play("click goStoreBigButton", "wait 1");
		Assert.Equal("100", Text("Store/goldLabel"));
		game.Play("click 5");
		Assert.True(Shown("PurchaseSlot1/ActiveBoxChecked"));
		
		game.Play("click ButtonClose", "wait 1");
		// A round earning 300 on top of 100 gives a total of at least 400, and the store then
		// shows the same total as the game-over screen.
		game.ChallengeRound("EarnGold 300");
		string purse = Text("gameOverTotalGold");
		game.Play("click ButtonDone", "wait 1", "click goStoreBigButton", "wait 1");
		Assert.True(int.Parse(purse) >= 400);
		Assert.Equal(purse, Text("Store/goldLabel"));
	}
}
