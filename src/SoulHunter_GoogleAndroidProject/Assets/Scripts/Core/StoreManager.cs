/*
 * Runs the in-game store panel. It mirrors the player's currency, purchases and active selections
 * from PrefHelper into local fields, fills a fixed pool of 26 scene slots with the items of the
 * chosen category, and applies purchases, gifts and activations back to that state. Start finds
 * the slots by name and subscribes to the PrefsLoaded and GiftManager events, and OnPrefsLoaded
 * then calls LoadPlayerInventory. That load must come before any purchase or save, because
 * bHasLoaded gates SavePlayerInventory and the purchase arrays stay null until then.
 * ClickedCategory resets the slots with DeactivateAllCategories and ActivateCategory refills them,
 * storing currentCategory, which ItemPurchase and ItemActivated use to map a slot index back to an
 * item. SavePlayerInventory copies state back to prefHelper on close, pause and quit, and
 * WritePrefs persists it on pause and quit.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Manages assigning data to slot GUI objects
/// Manages performing functions when the page is changed
/// Manages purchases of items from store
/// </summary>
public class StoreManager : MonoBehaviour
{
	// NOTE: We're already hitting the max of 26 slots. If slots are added, please increase this accordingly. 
	private const int numSlots = 26;
	/// <summary>
	/// Categories are numbered 1 to 6 elsewhere (1 gold, 2 crystals, 3 pets, 4 items, 5 background
	/// tiles, 6 potions), while StoreCategorySlots and trackCategoryVisits are indexed 0 to 5,
	/// hence the nCategory-1 lookups.
	/// </summary>
	private const int numCategories = 6;
		
	// Use this when React scene is constructed - there will only be one instance
	// Easier to poll/callback instead of attaching lots of event handlers/delegates
	public static StoreManager instance;
	
	// Access points to the UIManager class and the currency label objects
	public MainMenuManager goMenuMgr;
	public GameObject goldLabel;
	public GameObject crystalsLabel;
	
	// The main structure that aggregates all the store data together
	public StoreInfo storeInfo;
	
	// Hook for accessing preferences on the C# side
	public PrefHelper prefHelper;
	
	// Store Panel Refs
	public GameObject goMainButtons;
	public GameObject goQuestRoot;
	public GameObject MoreCrystalsGroup;
	public GameObject SmallDescriptionGroup;
	public GameObject SmallDescriptionGroupText;
	public GameObject LargeDescriptionGroup;
	public GameObject LargeDescriptionGroupText;
	public GameObject ButtonGift;
	public GameObject GridObject;
	public GameObject CategoryGridObject;
	public GameObject CategoryLabel;
	/// <summary>
	/// Index 0 is the gold category button, which DeactivateAllCategories hides outside Google
	/// builds.
	/// </summary>
	public GameObject[] StoreCategorySlots = new GameObject[numCategories];
	public GameObject goPopupWindow;
	public MessagePopup messagePopup;
	public AudioClip purchaseGoldSound;
	public AudioClip purchaseCrystalsSound;
	public GiftManager giftManager;
	public GameObject dropDownDialog;
	
	// Store Panel references to the item slots. Note that the number of item slots may not correspond
	// to the number of items we have in StoreInfo if there are too many to fit in the GUI.
	private GameObject[] ItemSlots = new GameObject[numSlots];

        /// <summary>
        /// 1-based number of the displayed category page. The gift flows set it to 0 so that the
        /// following ClickedCategory call is not skipped as a repeat.
        /// </summary>
        private int currentCategory;
	/// <summary>
	/// Realtime timestamp of the last QueryBannerAds call that got past its two-second debounce.
	/// </summary>
	private float timeSinceTapjoyUpdate;
	
	// List of user purchases
	// purchasedTiles is indexed by TileData.TileType
	private int[] purchasedTiles;
	/// <summary>
	/// Indexed by M3BackTile.BackTileType; an entry becomes true once that background is bought.
	/// </summary>
	private bool[] purchasedBackgroundTiles;
	/// <summary>
	/// Indexed by M3Pet.PetType; an entry becomes true once that pet is bought.
	/// </summary>
	private bool[] purchasedPets;
	
	/// <summary>
	/// On/off flags per TileData.TileType for special tiles and potions. Basic potions are capped
	/// at six active, and SavePlayerInventory resets them when the count is not exactly six.
	/// </summary>
	private bool[] activeTiles;
	
	// For tile and pet, only one can be active at a given time. For each, store the index (or -1 if none).
	private int activeBackgroundTile;
	private int activePet;
	
	/// <summary>
	/// Becomes true on the first LoadPlayerInventory and is never reset. Until then
	/// SavePlayerInventory returns without touching prefHelper, so pausing or quitting before prefs
	/// load cannot write null arrays and zero currency over saved data.
	/// </summary>
	private bool bHasLoaded = false;
	/// <summary>
	/// Records which categories have been opened; once all six are true, storeVisitAwared is set
	/// and tracking stops.
	/// </summary>
	private bool[] trackCategoryVisits = new bool[numCategories];
	/// <summary>
	/// Set on the first ActivateCategory call made while startTapjoySupport is on.
	/// </summary>
	private bool tapjoyStoreAward = false;
	private bool storeVisitAwared = false;
	
	/// <summary>
	/// Cleared in Start on the kindle and nook builds respectively, before SetupAndroidServices
	/// reads them.
	/// </summary>
	private bool startInAppPurchaseSupport = true;
	private bool startTapjoySupport = true;
	
	/// <summary>
	/// Changed only through SetEnableInAppPurchases. While it is false, a paid non-kindle currency
	/// request shows the internet error popup.
	/// </summary>
	private bool enableInAppPurchase = false;
	
	/// <summary>
	/// Local copies of the balances. Every change to them is followed by copying both values into
	/// prefHelper.storeGold and storeCrystals.
	/// </summary>
	int currCoins
	{
		get;set;
	}
	int currCrystals
	{
		get;set;
	}
	
	/// <summary>
	/// Registers the shared instance, clears visit tracking, binds the slot pool, applies the
	/// build-specific switches and then subscribes to the static events that OnDestroy removes.
	/// </summary>
	void Start()
	{
		if( instance == null ) //Idempotent
		{
			instance = this;
		}
        for (int k=0; k<numCategories; k++)
        {
			trackCategoryVisits[k] = false;
		}		
		
		// Locate all item slots in scene by name
		for( int i=0; i<numSlots; ++i )
		{
			// Slot names are 1-based: index 0 maps to PurchaseSlot1 and index 25 to
			// PurchaseSlot26.
			string itemSlotName = "PurchaseSlot" + (i+1);
			ItemSlots[i] = GameObject.Find( itemSlotName );
			
			if( ItemSlots[i] == null )
			{
				Debug.LogError( "Store could not find pref item slot " + itemSlotName );
			}
		}
		
		// The build flags must be applied before SetupAndroidServices runs, because it reads both
		// start flags.
		if (_Globals.isKindleBuild)
		{
			startInAppPurchaseSupport = false;
		}
		
		if (_Globals.isNookBuild)
		{
			startTapjoySupport = false;
		}
		
		SetupAndroidServices();
		
		// These are static events, so OnDestroy must unsubscribe or the events would keep calling
		// into a destroyed component.
		PrefHelper.PrefsLoaded += OnPrefsLoaded;
		GiftManager.giftReceived += OnGiftReceived;
		GiftManager.giftFailed += OnGiftFailed;
	}
	
	//------------------------ In App Purchase -----------------
	public void SetupAndroidServices()
	{			
		
		if (startInAppPurchaseSupport)
		{
			string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";			
		}
		
		if (startTapjoySupport && !_Globals.isNookBuild)
		{
		}
	}
	
	/// <summary>
	/// Credits the points as crystals and persists them at once with SavePlayerInventory and
	/// WritePrefs. Zero or negative points are ignored, so nothing is played or saved.
	/// </summary>
	void getUpdatePointsEvent(int points)
	{
		if (points > 0)
		{
			MainMenuManager.PlayMenuSound(purchaseCrystalsSound);
			AddCrystals(points);
			SavePlayerInventory();
			prefHelper.WritePrefs();
		}
	}
	
	void OnDestroy()
	{
		PrefHelper.PrefsLoaded -= OnPrefsLoaded;
		GiftManager.giftReceived -= OnGiftReceived;
		GiftManager.giftFailed -= OnGiftFailed;
	}
	
	/// <summary>
	/// Called when PrefHelper raises PrefsLoaded; this is the usual point where the inventory is
	/// first loaded and bHasLoaded becomes true.
	/// </summary>
	void OnPrefsLoaded( object obj, System.EventArgs args )
	{
		LoadPlayerInventory();
		
		// Hands the stored RedeemCodes string to giftManager; CheckGiftCodeUsed reads and appends
		// to the same key.
		string codes = PlayerPrefsX.GetString("RedeemCodes", string.Empty, true);
		giftManager.SetPreviousGiftCodes(codes);
		
		// Show an ad if this is the third time through
		if( startTapjoySupport )
		{
			// BannerStartupCycling counts launches. It increments until it passes 2 on a Google
			// build, and then the ad is shown and the count resets to 1. Example: stored 0, 1 and
			// 2 show nothing and store 1, 2 and 3; stored 3 shows the ad and stores 1. After that
			// an ad appears every third launch, and on other builds the count only climbs.
			int nCycle = PlayerPrefs.GetInt( "BannerStartupCycling", 0 );
			bool bShowAd = _Globals.isGoogleBuild && nCycle > 2;
			PlayerPrefs.SetInt( "BannerStartupCycling", bShowAd ? 1 : nCycle + 1 );
			
			if( bShowAd )
			{
				StartCoroutine(DelayedAdDisplay());
			}
		}
	}
	
	private IEnumerator DelayedAdDisplay()
	{	
		yield return new WaitForSeconds(1f);
	}
	
	/// <summary>
	/// Pausing saves and writes prefs only once a load has happened. Resuming reloads from
	/// prefHelper, which overwrites the local fields with the values just saved and marks the
	/// inventory as loaded even if PrefsLoaded has not fired yet.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if( pause )
		{
			if( bHasLoaded )
			{
				SavePlayerInventory();
				prefHelper.WritePrefs();
			}
		}
		else
		{
			LoadPlayerInventory();
		}		
	}
	
	void OnApplicationQuit()
	{
		if (bHasLoaded)
		{
			SavePlayerInventory();
			prefHelper.WritePrefs();
		}
	}

	/// <summary>
	/// Clears every category highlight and resets all slots to active but empty. Each
	/// SetupItemSlotsAs method therefore starts from a blank pool and only has to hide the slots
	/// past its item count.
	/// </summary>
	private void DeactivateAllCategories()
	{		
		// Turn off all highlights on categories
		for( int i=0; i<numCategories; ++i )
		{
			
			GameObject hl = StoreCategorySlots[i].transform.FindChild("Highlight").gameObject;
			if( hl )
			{
				hl.SetActiveRecursively(false);
			}
		}	
		
		// Outside Google builds the gold button is hidden and the category grid is laid out again;
		// ClickedCategory likewise redirects category 1 to 2 on those builds.
		if (!_Globals.isGoogleBuild)
		{
			StoreCategorySlots[0].SetActiveRecursively(false);
			CategoryGridObject.GetComponent<UIGrid>().Reposition();
		}
		
		// Clear all item will widget
		for( int i=0; i<numSlots; ++i )
		{			
			// Slots are reactivated before HideAll is sent, because Unity does not deliver
			// SendMessage to inactive objects.
			ItemSlots[i].SetActiveRecursively(true);
			ItemSlots[i].SendMessage("HideAll");
		}
	}
	
	/// <summary>
	/// Fills slots with gold packs, using the kindle list on non-Google builds and stopping at
	/// numSlots. Slots from the item count onward are hidden, and the count is returned to
	/// ActivateCategory as the number of active slots.
	/// </summary>
	private int SetupItemSlotsAsGold()
	{
		StoreInfo.CurrencyCategory category ;
		
		if (!_Globals.isGoogleBuild)
		{
			category = storeInfo.kindleGoldCategory;
		} else {
			category = storeInfo.goldCategory;
		}

		int numItems = Mathf.Min(numSlots, category.items.Length);

		for (int i=0; i<numItems; ++i)
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();		
			StoreInfo.CurrencyItem item = category.items[i];
			gmType.Assign(item, i);
			// Dragging is enabled only when more than eight slots are filled: nine items enable
			// it, eight do not. The other setup methods follow the same rule.
			gmType.ActivateDrag(numItems > 8);
		}
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
		return numItems;
	}
	
	private int SetupItemSlotsAsCrystals()
	{
		StoreInfo.CurrencyCategory category;
		if (!_Globals.isGoogleBuild)
		{
			category = storeInfo.kindleCrystalsCategory;
		} else {
			category = storeInfo.crystalsCategory;
		}
		int numItems = Mathf.Min(numSlots, category.items.Length);
		numItems = 4;
                    
		for( int i=0; i<numItems; ++i )
		{	
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			StoreInfo.CurrencyItem item = category.items[i];

			// On builds without tapjoy support, entries whose otherInAppID is "tapjoy" have their
			// slot deactivated instead of assigned, but they still count toward the returned
			// total.
			if (!startTapjoySupport && item.otherInAppID.Equals("tapjoy"))
			{
                		ItemSlots[i].SetActiveRecursively(false);
			}
			else
			{
				gmType.Assign(item, i);
			}
			gmType.ActivateDrag(numItems > 8);
		}
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
                    
		return numItems;
	}
	
	/// <summary>
	/// Unowned pets get a final Assign flag of true and owned ones false; the active flag comes
	/// from activePet.
	/// </summary>
	private int SetupItemSlotsAsPets()
	{
		int numItems = Mathf.Min(numSlots, storeInfo.petsCategory.items.Length);

		for( int i=0; i<numItems; ++i )
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			StoreInfo.PetItem item = storeInfo.petsCategory.items[i];
			bool purchased = GetItemPurchased(item);
			bool active = GetItemActiveStatus(item);
			gmType.Assign(item, purchased, active, i, !purchased);
			gmType.ActivateDrag(numItems > 8);
		}		
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
		return numItems;
	}
	
	/// <summary>
	/// Special tiles pass their owned count, and owned means a count above zero. The final Assign
	/// flag is always true here, unlike pets and backgrounds.
	/// </summary>
	private int SetupItemSlotsAsItems()
	{
		int numItems = Mathf.Min(numSlots, storeInfo.specialTilesCategory.items.Length);
		
		for( int i=0; i<numItems; ++i )
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			StoreInfo.TileItem item = storeInfo.specialTilesCategory.items[i];
			int numPurchased = GetItemPurchased(item);
			bool active = GetItemActiveStatus(item);
			gmType.Assign(item, numPurchased, (numPurchased > 0), active , i, true);
			gmType.ActivateDrag(numItems > 8);
		}		
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
		return numItems;
	}
	
	/// <summary>
	/// Same pattern as pets: ownership is a flag, and only the single stored background reads as
	/// active.
	/// </summary>
	private int SetupItemSlotsAsBackgroundTiles()
	{		
		int numItems = Mathf.Min(numSlots, storeInfo.backgroundTilesCategory.items.Length);
		
		for( int i=0; i<numItems; ++i )
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			StoreInfo.BackgroundTileItem item = storeInfo.backgroundTilesCategory.items[i];
			bool purchased = GetItemPurchased(item);
			bool active = GetItemActiveStatus(item);
			gmType.Assign(item, purchased, active, i, !purchased);
			gmType.ActivateDrag(numItems > 8);
		}		
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
		return numItems;
	}
	
	/// <summary>
	/// Potions share the count array with special tiles but are shown only as owned or not owned;
	/// the final flag is true only when none are owned.
	/// </summary>
	private int SetupItemSlotsAsPotions()
	{
		int numItems = Mathf.Min(numSlots, storeInfo.potionsCategory.items.Length);
		
		for( int i=0; i<numItems; ++i )
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			StoreInfo.TileItem item = storeInfo.potionsCategory.items[i];
			int numPurchased = GetItemPurchased(item);
			bool active = GetItemActiveStatus(item);
			gmType.Assign(item, (numPurchased > 0), active, i, (numPurchased == 0));
			gmType.ActivateDrag(numItems > 8);
		}		
		for( int i=numItems; i<numSlots; ++i )
		{
			ItemSlots[i].SetActiveRecursively(false);
		}
		return numItems;
	}
	
	/// <summary>
	/// Clears the highlight on every slot in the pool, including hidden ones.
	/// </summary>
	private void DeselectItems()
	{
		for( int i=0; i<numSlots; ++i )
		{
			StoreSlotHelper gmType = ItemSlots[i].GetComponent<StoreSlotHelper>();
			gmType.DeactivateHighlight();
		}
	}
	
	/// <summary>
	/// DeactivateAllCategories leaves every slot active, so the grid is hidden again afterwards and
	/// only the gift dialog shows.
	/// </summary>
	private void OnClickGiftButton()
	{
		DeactivateAllCategories();
		
		// hide store
		for (int i = 0; i < numSlots; ++i ) {
			ItemSlots[i].SetActiveRecursively(false);					
		}

		messagePopup.SetActive( false );
		SetupGiftButtonDropDownDialog();
	}
	
	/// <summary>
	/// Returns without showing anything when dropDownDialog has no DropDownDialog component.
	/// DismissGiftDialog is added to the static PopupClosed event here, and GetGiftCode,
	/// CancelGiftDialog, RedeemGiftCode, OnGiftReceived and OnGiftFailed each remove it again.
	/// </summary>
	private void SetupGiftButtonDropDownDialog()
	{
		DropDownDialog dropDown = dropDownDialog.GetComponent<DropDownDialog>();
		
		if( dropDown == null )
			return;
		
		DropDownDialog.PopupClosed += DismissGiftDialog;
		dropDownDialog.SetActiveRecursively(true);		
		dropDown.yesButton.SetActiveRecursively(true);
		dropDown.noButton.SetActiveRecursively(true);		
		// Both buttons send to this object by method name, so functionName must name a public
		// method here: RedeemGiftCode for yes and GetGiftCode for no.
		dropDown.yesButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		dropDown.noButton.GetComponent<UIButtonMessage>().target = this.gameObject;		
		// Button captions are fixed text, while the instruction label below comes from a Language
		// lookup.
		dropDown.yesButtonText.text = "兑换";
		dropDown.noButtonText.text = "礼物";
		dropDown.yesButton.GetComponent<UIButtonMessage>().functionName = "RedeemGiftCode";
		dropDown.noButton.GetComponent<UIButtonMessage>().functionName = "GetGiftCode";
		dropDown.textLabel.text = Language.Get("GIFT_INSTRUCTIONS");
		
		dropDownDialog.GetComponent<Animation>().Play("MoreGames_in");
	}
	
	/// <summary>
	/// Closes the dialog and returns to the items page before opening an external page.
	/// currentCategory is zeroed first so ClickedCategory(4) is not skipped when the items page was
	/// already showing.
	/// </summary>
	public void GetGiftCode()
	{
		DropDownDialog.PopupClosed -= DismissGiftDialog;
		dropDownDialog.SetActiveRecursively(false);
		currentCategory = 0;
		ClickedCategory( 4 );
		
		Application.OpenURL("https://www.facebook.com/ExampleGamePage");
	}
	
	void DismissGiftDialog(object sender, System.EventArgs e)
	{
		CancelGiftDialog();
	}
	
	/// <summary>
	/// When the dialog is already inactive this only unsubscribes and returns, so ActivateCategory
	/// and ClickedCategory can call it every time without forcing a page change. The inner call
	/// made by ClickedCategory(4) below finds the dialog hidden, which ends the recursion.
	/// </summary>
	public void CancelGiftDialog()
	{
		DropDownDialog.PopupClosed -= DismissGiftDialog;
		if( !dropDownDialog.active )
			return;
		
		dropDownDialog.SetActiveRecursively(false);
		currentCategory = 0;
		ClickedCategory( 4 );
	}
	
	/// <summary>
	/// Keeps the dialog on screen as a frame for the code input. It hides and disarms both buttons
	/// and unsubscribes from PopupClosed, so closing no longer runs CancelGiftDialog. The result
	/// comes back through OnGiftReceived or OnGiftFailed.
	/// </summary>
	public void RedeemGiftCode()
	{
		DropDownDialog dropDown = dropDownDialog.GetComponent<DropDownDialog>();
		dropDown.yesButton.SetActiveRecursively(false);
		dropDown.noButton.SetActiveRecursively(false);
		dropDown.yesButton.GetComponent<UIButtonMessage>().functionName = string.Empty;
		dropDown.noButton.GetComponent<UIButtonMessage>().functionName = string.Empty;
		dropDown.textLabel.text = Language.Get("GIFT_CODE");
		DropDownDialog.PopupClosed -= DismissGiftDialog;
		
	 	giftManager.DisplayInput( "ECGC2012KGZN" );
	}
	
	/// <summary>
	/// A code already in the local used list is refused before anything is granted.
	/// </summary>
	void OnGiftReceived( string giftCode, string itemID, int amount )
	{
		dropDownDialog.SetActiveRecursively(false);
		DropDownDialog.PopupClosed -= DismissGiftDialog;

		// Passing true records a new code at this point, so the code counts as used even if
		// GrantAwardToPlayer then finds no matching item.
		if( CheckGiftCodeUsed( giftCode, true ) )
		{
			currentCategory = 0;
			ClickedCategory( 4 );
			
			messagePopup.Display( Language.Get("GIFT_ALREADY_REDEEMED"), 8f );
			return;
		}
		
		string response = string.Empty;		
		// itemID is matched case-insensitively against item names, not store IDs.
		bool bSuccess = GrantAwardToPlayer( itemID, amount );
		if( bSuccess )
		{
			System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
        		data.Add("Item Name", itemID);
        		data.Add("Item Amount", amount.ToString());
			FlurryManager.ReportEvent("Received Gift", data);
			
			// An amount above 1 selects the plural message, which includes the count.
			if( amount > 1 )
			{
				response = string.Format(Language.Get("GIFT_ITEMS_GIFTED"), itemID, amount );
			}
			else
			{
				response = string.Format(Language.Get("GIFT_ITEM_GIFTED"), itemID );
			}
		}
		else
		{
			response = Language.Get("GIFT_INVALID");			
			FlurryManager.ReportEvent("Invalid Gift Attempt");
		}
		
		// Zeroing currentCategory forces ClickedCategory(4) to rebuild the items page, so newly
		// granted items show up.
		currentCategory = 0;
		ClickedCategory( 4 );
		messagePopup.Display(response, 8f);
	}
	
	void OnGiftFailed( string giftCode, bool alreadyRedeemed )
	{
		dropDownDialog.SetActiveRecursively(false);
		DropDownDialog.PopupClosed -= DismissGiftDialog;
		currentCategory = 0;
		ClickedCategory( 4 );
		
		string response = string.Empty;
		
		if( alreadyRedeemed )
		{
			response = Language.Get("GIFT_ALREADY_REDEEMED");
		}
		else 
		{
			response = Language.Get("GIFT_INVALID");
		}
				
		FlurryManager.ReportEvent("Invalid Gift Attempt");
		messagePopup.Display(response, 8f);
	}
	
	/// <summary>
	/// Codes are kept uppercased in one string, each followed by a dot, and "." is the default when
	/// the key is missing. Example: adding abc to "." stores ".ABC.", and a later check for "Abc"
	/// finds ".ABC." and returns true. The dots on both sides stop "AB" from matching inside
	/// ".XABY.".
	/// </summary>
	bool CheckGiftCodeUsed( string giftCode, bool bAddToUsed )
	{
		string usedCodes = PlayerPrefsX.GetString("RedeemCodes", ".", true);
		
		if( usedCodes.Contains( "." + giftCode.ToUpper() + "." ) )
			return true;
		
		if( bAddToUsed  )
		{
			usedCodes += giftCode.ToUpper() + ".";
			PlayerPrefsX.SetString("RedeemCodes", usedCodes, true );
		}
		
		return false;
	}
	
	void PrintAllItemNames()
	{
	}
	
	// Returns the name of the item as specified in StoreScreen
	public string GrantItemAwardToPlayer( TileData.TileType tileType, int amount)
	{
		// Only special tiles are searched, and the first item with a matching tileType is granted.
		foreach( StoreInfo.TileItem item in storeInfo.specialTilesCategory.items )
		{
			if( item.tileType == tileType )
			{
				// if the store panel is visible, go through the normal pipeline which
				// updates the gui. otherwise, just write directly to the prefs
				if (IsStoreVisible()) {
					PurchaseItem( item, true, amount );					
				}		
				else {
					// Off-screen path: it adds amount to the count, lets prefHelper keep the
					// larger of its stored count and the new one, and marks the tile active there.
					// Unlike PurchaseItem, amount is used as given, so 0 adds nothing here.
					int tileIndex = (int)item.tileType;				
					purchasedTiles[tileIndex] += amount;
					prefHelper.storePurchasedTiles[tileIndex] = System.Math.Max(purchasedTiles[tileIndex],
						prefHelper.storePurchasedTiles[tileIndex]);
					prefHelper.storeActiveTiles[tileIndex] = true;
					MainMenuManager.PlayMenuSound(purchaseGoldSound);
				}
				return item.itemName;
			}
		}
		// An empty string means no special tile has this type.
		return string.Empty;
	}
	
	/// <summary>
	/// Linear search over the pets list: the first match wins, and an empty string is returned when
	/// there is none.
	/// </summary>
	public string GetPetName( M3Pet.PetType petType)
	{
		foreach( StoreInfo.PetItem item in storeInfo.petsCategory.items )
		{
			if( item.petType == petType )
			{
				return item.itemName;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Same linear lookup as GetPetName, over the special tiles.
	/// </summary>
	public string GetItemName( TileData.TileType tileType )
	{
		foreach( StoreInfo.TileItem item in storeInfo.specialTilesCategory.items )
		{
			if( item.tileType == tileType )
			{
				return item.itemName;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Searches in a fixed order (gold, crystals, pets, special tiles, background tiles, potions)
	/// and grants the first name match, so a name shared by two categories resolves to the earlier
	/// one. Gold and crystals add amount, and pets and backgrounds ignore it. Tiles and potions go
	/// through PurchaseItem, where an amount of 0 or less falls back to the item's quantity. Only
	/// the Google gold and crystal lists are checked, not the kindle ones.
	/// </summary>
	private bool GrantAwardToPlayer( string itemName, int amount )
	{
		foreach( StoreInfo.CurrencyItem item in storeInfo.goldCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				AddCoins( amount );
				MainMenuManager.PlayMenuSound(purchaseGoldSound);
				return true;
			}
		}
		
		foreach( StoreInfo.CurrencyItem item in storeInfo.crystalsCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				MainMenuManager.PlayMenuSound(purchaseCrystalsSound);
				AddCrystals( amount );
				return true;
			}
		}
		
		foreach( StoreInfo.PetItem item in storeInfo.petsCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				PurchaseItem( item, true );
				return true;
			}
		}
		
		foreach( StoreInfo.TileItem item in storeInfo.specialTilesCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				PurchaseItem( item, true, amount );
				return true;
			}
		}
			
		foreach( StoreInfo.BackgroundTileItem item in storeInfo.backgroundTilesCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				PurchaseItem( item, true );
				return true;
			}
		}
		foreach( StoreInfo.TileItem item in storeInfo.potionsCategory.items )
		{
			if( itemName.Equals( item.itemName, System.StringComparison.OrdinalIgnoreCase ))
			{
				PurchaseItem( item, true, amount );
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true once each time the highest NewItem index rises. It finds the last pet flagged
	/// NewItem, compares it with LastNewPetIndex and stores the higher value. Example: flags at 2
	/// and 5 with 3 stored give newestIdx 5, which is stored and returns true; the next call
	/// returns false. A flag at index 0 alone never triggers, and nothing triggers before three
	/// play sessions.
	/// </summary>
	bool CheckForNewItemsInPets()
	{
		// Number of play sessions
		if( PlayerPrefsX.GetInt("NumPlaySessions", false) < 3 )
			return false;
		
		int index = 0;
		int newestIdx = 0;
		
		foreach( StoreInfo.PetItem item in storeInfo.petsCategory.items )
		{
			if( item.NewItem )
			{
				newestIdx = index;
			}
			++index;
		}
		
		int lastKnown = PlayerPrefsX.GetInt("LastNewPetIndex", 0, false);
		if( lastKnown < newestIdx )
		{
			PlayerPrefsX.SetInt("LastNewPetIndex", newestIdx, false);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same rule as CheckForNewItemsInPets, applied to special tiles and LastNewItemIndex.
	/// </summary>
	bool CheckForNewItemsInItems()
	{
		// Number of play sessions
		if( PlayerPrefsX.GetInt("NumPlaySessions", false) < 3 )
			return false;
		
		int index = 0;
		int newestIdx = 0;
		
		foreach( StoreInfo.TileItem item in storeInfo.specialTilesCategory.items )
		{
			if( item.NewItem )
			{
				newestIdx = index;
			}
			++index;
		}
		
		int lastKnown = PlayerPrefsX.GetInt("LastNewItemIndex", 0, false);
		if( lastKnown < newestIdx )
		{
			PlayerPrefsX.SetInt("LastNewItemIndex", newestIdx, false);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Called by the category button itself when pressed
	/// Deselects other highlights and selects this one
	/// Sets the item slots and loads data into the button which represents an item
	/// Does the tweening: Burst, tween in
	/// Spinning will be handled by the item slot itself
	/// Called when a category button is pressed
	/// </summary>
	private void ActivateCategory( int nCategory )
	{
		string strCategory = Language.Get("CATEGORY_DEFAULT");
		// fBurst is the x the grid jumps to and fTarget the x its SpringPosition slides back to.
		// The -250 default applies whenever no case below sets a target, as for categories 5 and
		// 6.
		float fBurst		= 1000;
		float fTarget		= -250;
		int nNumActive		= 0;
		
		bool bShowCrystal = false;
		
		// Set before the slots are filled; ItemPurchase and ItemActivated use it to choose which
		// item array a slot index refers to.
		currentCategory = nCategory;
		
		// Burst magnitude beyond category width = category count
		// Last element of itemType selects gameobject to animate
		
		// Turn on the highlight sprite for this category
		GameObject hl = StoreCategorySlots[currentCategory-1].transform.FindChild("Highlight").gameObject;
		hl.SetActiveRecursively(true);
		
		CancelGiftDialog();
		DeselectItems();		
		SetDescriptionText( string.Empty, string.Empty );		
		messagePopup.SetActive( false );
		
		// Tag heading depending on category and set grid offset
		MoreCrystalsGroup.SetActiveRecursively( bShowCrystal );
		LargeDescriptionGroup.SetActiveRecursively(false);
		SmallDescriptionGroup.SetActiveRecursively(true);
		ButtonGift.SetActiveRecursively( !bShowCrystal );	
				
		switch( nCategory )
		{
			case 1:
				if (!_Globals.isGoogleBuild)
				{
			 		fTarget = -145;
				} else {
					fTarget = -65;
				}
				strCategory		= Language.Get("CATEGORY_GOLD");
				nNumActive			= SetupItemSlotsAsGold();
				break;
				
			case 2:				
				if (_Globals.isNookBuild)
				{
					fTarget = -65;
				} else {
					fTarget = -145;
				}
				strCategory		 = Language.Get("CATEGORY_CRYSTALS");
				nNumActive			= SetupItemSlotsAsCrystals();
								Debug.Log(nNumActive);
				break;
				
			case 3:
			{
				strCategory		= Language.Get("CATEGORY_PETS");
				nNumActive 			= SetupItemSlotsAsPets();
					
				// Highlights / Animation override
				if( CheckForNewItemsInPets() )
				{
					// Centres the grid on the filled slots when new items exist. Example: 10 items
					// give -128*10*0.5+128 = -512.
					fTarget = -128*nNumActive*0.5f + 128;
					messagePopup.Display( Language.Get("NEW_STORE_ITEMS"), 2.0f );
				}
				break;
			}
				
			case 4:
			{
				strCategory		= Language.Get("CATEGORY_ITEMS");
				nNumActive			= SetupItemSlotsAsItems();				
				
				// Highlights
				if( CheckForNewItemsInItems() )
				{
					fTarget = -128*nNumActive*0.5f + 128;
					messagePopup.Display( Language.Get("NEW_STORE_ITEMS"), 2.0f );
				}
				break;
			}
				
			case 5:
				strCategory	= Language.Get("CATEGORY_TILES");
				nNumActive		= SetupItemSlotsAsBackgroundTiles();
				break;
				
			case 6:
				strCategory	= Language.Get("CATEGORY_POTIONS");
				nNumActive			= SetupItemSlotsAsPotions();
				break;
		}
		
		// A visit is reported only when at least one slot was filled.
		if( nNumActive > 0 )
		{
			System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
        		data.Add("Category Name", strCategory);
			FlurryManager.ReportEvent("Store category visited", data);
		}
		
		CategoryLabel.GetComponent<UILabel>().text = strCategory;
		// Replaces the blank description set above with the default hint text.
		SetDescriptionText( string.Empty, Language.Get("ITEM_DEFAULT"));
		
		// Set burst offset
		Vector3 offset = GridObject.transform.position;
		offset.x = fBurst;
		GridObject.transform.position = offset;
		
		// Enable tween on base slot transform ('the grid') ?
		ItemSlots[0].GetComponent<UIDragObject>().ForceRefresh();
		GridObject.GetComponent<SpringPosition>().enabled = true;
		
		// Set tween target position
		Vector3 targetPos = GridObject.GetComponent<SpringPosition>().target;
		// Category 2 always ends at -65, whatever its case chose.
		if (nCategory == 2) {
			fTarget = -65;
		}
		targetPos.x = fTarget;
		GridObject.GetComponent<SpringPosition>().target = targetPos;
		Debug.Log ("targetPos" + fTarget);
		
		// If we're looking at this category of the store, track it
		if (!storeVisitAwared)
		{
			trackCategoryVisits[nCategory-1] = true;
			
			int i = 0;
			for (i = 0; i < numCategories; ++i)
			{
				if (!trackCategoryVisits[i])
				{
					break;
				}
			}
			
			if (i == numCategories)
			{
				storeVisitAwared = true;
			}
		}
		
		
		if (startTapjoySupport && !tapjoyStoreAward)
		{				
			tapjoyStoreAward = true;
		}
	}
	
	/// <summary>
	/// Uses the same slide-in as the item grid: the category buttons jump to x 1000 and
	/// SpringPosition brings them back.
	/// </summary>
	private void SnapDisplayCategories()
	{
		//Tween in the buttons
		Vector3 offset = CategoryGridObject.transform.position;
		offset.x = 1000;
		CategoryGridObject.transform.position = offset;
		
		// Enable tween on base slot transform ('the grid') ?
		StoreCategorySlots[0].GetComponent<UIDragObject>().ForceRefresh();
		CategoryGridObject.GetComponent<SpringPosition>().enabled = true;		
	}
	
	/// <summary>
	/// State 1 of this object's StateMachine means the store is open. StoreButtonPressed sets 1 on
	/// open and CloseStorePanelPressed sets 0.
	/// </summary>
	public bool IsStoreVisible()
	{
		return GetComponent<StateMachine>().currentState == 1;
	}
	
	/// <summary>
	/// Toggles the store. Presses during a level load are ignored.
	/// </summary>
	public void StoreButtonPressed()
	{
		
		if( Application.isLoadingLevel )
			return;
		
		// With the store closed and a save present, the press shows the reset prompt instead of
		// opening the store, and does nothing while goPopupWindow is up.
		if( !IsStoreVisible() && prefHelper.saveExists )
		{
			if( goPopupWindow.active )
				return;
			
			goMenuMgr.HideAllSubMenus(true);
			goMenuMgr.PromptResetGame();
			return;
		}
		
		CancelGiftDialog();
		// HideAllSubMenus gets true only when the state machine is in state 0.
		goMenuMgr.HideAllSubMenus(GetComponent<StateMachine>().currentState==0);		
		messagePopup.SetActive( false );

		dropDownDialog.SetActiveRecursively(false);
		
		if( !IsStoreVisible() )
		{
			// Each opening reloads inventory from prefHelper and clears saveExists, so the next
			// press opens the store directly.
			LoadPlayerInventory();
			prefHelper.saveExists = false;
			
			FlurryManager.ReportTimedEvent("Store Visited");
			GetComponent<StateMachine>().SetState(1);
			GetComponent<Animation>().Play("Store_in");
			
			goQuestRoot.GetComponent<QuestManager>().Show(false);
			
			if( startTapjoySupport )
			{
				// Display banner for store category
				QueryBannerAds(1);
			}
			
			// Reset Store Grid
			DeactivateAllCategories();
			SnapDisplayCategories();		
			ActivateCategory(4);
		}
		else
		{
			// Closing only copies state into prefHelper; prefs are written elsewhere.
			SavePlayerInventory();
			CloseStorePanelPressed();
			goMenuMgr.AnimateMainButtons(true);
			goQuestRoot.SetActiveRecursively(false);
			
			if( startTapjoySupport )
			{
				QueryBannerAds(2);
			}
		}
	}
	
	/// <summary>
	/// Calls within two seconds of real time of the last accepted one are dropped.
	/// realtimeSinceStartup ignores timeScale, so the window holds while the game is paused.
	/// </summary>
	private void QueryBannerAds( int nType )
	{
		// Debounce
		if( Time.realtimeSinceStartup - timeSinceTapjoyUpdate < 2.0f )
			return;
		
		timeSinceTapjoyUpdate = Time.realtimeSinceStartup;
		
		switch( nType)
		{
			case 1:
				break;
			case 2:
				break;
		}
	}
	
	/// <summary>
	/// Called  in the Store by our faux category buttons
	/// Shoving this into our store logic for simplicity
	/// </summary>
	public void MoreGoldPressed()
	{
		ClickedCategory(1);
 	}
	
	public void MoreCrystalsPressed()
	{
		ClickedCategory(2);
	}
	
	/// Sets the title and description of the HUD
	private void SetDescriptionText( string title, string description )
	{
		GameObject go = SmallDescriptionGroup.transform.FindChild("Title").gameObject;
		go.GetComponent<UILabel>().text = title;
		
		go = SmallDescriptionGroup.transform.FindChild("Text").gameObject;
		go.GetComponent<UILabel>().text = description;
		
		go = LargeDescriptionGroup.transform.FindChild("Title").gameObject;
		go.GetComponent<UILabel>().text = title;
		
		go = LargeDescriptionGroup.transform.FindChild("Text").gameObject;
		go.GetComponent<UILabel>().text = description;
	}
	
	/// <summary>
	/// Returns true if the players selected item can be purchased
	/// </summary>
	private bool CanPurchaseItem( StoreInfo.NonCurrencyItem item )
	{
		if( item.costUnit == StoreInfo.CurrencyType.Crystals )
			return item.cost <= currCrystals;
		
		return item.cost <= currCoins;
	}
	
	/// <summary>
	/// Items marked "kindle" trade one in-game currency for the other. A Crystals-type entry spends
	/// costDollars crystals for quantity coins, and a Gold-type entry spends costDollars coins for
	/// quantity crystals. Example: costDollars 10 and quantity 500 with 12 crystals leave 2
	/// crystals and add 500 coins.
	/// </summary>
	private void RequestPurchaseCurrencyItem( StoreInfo.CurrencyItem item )
	{
		if (item.otherInAppID.Equals("kindle"))
		{
			bool bIAPSuccess = false;
			if( item.currencyType == StoreInfo.CurrencyType.Crystals)
			{		
				if( item.costDollars <= currCrystals )
				{
					currCrystals -= item.costDollars;
					currCoins += item.quantity;
					MainMenuManager.PlayMenuSound(purchaseGoldSound);
					bIAPSuccess = true;
				}
				else
				{
					DisplayInsufficientFunds( StoreInfo.CurrencyType.Crystals );
				}
			}
			else
			{
				if( item.costDollars <= currCoins )
				{
					currCoins -= item.costDollars;
					currCrystals += item.quantity;
					MainMenuManager.PlayMenuSound(purchaseCrystalsSound);
					bIAPSuccess = true;
				}
				else
				{
					DisplayInsufficientFunds( StoreInfo.CurrencyType.Gold );
				}
			}		
			
			// The display and prefHelper are refreshed even after a refusal, but saving and
			// writing happen only on success.
			UpdateGoldCrystalDisplay();
			if (bIAPSuccess)
			{
				SavePlayerInventory();
				prefHelper.WritePrefs();
			}
		}
		else
		{
			//This toy crystal box does not require payment
			if( item.costDollars == 0 || item.otherInAppID.Equals("tapjoy"))
			{				
				return;
			}
			
			if (!enableInAppPurchase)
			{
				messagePopup.Display( Language.Get("ERROR_INTERNET"), 8f );
			}
		}
	}
	
	
	/// <summary>
	/// Copies both balances into prefHelper and animates each label over 1.5 seconds, skipping any
	/// label that is not set.
	/// </summary>
	void UpdateGoldCrystalDisplay()
	{
		prefHelper.storeGold = currCoins;
		prefHelper.storeCrystals = currCrystals;
		
		if( goldLabel )
		{
			goldLabel.GetComponent<UpdateCurrency>().SetCountTo( currCoins, 1.5f );
		}
		
		if( crystalsLabel )
		{
			crystalsLabel.GetComponent<UpdateCurrency>().SetCountTo( currCrystals, 1.5f );
		}
	}
	
	void SetEnableInAppPurchases( bool bEnabled )
	{
		enableInAppPurchase = bEnabled;
	}
	
	
	//The android purchase just went through, product ID is product identifier.
	void purchaseAndroidIAPSucceededEvent( string productId ) {
		System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
		
		// productId is matched case-insensitively against androidInAppID, gold first and then
		// crystals. The first match is credited once and reported, and an unknown id changes
		// nothing. AddCoins and AddCrystals update prefHelper, but WritePrefs is not called here.
		foreach( StoreInfo.CurrencyItem item in storeInfo.goldCategory.items )
		{
			if( productId.Equals( item.androidInAppID, System.StringComparison.OrdinalIgnoreCase ))
			{
				AddCoins( item.quantity );
				MainMenuManager.PlayMenuSound(purchaseGoldSound);
				
				data.Add("Item Name", item.itemName);
        			data.Add("USD Cost", item.costDollars.ToString());
				FlurryManager.ReportEvent("Purchased Currency", data);				
				return;
			}
		}
		
		foreach( StoreInfo.CurrencyItem item in storeInfo.crystalsCategory.items )
		{
			if( productId.Equals( item.androidInAppID, System.StringComparison.OrdinalIgnoreCase ))
			{		
				MainMenuManager.PlayMenuSound(purchaseCrystalsSound);
				AddCrystals( item.quantity );		
				
				data.Add("Item Name", item.itemName);
        			data.Add("USD Cost", item.costDollars.ToString());
				FlurryManager.ReportEvent("Purchased Currency", data);		
				return;
			}
		}		
	}
	
	
	// Called by message from StoreSlotHelper when the Drag button has been pressed
	public void ItemPurchase( int nItemIndex )
	{

		// Hide Notification
		messagePopup.SetActive(false);

		StoreSlotHelper itemData = ItemSlots[nItemIndex].GetComponent<StoreSlotHelper>();
        	// Zero when no redirect is needed; otherwise the category to jump to, 1 when the item
        	// costs gold and 2 when it does not.
        	int issuedItemSwitch = 0;

		Debug.Log ("purchase:" + nItemIndex);
		switch( currentCategory )
		{
			// The currency pages pass the slot index to AutoCtrl, and nothing is credited in this
			// method.
			case 1:
				Debug.Log ("Start IAP+ItemIndex" + nItemIndex);
				// Load by generic purchase handler
				AutoCtrl.PayCoins(nItemIndex.ToString());
				break;
			case 2:
				Debug.Log ("Start IAP Crystals +" + nItemIndex);
				
				// Crystal requests are sent only for indices 0 to 3, the four crystal slots
				// SetupItemSlotsAsCrystals shows.
				if (nItemIndex < 4)
				{
					AutoCtrl.PayCrystals(nItemIndex.ToString());
				}
				
				break;
			case 3:
			{
				// The slot index equals the item's index in its category array, because each
				// SetupItemSlotsAs method fills slot i from items[i].
				StoreInfo.PetItem item = storeInfo.petsCategory.items[nItemIndex];
				if( CanPurchaseItem(item) )
				{
					PurchaseItem( item );
					// A bought pet is activated at once through ItemActivated, which also turns
					// the previous pet's slot off.
					itemData.AssignCanActivate();
					itemData.AssignCanPurchase( null, false );
					ItemActivated( nItemIndex );
				}
				else
				{
					issuedItemSwitch = item.costUnit == StoreInfo.CurrencyType.Gold ? 1 : 2;
				}						
				break;
			}
			case 4:
			{	
				StoreInfo.TileItem item = storeInfo.specialTilesCategory.items[nItemIndex];
				if( CanPurchaseItem(item) )
				{
					PurchaseItem( item );
					// Tiles stack: the slot shows the new count, and the tile is switched on only
					// if it was off, since ItemActivated toggles and would otherwise turn an
					// active tile off.
					itemData.AssignOwnCount( GetItemPurchased(item) );
					itemData.RemoveNewTag();
					
					if (!GetItemActiveStatus(item))
					{
						itemData.AssignCanActivate();
						ItemActivated (nItemIndex);
					}
				}
				else
				{
					issuedItemSwitch = item.costUnit == StoreInfo.CurrencyType.Gold ? 1 : 2;
				}	
				break;
			}
			case 5:
			{
				StoreInfo.BackgroundTileItem item = storeInfo.backgroundTilesCategory.items[nItemIndex];
				if( CanPurchaseItem(item) )
				{
					PurchaseItem( item );
					itemData.AssignCanActivate();
					itemData.AssignCanPurchase( null, false );
					ItemActivated( nItemIndex );
				}
				else
				{
					issuedItemSwitch = item.costUnit == StoreInfo.CurrencyType.Gold ? 1 : 2;
				}
				break;
			}
			case 6:
			{
				StoreInfo.TileItem item = storeInfo.potionsCategory.items[nItemIndex];
				if( CanPurchaseItem(item) )
				{
					PurchaseItem( item );
					itemData.AssignCanActivate();
					itemData.AssignCanPurchase( null, false );
					// Basic potions (types up to TILE_BOMB_POTION) are switched on after purchase
					// only while fewer than six are active; later potion types always are. This
					// matches the cap in ItemActivated.
					if (GetNumActivePotions() < 6 || item.tileType > TileData.TileType.TILE_BOMB_POTION) {
						ItemActivated( nItemIndex );
					}
				}
				else
				{
					issuedItemSwitch = item.costUnit == StoreInfo.CurrencyType.Gold ? 1 : 2;
				}			
				break;
			}
		}
		
		if( issuedItemSwitch > 0 )
		{
			ClickedCategory( issuedItemSwitch );
			// Casts the redirect to a CurrencyType: 1 becomes 0 and 2 becomes 1, which
			// DisplayInsufficientFunds treats as gold and crystals.
			DisplayInsufficientFunds( (StoreInfo.CurrencyType)(issuedItemSwitch == 1 ? 0 : 1));
		}
		
		// Update UI Display
		if( goldLabel )
		{
			goldLabel.GetComponent<UpdateCurrency>().SetCountTo( currCoins, 1.5f );
		}
	
		if( crystalsLabel )
		{
			crystalsLabel.GetComponent<UpdateCurrency>().SetCountTo( currCrystals, 1.5f );
		}
	}
	
	/// <summary>
	/// A currency value of 0 shows the gold message, and any other value shows the crystals
	/// message.
	/// </summary>
	private void DisplayInsufficientFunds( StoreInfo.CurrencyType currencyType )
	{
		string notEnoughGold = Language.Get("NOT_ENOUGH_GOLD");
		string notEnoughCrystals = Language.Get("NOT_ENOUGH_CRYSTALS");
		messagePopup.Display( (int)currencyType == 0 ?notEnoughGold:notEnoughCrystals, 4f);
	}		
	
	// Called by our UIGrid when an item is selected
	public void ItemSelected( GameObject item )
	{				
		messagePopup.SetActive( false );
		
		string title = item.GetComponent<StoreSlotHelper>().title;
	
		System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
        	data.Add("Item Name", title);
		FlurryManager.ReportEvent("Item selected", data);
		
		// The text comes from the slot's StoreSlotHelper, and the highlights are then cleared on
		// every slot.
		SetDescriptionText( title, item.GetComponent<StoreSlotHelper>().description);		
		DeselectItems();
	}	
	
	// Called by message from a StoreSlotHelper PopulatorSlot when it is selected
	public void ItemActivated( int nItemIndex )
	{				
		messagePopup.SetActive( false );
	
		StoreSlotHelper itemData = ItemSlots[nItemIndex].GetComponent<StoreSlotHelper>();

		// Tell the item to change states depending on the category
		bool active = false;
		// Each branch toggles only items the player owns. Currency pages and unowned items fall
		// through with active still false.
		switch( currentCategory )
		{
			case 1:
			case 2:
				break;
				
			case 3:
			{				
				StoreInfo.PetItem item = storeInfo.petsCategory.items[nItemIndex];
				
				if( !GetItemPurchased(item) )
					break;
				
				active = GetItemActiveStatus(item);
				
				// If not active, deactivate first
				if( activePet > 0 )				
				{					
					ItemSlots[activePet - 1].GetComponent<StoreSlotHelper>().AssignActive( true, false );
				}
				
				// SetItemActiveStatus stores a single pet type, or -1, so switching one pet on
				// replaces any other.
				SetItemActiveStatus(item, !active);
				
				itemData.AssignActive( true, !active);					
				break;
			}
			
			case 4:
			{
				StoreInfo.TileItem item = storeInfo.specialTilesCategory.items[nItemIndex];
				
				if( GetItemPurchased(item) == 0 )
					break;
				
				active = GetItemActiveStatus(item);
				
				// Special tiles are independent switches, so several can be on at once.
				SetItemActiveStatus(item, !active);
				
				itemData.AssignActive( true, !active);
				break;
			}
			
			case 5:
			{
				StoreInfo.BackgroundTileItem item = storeInfo.backgroundTilesCategory.items[nItemIndex];
				
				if( !GetItemPurchased(item) )
					break;
				
				active = GetItemActiveStatus(item);
				
				// If not active, deactivate first
				if( activeBackgroundTile >= 0 )				
				{
					ItemSlots[activeBackgroundTile].GetComponent<StoreSlotHelper>().AssignActive( true, false );
				}
				
				SetItemActiveStatus(item, !active);
				
				itemData.AssignActive( true, !active);													
				break;
			}
			
			case 6:
			{
				StoreInfo.TileItem item = storeInfo.potionsCategory.items[nItemIndex];
				
				if( GetItemPurchased(item) == 0 )
					break;
				
				active = GetItemActiveStatus(item);
				// Turning on a seventh basic potion is refused with a popup. Turning a potion off,
				// or switching a later potion type, goes through.
				if (GetNumActivePotions() >= 6 && !active && item.tileType <= TileData.TileType.TILE_BOMB_POTION) {
					messagePopup.Display( "你每次最多只能带6瓶药水", 6f);
				}
				else {
					SetItemActiveStatus(item, !active);					
					itemData.AssignActive( true, !active);						
				}
				break;
			}			
		}
		
        	// The event name uses the state before the toggle: active false reports the item as
        	// activated.
        	System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
        	data.Add("Item Name", itemData.title);
        	FlurryManager.ReportEvent( !active ? "Item Activated " : "Item Deactivated ", data );
	}

	/// <summary>
	/// Ends the timed visit event started on opening, hides both description texts and returns the
	/// state machine to 0, so IsStoreVisible becomes false.
	/// </summary>
	void CloseStorePanelPressed()
	{				
		FlurryManager.EndTimedEvent("Store Visited");

		SmallDescriptionGroupText.active = false;
		LargeDescriptionGroupText.active = false;
		GetComponent<StateMachine>().SetState(0);
		GetComponent<Animation>().Play("Store_out");
	}
	
	private void ClickedCategoryObject( GameObject sender)
	{	
		// The sender's object name must be the category number: a button named "5" opens
		// background tiles, and a non-numeric name makes int.Parse throw.
		ClickedCategory( int.Parse(sender.name) );
	}
	
	/// <summary>
	/// A click on the category already shown does nothing. The redirect from 1 to 2 outside Google
	/// builds comes after that check, so clicking gold while on crystals rebuilds the crystals
	/// page.
	/// </summary>
	private void ClickedCategory(int nCategory)
	{		
		CancelGiftDialog();
		
		if( currentCategory == nCategory )
			return;
		
		if (!_Globals.isGoogleBuild && nCategory == 1)
		{
			nCategory = 2;
		}
		
		DeactivateAllCategories();
		ActivateCategory(nCategory);
	}
	
	void LaunchTapjoyOfferWall()
	{
		FlurryManager.ReportEvent("Earn Free Crystals button pressed");
	}
	
	/// <summary>
	/// The amount is added without checks, so a negative amount subtracts. Both balances are copied
	/// into prefHelper, and only the gold label animates.
	/// </summary>
	public void AddCoins( int amount )
	{
		currCoins += amount;
		prefHelper.storeGold = currCoins;
		prefHelper.storeCrystals = currCrystals;
		
		if( goldLabel )
		{
			goldLabel.GetComponent<UpdateCurrency>().SetCountTo( currCoins, 1.5f );
		}
	}
	
	/// <summary>
	/// Mirrors AddCoins for crystals, animating only the crystals label.
	/// </summary>
	public void AddCrystals( int amount )
	{
		currCrystals += amount;
		prefHelper.storeGold = currCoins;
		prefHelper.storeCrystals = currCrystals;
		
		if( crystalsLabel )
		{
			crystalsLabel.GetComponent<UpdateCurrency>().SetCountTo( currCrystals, 1.5f );
		}
	}
	
	void Update()
	{
		// The currency labels show only while no animation plays on this object, so they stay
		// hidden during Store_in and Store_out.
		bool bWantOff = !gameObject.GetComponent<Animation>().isPlaying;
		goldLabel.active = bWantOff;
		crystalsLabel.active = bWantOff;
	}
	
	/// <summary>
	/// Refresh currency in case PrefsLoaded happened before we had a chance to init
	/// </summary>
	public void UpdateCurrencyFromPrefs()
	{
		// Unlike LoadPlayerInventory, this changes neither the arrays nor bHasLoaded nor the
		// labels.
		currCoins = prefHelper.storeGold;
		currCrystals = prefHelper.storeCrystals;
	}
        
	/// <summary>
	/// Grows any stored array that is shorter than its enum, so lookups by newly added enum values
	/// stay in range. Existing entries keep their values and new ones start at 0 or false. Arrays
	/// are never shrunk and null arrays are left null. The field is pointed at the grown array
	/// because the resize returns a new one.
	/// </summary>
	private void VerifyInventorySlotsAndResize()
	{
		//NOTE: These are enum sizes by virtue of being instanced in the enum
		int tileTypes = System.Enum.GetNames(typeof(TileData.TileType)).Length;
		int backgroundTileTypes = System.Enum.GetNames(typeof(M3BackTile.BackTileType)).Length;
		int petTypes = System.Enum.GetNames(typeof(M3Pet.PetType)).Length;
		
		//NOTE: This does NOT get instanced in the enum, does not appear to be used anyway? Force these to be the same as it seems bogus
		int activeTileTypes = System.Enum.GetNames(typeof(TileData.TileType)).Length;
	
		if( prefHelper.storePurchasedTiles != null && tileTypes > prefHelper.storePurchasedTiles.Length )
		{
			prefHelper.storePurchasedTiles = ResizeIntArray( prefHelper.storePurchasedTiles, tileTypes );
			purchasedTiles = prefHelper.storePurchasedTiles;
		}
		
		if( prefHelper.storePurchasedBackgroundTiles != null && backgroundTileTypes > prefHelper.storePurchasedBackgroundTiles.Length )
		{
			prefHelper.storePurchasedBackgroundTiles = ResizeBoolArray( prefHelper.storePurchasedBackgroundTiles, backgroundTileTypes );
			purchasedBackgroundTiles = prefHelper.storePurchasedBackgroundTiles;
		}
		
		if( prefHelper.storePurchasedPets != null && petTypes > prefHelper.storePurchasedPets.Length )
		{
			prefHelper.storePurchasedPets = ResizeBoolArray( prefHelper.storePurchasedPets, petTypes );
			purchasedPets = prefHelper.storePurchasedPets;
		}
		
		if( prefHelper.storeActiveTiles != null && activeTileTypes > prefHelper.storeActiveTiles.Length )
		{
			prefHelper.storeActiveTiles = ResizeBoolArray( prefHelper.storeActiveTiles, activeTileTypes );
			activeTiles = prefHelper.storeActiveTiles;
		}
	}
	
	/// <summary>
	/// Returns source itself when it is already long enough, or a new copy padded with zeros.
	/// Example: [3,1] resized to 4 gives [3,1,0,0].
	/// </summary>
	private int[] ResizeIntArray(int[] source, int length)
	{
		if( length <= source.Length )
			 return source;
		
		int[] newData = new int[length];
		for (int i = 0; i < source.Length; ++i ) {
			newData[i] = source[i];
		}
		
		return newData;
	}
	
	/// <summary>
	/// Same as ResizeIntArray, padding with false.
	/// </summary>
	private bool[] ResizeBoolArray(bool[] source, int length)
	{
		if( length <= source.Length )
			 return source;
		
		bool[] newData = new bool[length];
		for (int i = 0; i < source.Length; ++i ) {
			newData[i] = source[i];
		}
		
		return newData;
	}
	

	
	/// <summary>
	/// Load data from prefs.
	/// </summary>
	public void LoadPlayerInventory()
	{
		bHasLoaded = true;
		currCoins = prefHelper.storeGold;
		currCrystals = prefHelper.storeCrystals;
		
		purchasedTiles = prefHelper.storePurchasedTiles;
		purchasedBackgroundTiles = prefHelper.storePurchasedBackgroundTiles;
		purchasedPets = prefHelper.storePurchasedPets;
		
		activeTiles = prefHelper.storeActiveTiles;
		
		activeBackgroundTile = prefHelper.storeActiveBackgroundTile;
		
		activePet = prefHelper.storeActivePet;
		
		// Runs after the fields are taken, so it can replace both prefHelper's array and the field
		// when an enum has grown.
		VerifyInventorySlotsAndResize();
		
		if( goldLabel )
		{
			// The labels jump to the loaded values instead of animating.
			goldLabel.GetComponent<UpdateCurrency>().SetImmediate( currCoins );
		}
		
		if( crystalsLabel )
		{
			crystalsLabel.GetComponent<UpdateCurrency>().SetImmediate( currCrystals );
		}
	}

	/// <summary>
	/// Saves the player inventory to Prefs
	/// </summary>
	public void SavePlayerInventory()
	{
		if( !bHasLoaded )
			return;
	
		// Unless exactly six basic potions are active, the potion selection is reset to a fixed
		// set: the six listed types on and EXTRA_BALL, DOUBLE_TAP and CHARM off. Example: with
		// four active, saving turns all six listed types on and drops the player's own selection.
		if (GetNumActivePotions() != 6) {
			activeTiles[(int)TileData.TileType.REFLEX_SHIELD_POTION] = true;
			activeTiles[(int)TileData.TileType.MATCH_BONUS_POTION] = true;
			activeTiles[(int)TileData.TileType.TELEPORT_POTION] = true;
			activeTiles[(int)TileData.TileType.LEVEL_SWITCH_POTION] = true;
			activeTiles[(int)TileData.TileType.TIME_FREEZE_POTION] = true;
			activeTiles[(int)TileData.TileType.TILE_BOMB_POTION] = true;
			activeTiles[(int)TileData.TileType.EXTRA_BALL_POTION] = false;
			activeTiles[(int)TileData.TileType.DOUBLE_TAP_POTION] = false;
			activeTiles[(int)TileData.TileType.CHARM_POTION] = false;
		}
		
		prefHelper.storeGold = currCoins;
		prefHelper.storeCrystals = currCrystals;
		
		prefHelper.storePurchasedTiles = purchasedTiles;
		prefHelper.storePurchasedBackgroundTiles = purchasedBackgroundTiles;
		prefHelper.storePurchasedPets = purchasedPets;
		
		prefHelper.storeActiveTiles = activeTiles;
		
		prefHelper.storeActiveBackgroundTile = activeBackgroundTile;
		
		prefHelper.storeActivePet = activePet;
	}
	

	/// <summary>
	/// Does not check the balance; ItemPurchase calls CanPurchaseItem first, and gifts skip this
	/// call entirely.
	/// </summary>
	private void SpendCurrency( StoreInfo.NonCurrencyItem item )
	{
		if( item.costUnit == StoreInfo.CurrencyType.Gold )
		{
			currCoins -= item.cost;
		}
		else
		{
			currCrystals -= item.cost;
		}
		
		prefHelper.storeGold = currCoins;
		prefHelper.storeCrystals = currCrystals;
	}
	
	/// <summary>
	/// Updates the data for a purchased item. This goes through our generic AddItem routine
	/// </summary>
		/// <param name="item">
		/// Special tile to purchase
		/// </param>
		/// <param name="amount">
		/// Amount of special tile - pulled from our struct if 0 is passed in
		/// </param>
	private void PurchaseItem( StoreInfo.TileItem item, bool giftForFree = false, int amount = 0)
	{	
		// Example: a gift of 3 adds 3, while a store purchase passes 0 and adds item.quantity.
		if (amount <= 0) {
			amount = item.quantity;
		}		
		purchasedTiles[(int)(item.tileType)] += amount;
		// Gifts skip the charge and the purchase report but still play the sound.
		if( !giftForFree )
		{
			SpendCurrency(item);
		}
		
		MainMenuManager.PlayMenuSound(purchaseGoldSound);
		
		if (!giftForFree) {
        		ReportItemPurchase(item);
        	}
	}
	
	/// <summary>
	/// Updates the data for a purchased item. This goes through our generic AddItem routine
	/// </summary>
	private void PurchaseItem( StoreInfo.BackgroundTileItem item, bool giftForFree = false )
	{	
		// Backgrounds are one-time unlocks, so the flag is simply set.
		purchasedBackgroundTiles[(int)(item.backgroundTileType)] = true;
		if( !giftForFree )
		{
			SpendCurrency(item);
		}
		
		MainMenuManager.PlayMenuSound(purchaseGoldSound);
		
		if (!giftForFree) { 
        		ReportItemPurchase(item);
        	}
	}
	
	/// <summary>
	/// Updates the data for a purchased item. This goes through our generic AddItem routine
	/// </summary>
	private void PurchaseItem( StoreInfo.PetItem item, bool giftForFree = false )
	{	
		purchasedPets[(int)(item.petType)] = true;
		if (!giftForFree) {
			SpendCurrency(item);
		}
		
		MainMenuManager.PlayMenuSound(purchaseGoldSound);
		
		if (!giftForFree) { 
        		ReportItemPurchase(item);
        	}
	}
	
	/// <summary>
	/// Reports the cost under a key that names its currency.
	/// </summary>
	private void ReportItemPurchase( StoreInfo.NonCurrencyItem item )
	{
		System.Collections.Generic.Dictionary<string,string> data = new System.Collections.Generic.Dictionary<string,string>();
		data.Add("Item Name", item.itemName);
		if( item.costUnit == StoreInfo.CurrencyType.Gold )
		{
			data.Add("Gold Cost", item.cost.ToString());
		}
		else
		{
			data.Add("Crystal Cost", item.cost.ToString());
		}
		FlurryManager.ReportEvent("Purchased Item", data);
	}
	
	/// <summary>
	/// Writes the flag without checking ownership or the potion cap; callers check those.
	/// </summary>
	public void SetItemActiveStatus( StoreInfo.TileItem item, bool active )
	{
		activeTiles[(int)(item.tileType)] = active;
	}
	
	/// <summary>
	/// Exclusive: activating stores this type in place of the previous one, and deactivating clears
	/// to -1 whichever background was active.
	/// </summary>
	public void SetItemActiveStatus( StoreInfo.BackgroundTileItem item, bool active )
	{
		if( active )
		{
			activeBackgroundTile = (int)(item.backgroundTileType);
		}
		else
		{
			activeBackgroundTile = -1;
		}
	}
	
	/// <summary>
	/// Same exclusive rule as backgrounds, using activePet.
	/// </summary>
	public void SetItemActiveStatus( StoreInfo.PetItem item, bool active )
	{
		if( active )
		{
			activePet = (int)(item.petType);
		}
		else
		{
			activePet = -1;
		}
	}
	
	/// <summary>
	/// A type past the end of the array logs an error and reads as not owned instead of throwing.
	/// </summary>
	public int GetItemPurchased( StoreInfo.TileItem item )
	{
		int index = (int)(item.tileType);
		if (index >= purchasedTiles.Length) {
			Debug.LogError( "Invalid index caught in GetItemPurchased: " + index );
			return 0;
		}
		else {
			return purchasedTiles[index];
		}
	}
	
	public bool GetItemPurchased( StoreInfo.BackgroundTileItem item )
	{
		int index = (int)(item.backgroundTileType);
		if (index >= purchasedBackgroundTiles.Length) {
			Debug.LogError( "Invalid index caught in GetItemPurchased: " + index );
			return false;
		}
		else {
			return purchasedBackgroundTiles[index];
		}
	}
	
	public bool GetItemPurchased( StoreInfo.PetItem item )
	{
		int index = (int)(item.petType);
		if (index >= purchasedPets.Length) {
			Debug.LogError( "Invalid index caught in GetItemPurchased: " + index );
			return false;
		}
		else {
			return purchasedPets[index];
		}
	}
	
	/// <summary>
	/// Same range guard as GetItemPurchased, applied to activeTiles.
	/// </summary>
	public bool GetItemActiveStatus( StoreInfo.TileItem item )
	{
		int index = (int)(item.tileType);
		if (index >= activeTiles.Length) {
			Debug.LogError( "Invalid index caught in GetItemPurchased: " + index );
			return false;
		}
		else {
			return activeTiles[index];
		}
	}
	
	/// <summary>
	/// Counts only active potions of types up to TILE_BOMB_POTION, so later potion types never
	/// count toward the six-potion cap. Returns 0 when activeTiles is empty.
	/// </summary>
	public int GetNumActivePotions( )
	{
		int num = 0;
		if (activeTiles.Length == 0) {
			return 0;
		}
		for( int i = 0; i < storeInfo.potionsCategory.items.Length; i++ )
		{
			int index = (int)(storeInfo.potionsCategory.items[i].tileType);
			if (activeTiles[index] && storeInfo.potionsCategory.items[i].tileType <= TileData.TileType.TILE_BOMB_POTION) {
				num++;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Compares against the single stored type, so at most one background reads as active.
	/// </summary>
	public bool GetItemActiveStatus( StoreInfo.BackgroundTileItem item )
	{
		return (activeBackgroundTile == (int)(item.backgroundTileType));
	}
	
	public bool GetItemActiveStatus( StoreInfo.PetItem item )
	{
		return (activePet == (int)(item.petType));
	}
}
