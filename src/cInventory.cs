/*
 * Runs the inventory screen: it shows the player's owned items as icons and lets one be picked to
 * use (during a game) or sell (in the store). It also runs a delivery menu where a gem buys an
 * item. Enable opens or closes the screen and calls FillInventory, which rebuilds mItem from
 * cPlayer.Instance.mInventory. The button slot indexes then index into mItem. The flags mbItem and
 * mbDeliveryMenu track which sub-panel is open. SelectItemForDelivery stores mDeliveryItem,
 * DeliverItem takes the gem, and ItemArrives adds mDeliveryItem to the player, so that field must
 * still be set when ItemArrives runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;

public class cInventory : MonoBehaviour
{
	public static cInventory Instance;		// This is a singleton

	public TextMeshProUGUI	mHeaderText;	// The title of the screen

	private Animator mAnimator;
	/// <summary>
	/// Start hashes each animator trigger name once. The Appear hash also fires the delivery
	/// animation on mAmazonAnimator.
	/// </summary>
	private int mAppearHash;
	private int mDisappearHash;

	private int mItemAppearHash;
	private int mItemDisappearHash;

	private int mDeliveryAppearHash;
	private int mDeliveryDisappearHash;

	private int mDeliveryMenuAppearHash;
	private int mDeliveryMenuDisappearHash;

	public TextMeshProUGUI	mUseButtonText;

	public TextMeshProUGUI mDescriptionText;		// Text description of the highlighted item.

	public TextMeshProUGUI mDeliveryText;

	private int mItemIndex;							// The currently highlighted item.

	public bool mbActive;

	public Image[] mIcon;							// The images that display each item.

	private int[]	mInventory;						// The real store of the items.

	/// <summary>
	/// FillInventory rebuilds this with one entry per owned unit, in item-type order, and null in
	/// every slot past the last owned item.
	/// </summary>
	private cItem[] mItem;							// This mirrors cPlayer.mInventory, but we use it to ensure it's sorted by priority...
	public Button[] mItemButton;

	public Button mUseButton;
	public TextMeshProUGUI mItemName;
	public Image mItemIcon;
	private Image mInventoryButtonImage;

	private bool mbItem = false;
	private bool mbDeliveryButton = false;
	private bool mbDeliveryMenu = false;

	public Button mDeliverButton;
	public TextMeshProUGUI mDeliverText;

	/// <summary>
	/// Null means no delivery item has been picked yet, so the next SelectItemForDelivery plays the
	/// delivery appear animation.
	/// </summary>
	private cItem mDeliveryItem;

	public Animator mAmazonAnimator;

	public Button[] mDeliveryItemButton;		// Used to set whether they should be active

	public cDeliveryButton mDeliveryPotionButton;

	public GameObject mDeliveryButtonObj;

	public TextMeshProUGUI mItemNameText;

	private System.Collections.Generic.List<cItem> mHealthPotions;

	private void Awake()
	{
		Instance = this;
	}

	void Start ()
	{
		mAnimator = GetComponent<Animator>();
		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		mItemAppearHash = Animator.StringToHash("Item Appear");
		mItemDisappearHash = Animator.StringToHash("Item Disappear");
		mDeliveryAppearHash = Animator.StringToHash("Delivery Button Appear");
		mDeliveryDisappearHash = Animator.StringToHash("Delivery Button Disappear");
		mDeliveryMenuAppearHash = Animator.StringToHash("Delivery Menu Appear");
		mDeliveryMenuDisappearHash = Animator.StringToHash("Delivery Menu Disappear");

		mInventory = new int[cPlayer.Instance.mInventory.Length];
		// There is one slot per icon, so FillInventory needs the total owned item count to stay
		// within mIcon.Length.
		mItem = new cItem[mIcon.Length];
		// -1 means no item is highlighted.
		mItemIndex = -1;

		cText.Instance.SetString(mHeaderText, cText.Instance.Translate("uiInventory"));
		cText.Instance.SetString(mUseButtonText, cText.Instance.Translate("uiUse"));
		cText.Instance.SetString(mDeliverText, cText.Instance.Translate("uiBuy"));
		cText.Instance.SetString(mDeliveryText, cText.Instance.Translate("amazonSafia"));

		// Add the healthpotions to a list.
		mHealthPotions = new System.Collections.Generic.List<cItem>();
		// The potions are listed in this order because ChooseHealthPotion takes the first one that
		// heals enough.
		mHealthPotions.Add(cItemManager.Instance.mItem[(int)cItem.eType.healthVial]);
		mHealthPotions.Add(cItemManager.Instance.mItem[(int)cItem.eType.healthPotion]);
		mHealthPotions.Add(cItemManager.Instance.mItem[(int)cItem.eType.healthPotionLarge]);
		mHealthPotions.Add(cItemManager.Instance.mItem[(int)cItem.eType.healthPotionHuge]);
	}

	void Update ()
	{
	}

	public void  Enable( bool zbEnable )
	{
		Debug.Log("INV: Toggle");

		// We only do stuff if this is a change in state!
		if (zbEnable == mbActive)
		{
			return;
		}

		cAudio.Instance.PlayClip(cAudio.eSound.inventory);

		mbActive = zbEnable;

		if (mbActive)
		{
			mAnimator.SetTrigger(mAppearHash);
			FillInventory();
			mItemIndex = -1;

			if (cGame.Instance != null)
			{
				cBoard.Instance.GreyOutGlyphs(true);
				cText.Instance.SetString(mUseButtonText, cText.Instance.Translate("uiUse"));
				cGame.Instance.EnableHUD(false);

				// The delivery button shows only if delivery is unlocked, at least one gem is left
				// and the pack has room. With 0 gems it stays hidden.
				if ((cPlayer.Instance.mLevel >= cConstants.UnlockDelivery) && (cPlayer.Instance.mGems != 0) && (cPlayer.Instance.mNumItems < cPlayer.Instance.mPackSize))
				{
					mDeliveryButtonObj.SetActive(true);
				}
				else
				{
					mDeliveryButtonObj.SetActive(false);
				}
			}
			else if (cStore.Instance != null)
			{
				cStore.Instance.Cancel();
				cStore.Instance.mbInventory = true;
			}

			if (cObvitixButton.Instance != null)
			{
				cObvitixButton.Instance.Disappear(true);
			}

			// Outside a game the delivery button is hidden, including in the store.
			if (cGame.Instance == null)
			{
				mDeliveryButtonObj.SetActive(false);
			}
		}
		else
		{
			mAnimator.SetTrigger(mDisappearHash);

			if (cGame.Instance != null)
			{
				cBoard.Instance.GreyOutGlyphs(false);
				cGame.Instance.EnableHUD(true);
			}
			else if (cStore.Instance != null)
			{
				cStore.Instance.mbInventory = false;
			}

			cTouch.Instance.Reset();
		}
	}

	public void SelectItem( int zItem )
	{
		// zItem is a slot index. FillInventory makes empty-slot buttons non-interactable, so the
		// slot should hold an item.
		mItemIndex = zItem;
		cText.Instance.SetString(mItemName,cText.Instance.Translate(mItem[mItemIndex].mName));
		cText.Instance.SetString(mDescriptionText,cText.Instance.Translate(mItem[mItemIndex].mDescription));
		cText.Instance.SetString(mUseButtonText, cText.Instance.Translate("uiUse"));
		mItemIcon.sprite = mItem[mItemIndex].mIcon;
		cAudio.Instance.PlayClip(cAudio.eSound.button);
		mAnimator.SetTrigger(mItemAppearHash);
		mbItem = true;

		if (cStore.Instance != null)
		{
			// This replaces the "uiUse" label set above. The sell price is half the gold cost with
			// integer division, so a cost of 75 shows 37.
			cText.Instance.SetString(mUseButtonText, cText.Instance.Translate("uiSell") + "\n" + (mItem[mItemIndex].mGoldCost/2));
		}
	}

	public void SelectItemForDelivery( cItem.eType zType )
	{
		// Only the first pick plays the appear animation. Later picks just swap the item shown.
		if (mDeliveryItem == null)
		{
			cAudio.Instance.PlayClip(cAudio.eSound.menuInSmall);
			mAnimator.SetTrigger(mDeliveryAppearHash);
		}

		cAudio.Instance.PlayClip(cAudio.eSound.button);
		mDeliveryItem = cItemManager.Instance.mItem[(int)zType];
		cText.Instance.SetString(mItemName,cText.Instance.Translate(mDeliveryItem.mName));
		cText.Instance.SetString(mDescriptionText,cText.Instance.Translate(mDeliveryItem.mDescription));
		mItemIcon.sprite = mDeliveryItem.mIcon;
		cText.Instance.SetString(mItemNameText, cText.Instance.Translate(mDeliveryItem.mName));

		mDeliverButton.interactable = true;
	}

	/// <summary>
	/// Closes the innermost open panel: the item detail first, then the delivery menu, and
	/// otherwise the whole screen.
	/// </summary>
	public void CancelItem()
	{
		if (mbItem)
		{
			Debug.Log("INV: Cancelling Item");
			mItemIndex = -1;
			mAnimator.SetTrigger(mItemDisappearHash);
			mbItem = false;
		}
		else if (mbDeliveryMenu)
		{
			if (mDeliveryItem != null)
			{
				mAnimator.SetTrigger(mDeliveryDisappearHash);
				mDeliveryItem = null;
			}

			mAnimator.SetTrigger(mDeliveryMenuDisappearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
			mbDeliveryMenu = false;
		}
		else
		{
			// Do the close inventory!
			Enable(false);
		}
	}

	public void UseItem()
	{
		// This needs mItemIndex set by SelectItem. At -1 the array index throws.
		cItem.eType lType = mItem[mItemIndex].mType;

		mAnimator.SetTrigger(mItemDisappearHash);
		// The count is lowered in both modes. In a game, cItemManager then applies the item. In
		// the store, it is sold for half its cost and the inventory is saved.
		cPlayer.Instance.mInventory[(int)lType]--;
		cPlayer.Instance.mNumItems--;

		if (cGame.Instance != null)
		{
			cItemManager.Instance.UseItem(lType);
		}
		else if (cStore.Instance != null)
		{
			cPlayer.Instance.AddGold(mItem[mItemIndex].mGoldCost / 2);
			cPlayer.Instance.SavePlayerInventory();
			cStore.Instance.UpdateButtons();
		}

		mbItem = false;

		// Using or selling an item always closes the inventory.
		Enable(false);
	}

	public void DeliverItem()
	{
		// Remove the gem from the player.
		mAmazonAnimator.SetTrigger(mAppearHash);
		// The gem is spent here, but the item is only added later in ItemArrives.
		cPlayer.Instance.mGems--;
		cAudio.Instance.PlayClip(cAudio.eSound.gems);
		mDeliverButton.interactable = false;
	}

	public void ItemArrives()
	{
		cAudio.Instance.PlayClip(cAudio.eSound.materialGet);
		cPlayer.Instance.AddItem(mDeliveryItem.mType);
		cPlayer.Instance.SavePlayerInventory();
		FillInventory();

		// Buying is re-enabled only if another gem and pack space remain. Otherwise the delivery
		// button is hidden.
		if ((cPlayer.Instance.mGems > 0) && (cPlayer.Instance.mNumItems < cPlayer.Instance.mPackSize))
		{
			mDeliverButton.interactable = true;
		}
		else
		{
			// Hide the delivery button.
			mAnimator.SetTrigger(mDeliveryDisappearHash);
			mDeliveryButtonObj.SetActive(false);
		}

		// Analytics!
		string customEventName = "PurchaseItem";
		System.Collections.Generic.Dictionary<string,object> parameters = new System.Collections.Generic.Dictionary<string, object>();
		parameters.Add("Item", mDeliveryItem.mName);
		parameters.Add("Delivery", false);
		Analytics.CustomEvent(customEventName,parameters);
	}

	private void FillInventory()
	{
		int i = 0;
		int j;

		// Every slot is cleared first, so slots past the item count read as null.
		for (j = 0; j < mItem.Length; j ++)
		{
			mItem[j] = null;
		}

		// Count the total number of items in there.
		for (j = 0; j < cPlayer.Instance.mInventory.Length; j ++)
		{
			int k;
			// Each item type is repeated once per unit owned. For example, counts {2,0,1} give
			// [type0, type0, type2, null, ...].
			for (k = 0; k < cPlayer.Instance.mInventory[j]; k++)
			{
				mItem[i] = cItemManager.Instance.mItem[j];
				i++;
			}
		}

		for (j = 0; j < mItem.Length; j++)
		{
			if (mItem[j] != null)
			{
				mIcon[j].sprite = mItem[j].mIcon;
				mIcon[j].gameObject.SetActive(true);
				mItemButton[j].interactable = true;
				mItemButton[j].gameObject.SetActive(true);
			}
			else if (j < cPlayer.Instance.mPackSize)
			{
				mIcon[j].gameObject.SetActive(false);
				mItemButton[j].interactable = false;
				mItemButton[j].gameObject.SetActive(true);
			}
			else
			{
				mItemButton[j].gameObject.SetActive(false);
			}
		}

		// Delivery item buttons work only while the pack has room.
		if (cPlayer.Instance.mNumItems < cPlayer.Instance.mPackSize)
		{
			foreach (Button button in mDeliveryItemButton)
			{
				button.interactable = true;
			}
		}
		else
		{
			foreach (Button button in mDeliveryItemButton)
			{
				button.interactable = false;
			}
		}

		// CanDeliver is false outside a game, so the buy button is hidden in the store.
		if (!CanDeliver())
		{
			mDeliverButton.gameObject.SetActive(false);
		}
		else
		{
			mDeliverButton.gameObject.SetActive(true);
		}
	}

	public void Delivery()
	{
		// Ignored while the item detail or the delivery menu is already open.
		if (!mbDeliveryMenu && !mbItem)
		{
			mAnimator.SetTrigger(mDeliveryMenuAppearHash);
			cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
			mbDeliveryMenu = true;

			ChooseHealthPotion();
		}
	}

	public void SelectDeliveryItem( cItem.eType zItem )
	{

	}

	private bool CanDeliver()
	{

		if (cGame.Instance != null)
		{
			if ((cPlayer.Instance.mNumItems < cPlayer.Instance.mPackSize)&&(cPlayer.Instance.mGems > 0)&&(cPlayer.Instance.mLevel >= cConstants.UnlockDelivery))
			{
				return true;
			}
		}
		return false;
	}

	private void ChooseHealthPotion()
	{
		// We choose the smallest health potion that heals more than the minimum share of the character's health.

		float lMinStrength = cPlayer.Instance.mDude.mMaxHealth * cConstants.MinHealthPotionStrength;

		foreach (cItem lItem in mHealthPotions)
		{
			cAttack lAttack = lItem.mAttackObj.GetComponent<cAttack>();
			// The test is strictly greater. If no potion passes, the delivery button keeps
			// whatever item it had before.
			if (lAttack.mHeal > lMinStrength)
			{
				// This one shall do.
				mDeliveryPotionButton.SetItem(lItem);
				break;
			}
		}
	}

}
