/*
 * Drives one store slot's child objects. Start finds each child by a path under the slot's name,
 * hides them all and finds the Store object. The Assign overloads then enable the sprite, count
 * badge, price tags, ownership text, lock, banner and buttons for a non-currency or currency item.
 * The press callbacks forward the stored item index or this slot to StoreManager. Assign must
 * follow Start, since the references are null until then.
 */
using UnityEngine;
using System.Globalization;

//This class helps to control the visibility of various elements that are attached to the slots in the default store.
public class StoreSlotHelper : MonoBehaviour
{		
	 GameObject ActiveBoxBackground;
	 GameObject ActiveCheckBox;
	 GameObject BannerBgrd;
	 GameObject BannerLabel;
	 GameObject ButtonsRoot;
	 GameObject ComingSoonLabel;
	 GameObject CountBackground;
	 GameObject CountLabel;
	 GameObject ItemSprite;
	 GameObject NewTag;
	 GameObject Highlight;
	 GameObject PriceLabel;
	 GameObject PriceTag_Blank;
	 GameObject PriceTag_Crystals;
	 GameObject PriceTag_Gold;
	 GameObject StoreManager;
	 GameObject YouOwnLabel;
	 GameObject Lock;
	
	Color crystalColor = new Color(0.458f, 0.263f, 0.102f);

	void Start() 
	{
		// Each child is found by the path "<slot name>/<child name>". A child missing or renamed
		// in the hierarchy stays null, and the next call that touches it throws.
		ActiveBoxBackground = GameObject.Find(name + "/ActiveBox");
		ActiveCheckBox = GameObject.Find(name + "/ActiveBoxChecked");
		BannerBgrd = GameObject.Find(name + "/BannerBgrd");
		BannerLabel = GameObject.Find(name + "/BannerLabel");
		ButtonsRoot = GameObject.Find(name + "/Buttons");
		ComingSoonLabel = GameObject.Find(name + "/ComingSoonLabel");
		CountBackground = GameObject.Find(name + "/CountBackground");
		CountLabel = GameObject.Find(name + "/CountLabel");
		ItemSprite = GameObject.Find(name + "/Item");
		NewTag = GameObject.Find(name + "/NewTag");
		Highlight = GameObject.Find(name + "/Highlight");
		PriceLabel = GameObject.Find(name + "/PriceLabel");
		PriceTag_Blank = GameObject.Find(name + "/PriceTag_Blank");
		PriceTag_Crystals = GameObject.Find(name + "/PriceTag_Crystals");
		PriceTag_Gold = GameObject.Find(name + "/PriceTag_Gold");
		YouOwnLabel = GameObject.Find(name + "/YouOwnLabel");
		Lock = GameObject.Find(name + "/Lock");
		
		// HideAll needs every child to have been found, so it must come after all the lookups.
		HideAll();
		StoreManager = GameObject.Find("Store");
    }
	public void HideAll()
	{
		ActiveBoxBackground.SetActiveRecursively(false);
		ActiveCheckBox.SetActiveRecursively(false);
		BannerBgrd.SetActiveRecursively(false);
		BannerLabel.SetActiveRecursively(false);
		ButtonsRoot.SetActiveRecursively(false);
		ComingSoonLabel.SetActiveRecursively(false);
		CountBackground.SetActiveRecursively(false);
		CountLabel.SetActiveRecursively(false);
		ItemSprite.SetActiveRecursively(false);
		NewTag.SetActiveRecursively(false);
		Highlight.SetActiveRecursively(false);
		PriceLabel.SetActiveRecursively(false);
		PriceTag_Blank.SetActiveRecursively(false);
		PriceTag_Crystals.SetActiveRecursively(false);
		PriceTag_Gold.SetActiveRecursively(false);
		YouOwnLabel.SetActiveRecursively(false);
		Lock.SetActiveRecursively(false);
	}
	public void RemoveNewTag()
	{
		NewTag.active = false;
	}
	public void ActivateDrag(bool enable)
	{
		// GetComponentsInChildren also returns the component on this object, so this object's drag
		// state is set twice.
		this.GetComponent<UIDragObject>().enabled = enable;
		
		var dragChildren = GetComponentsInChildren<UIDragObject>();
  		foreach (var dragChild in dragChildren)
  		{
			dragChild.enabled = enable;
		}
	}
	private void AssignSprite(UISprite sprite)
	{
		// Copies the atlas and sprite name onto the slot's own sprite; MakePixelPerfect then
		// resizes it to that sprite's native size.
		var spriteItemSprite = ItemSprite.GetComponent<UISprite>();
		spriteItemSprite.atlas = sprite.atlas;
		spriteItemSprite.spriteName = sprite.spriteName;
		spriteItemSprite.MakePixelPerfect();
	}
	public void AssignActive(bool showActive, bool isActive)
	{
		// The unchecked box shows only when activation is offered and the item is not active; the
		// checked box shows whenever isActive is true, regardless of showActive.
		ActiveBoxBackground.SetActiveRecursively(showActive && !isActive);
		ActiveCheckBox.SetActiveRecursively(isActive);
	}
	public void AssignCanActivate()
	{
		ActiveBoxBackground.SetActiveRecursively(true);
	}
	/// <summary>
	/// baseOffset holds the button row's original position, and bOffsetSet records that the row is
	/// currently moved 20 units down for the "You own" line. AssignCanPurchase and the currency
	/// Assign move it back.
	/// </summary>
	Vector3 baseOffset;
	bool bOffsetSet = false;
	public void AssignOwnCount(int nCount)
	{
		// The guard keeps repeated calls from shifting the row further: only the first call moves
		// it, and later calls just update the text.
		if (bOffsetSet == false)
		{
			baseOffset = ButtonsRoot.transform.localPosition;
			Vector3 offset = baseOffset;
			offset.y -= 20;
			ButtonsRoot.transform.localPosition = offset;
			bOffsetSet = true;
		}
		YouOwnLabel.SetActiveRecursively(true);
		// "N0" with the invariant culture groups thousands with commas, e.g. 12345 becomes
		// "12,345".
		YouOwnLabel.GetComponent<UILabel>().text = "You own: " +  nCount.ToString("N0", CultureInfo.InvariantCulture);
	}
	public void AssignCanPurchase(StoreInfo.NonCurrencyItem item, bool canPurchase)
	{
		// The colour is reset first so a crystal colour from a previous assignment doesn't carry
		// over to a gold item.
		PriceLabel.GetComponent<UILabel>().color = Color.white;
		if (canPurchase && item != null)
		{
			PriceTag_Crystals.SetActiveRecursively(item.costUnit == StoreInfo.CurrencyType.Crystals);
			PriceTag_Gold.SetActiveRecursively(item.costUnit == StoreInfo.CurrencyType.Gold);
	
			PriceLabel.GetComponent<UILabel>().text = item.cost.ToString("N0", CultureInfo.InvariantCulture);
			if (item.costUnit == StoreInfo.CurrencyType.Crystals)
				PriceLabel.GetComponent<UILabel>().color = crystalColor;
		}
		else
		{
			PriceTag_Crystals.SetActiveRecursively(false);
			PriceTag_Gold.SetActiveRecursively(false);
		}
		if (bOffsetSet)
		{
			ButtonsRoot.transform.localPosition = baseOffset;
			bOffsetSet = false;
		}
		NewTag.active = false;
		PriceLabel.SetActiveRecursively(canPurchase);
		// The buttons appear only when the item can be bought and its lockedLevel is at most the
		// highest completed story level.
		ButtonsRoot.SetActiveRecursively(canPurchase && item.lockedLevel <= MapScreen.GetMaxCompletedStoryLevel());
	}
	public void Assign(StoreInfo.NonCurrencyItem item, bool showActive, bool isActive, int index, bool canPurchase)
	{
		// AssignCanPurchase clears NewTag, so the tag is decided again at the end, after the lock.
		nItemIndex = index;
		title = item.itemName;
		description = item.description;
		AssignSprite(item.sprite);
		ItemSprite.SetActiveRecursively(true);
		AssignActive(showActive, isActive);
		AssignCanPurchase (item, canPurchase);

		// bannerDescription must be non-null, since its Length is read.
		if(item.bannerDescription.Length > 0)
		{
			ShowBanner(item.bannerDescription);
		}
		Lock.active = item.lockedLevel > MapScreen.GetMaxCompletedStoryLevel();
		// The new tag shows only for items flagged new that have neither the active box offered
		// nor active status.
		NewTag.active = item.NewItem && !showActive && !isActive;
	}

	public void Assign(StoreInfo.NonCurrencyItem item, int playerOwnsCount, bool showActive, bool isActive, int index, bool canPurchase) 
	{
		// Quantities above 999 are shown in thousands with integer division: 2500 gives "x2k",
		// dropping the 500. A quantity of 1 shows no badge.
		if (item.quantity > 1)
		{
			CountBackground.SetActiveRecursively(true);
			CountLabel.SetActiveRecursively(true);
			if (item.quantity > 999)
			{
				int kilos = item.quantity / 1000;
				CountLabel.GetComponent<UILabel>().text = "x" + kilos + "k";
			}
			else
			{
				CountLabel.GetComponent<UILabel>().text = "x" + item.quantity;
			}
		}
		// Owning none forces both active boxes off.
		if (playerOwnsCount == 0)
		{
			showActive = false;
			isActive = false;
		}
		Assign(item, showActive, isActive, index, canPurchase);
		// A negative count skips the "You own" line. This runs after Assign because Assign's
		// AssignCanPurchase moves the button row back, and AssignOwnCount then shifts it down
		// again.
		if (playerOwnsCount >= 0) AssignOwnCount(playerOwnsCount);
	}

	public void Assign(StoreInfo.CurrencyItem item, int index)
	{
		PriceLabel.GetComponent<UILabel>().color = Color.white;
		if (item.quantity > 1)
		{
			CountBackground.SetActiveRecursively(true);
			CountLabel.SetActiveRecursively(true);
			if (item.quantity > 999)
			{
				// The badge text comes from a fixed table keyed by quantity, e.g. 2500 shows
				// "x500". A quantity not listed leaves the label text as it was.
				switch (item.quantity)
				{
				case 1000:	CountLabel.GetComponent<UILabel>().text = "x200";	break;
				case 2500:	CountLabel.GetComponent<UILabel>().text = "x500";	break;
				case 5500:	CountLabel.GetComponent<UILabel>().text = "x1k";	break;
				case 8500:	CountLabel.GetComponent<UILabel>().text = "x3k";	break;
				}
			}
			else
			{
				switch (item.quantity)
				{
				case 30:	CountLabel.GetComponent<UILabel>().text = "x20";	break;
				case 75:	CountLabel.GetComponent<UILabel>().text = "x50";	break;
				case 165:	CountLabel.GetComponent<UILabel>().text = "x100";	break;
				case 250:	CountLabel.GetComponent<UILabel>().text = "x300";	break;
				}
			}
		}

		nItemIndex = index;
		title = item.itemName;
		description = item.description;
		AssignSprite(item.sprite);
		ItemSprite.SetActiveRecursively(true);
		
		// A price appears only when costDollars is positive. In the Google build, the colour and
		// currency tags are skipped here, and SetPriceLabel shows the blank tag instead.
		if (item.costDollars > 0)
		{
			SetPriceLabel (item.costDollars);
			if (!_Globals.isGoogleBuild)
			{
				PriceLabel.GetComponent<UILabel>().color = item.currencyType == StoreInfo.CurrencyType.Crystals ? crystalColor : Color.white;
				PriceTag_Crystals.SetActiveRecursively(item.currencyType == StoreInfo.CurrencyType.Crystals);
				PriceTag_Gold.SetActiveRecursively(item.currencyType == StoreInfo.CurrencyType.Gold);
			}
		}

		if (bOffsetSet)
		{
			ButtonsRoot.transform.localPosition = baseOffset;
			bOffsetSet = false;
		}
		// Unlike the non-currency path, there is no purchase check here: the buttons depend only
		// on the lock level.
		ButtonsRoot.SetActiveRecursively(item.lockedLevel <= MapScreen.GetMaxCompletedStoryLevel());

		if(item.bannerDescription.Length > 0)
		{
			ShowBanner(item.bannerDescription);
		}
    }

	public void ShowBanner(string displayString)
	{
		BannerBgrd.active = true;
		BannerLabel.active = true;
		BannerLabel.GetComponent<UILabel>().text = displayString;
	}

	/// <summary>
	/// Outside the Google build, the cost is shown as a formatted number. In it, a fixed table maps
	/// the cost to the shown text with the blank tag, e.g. 8 shows "RMB:4". An unlisted cost leaves
	/// the text unchanged, but the label is still shown.
	/// </summary>
	public void SetPriceLabel(int nCost)
	{
		if (!_Globals.isGoogleBuild)
			PriceLabel.GetComponent<UILabel>().text = nCost.ToString("N0", CultureInfo.InvariantCulture);
		else
			switch (nCost)
			{
			case 5:		PriceTag_Blank.SetActiveRecursively(true);  PriceLabel.GetComponent<UILabel>().text = "RMB:2";		break;
			case 8:		PriceTag_Blank.SetActiveRecursively(true);  PriceLabel.GetComponent<UILabel>().text = "RMB:4";		break;
			case 16:	PriceTag_Blank.SetActiveRecursively(true);  PriceLabel.GetComponent<UILabel>().text = "RMB:6";		break;
			case 25:	PriceTag_Blank.SetActiveRecursively(true);  PriceLabel.GetComponent<UILabel>().text = "RMB:12";		break;
			}
		PriceLabel.SetActiveRecursively(true);
	}

	public void SetPriceLabel(string displayString)
	{
		PriceTag_Blank.SetActiveRecursively(true);
		PriceLabel.GetComponent<UILabel>().text = displayString;
		PriceLabel.SetActiveRecursively(true);
	}

	public void HidePriceLabel()
	{
 		PriceTag_Blank.SetActiveRecursively(false);
 		PriceLabel.SetActiveRecursively(false);
	}

	public void DeactivateHighlight()
	{
		Highlight.SetActiveRecursively(false);
	}
	
	int nItemIndex;
	public string title;
	public string description;
	/// <summary>
	/// The slot is selected and highlighted before the purchase request, so StoreManager sees this
	/// slot as selected when ItemPurchase runs with the stored index.
	/// </summary>
	void ButtonPress()
	{
		Debug.Log(nItemIndex);
		SlotBackgroundPress();
		StoreManager.GetComponent<StoreManager>().ItemPurchase(nItemIndex);
	}
	void SlotBackgroundPress()
	{
		StoreManager.GetComponent<StoreManager>().ItemSelected(gameObject);
		Highlight.SetActiveRecursively(true);
	}	
	void SlotActivePress()
	{
		StoreManager.GetComponent<StoreManager>().ItemActivated(nItemIndex);
	}
}
