/*
 * Runs the in-game shop screen. Start builds one button for each regular and premium item,
 * restores the saved scroll position and sets up the bag-of-holding panel. SelectItem fills the
 * info panel and records the chosen item in mCurrentItem. Buy then acts on that item: it either
 * spends gold or gems locally or hands the purchase to Purchaser. UpdateButtons refreshes costs,
 * sold banners and the buy button after each change. Each frame, Update queues first-visit
 * tutorials, blocks the obvitix button while a panel is open and refreshes the bag-of-holding fill
 * and countdown from cPlayer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class cStore : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other scripts can reach the active shop; a later shop instance overwrites
	/// it.
	/// </summary>
	public static cStore		Instance;

    public ScrollRect           mScrollRect;

    public RectTransform		mBackgroundTransform;
	public RectTransform		mItemMenuBase;
	public RectTransform		mPremiumMenuBase;

    private float               mClosestDist;
    private int                 mClosestIndex;

    public TextMeshProUGUI[] mTabText;

    private List<cShopButton>   mItemButtonList;
	private List<cShopButton>	mPremiumButtonList;
	/// <summary>
	/// Holds every button from both lists in creation order (16 regular, then 13 premium), so
	/// UpdateButtons can walk them all in one pass.
	/// </summary>
	private List<cShopButton>	mAllButtons;

	public GameObject			mItemButtonObj;
	public GameObject           mPurchaseCraftingGoodsObj;

	private Transform			mCanvas;

	public Animator				mInfoAnimator;
	private int					mAppearHash;
	private int					mDisappearHash;

	public TextMeshProUGUI		mItemName;
	public TextMeshProUGUI		mItemInfo;
	/// <summary>
	/// The item last chosen in SelectItem; Buy and UpdateButtons read it, so Buy relies on
	/// SelectItem having run first.
	/// </summary>
	private cItem				mCurrentItem;
	public Button				mBuyButton;
	public Button				mCancelButton;
	private TextMeshProUGUI		mBuyText;
	private TextMeshProUGUI		mCancelText;

	public TextMeshProUGUI		mCostText;
	public Image				mItemIcon;
	public Image				mCurrencyIcon;

	/// <summary>
	/// Set true in Start so that Update queues the shop tutorials at most once per shop instance.
	/// </summary>
	private bool				mbFirstShop;
	/// <summary>
	/// True while the info panel is shown; SelectItem sets it, Buy and Cancel clear it, and Update
	/// reads it to block the obvitix button.
	/// </summary>
	public bool					mbItemInfo;
    /// <summary>
    /// When true, SelectItem closes the inventory, and Update keeps the obvitix button blocked.
    /// </summary>
    public bool                 mbInventory;

    public Image[]              mResourceIcon;
    public TextMeshProUGUI[]    mResourceText;
    public GameObject           mResourceContainerObj;

    public cTapTip              mTipLoyaltyCard;
    public cTapTip              mTipAlchemist;
    public cTapTip              mTipMana;

    private cShopButton         mStarterPackShopButton;
	/// <summary>
	/// Set after the first coin doubler or loyalty card attempt shows the starter-pack upsell; it
	/// is never cleared in this class, so later attempts in this shop go straight to Purchaser.
	/// </summary>
	private bool				mbUpsellStarterPack;

	public GameObject			mBagOfHoldingObj;
	/// <summary>
	/// True only when the player's level has unlocked the bag of holding; Update uses it once to
	/// queue its tutorials and then clears it.
	/// </summary>
	private	bool				mbBagOfHolding;
	public Animator				mBagOfHoldingAnimator;
	public Image				mBOHIcon;
	public TextMeshProUGUI		mBOHText;
	public TextMeshProUGUI		mBOHTimerText;
	public GameObject			mBOHLockObj;
	private int					mReadyHash;
	public Animator				mBOHAnimator;

	private void Awake()
	{
		Instance = this;

		// LoadScene does not stop this method, so the canvas lookup and hash setup below still run
		// on this frame.
		if (cPlayer.Instance == null)
		{
			SceneManager.LoadScene("_Bootstrap");
		}

		// Needs an object tagged "Canvas"; Buy parents spawned crafting-goods effects under it.
		mCanvas = GameObject.FindGameObjectWithTag("Canvas").transform;

		mAppearHash = Animator.StringToHash("Appear");
		mDisappearHash = Animator.StringToHash("Disappear");
		mReadyHash = Animator.StringToHash ("Ready");
	}

    // Use this for initialization
    private void Start ()
	{
        cText.Instance.SetString(mTabText[0], cText.Instance.Translate("storeItems"));
        cText.Instance.SetString(mTabText[1], cText.Instance.Translate("storePremium"));

		mBuyText = mBuyButton.GetComponentInChildren<TextMeshProUGUI>();
		cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiÎBuy"));
		mCancelText = mCancelButton.GetComponentInChildren<TextMeshProUGUI>();
		cText.Instance.SetString(mCancelText, cText.Instance.Translate("uiCancel"));

		mTipLoyaltyCard.mName = cText.Instance.Translate ("descriptionLoyaltyCard");
		mTipAlchemist.mName = cText.Instance.Translate ("descriptionCoinDoubler");
        mTipMana.mName = cText.Instance.Translate("tipResourceMana");

        // Buttons are built before the redirect flags are handled. Each To* method only clears its
        // player flag, and only the first set flag is cleared, checked in the order gems, gold,
        // materials.
        CreateButtons();
		if (cPlayer.Instance.mbToGems)
		{
			ToGems();
		}
		else if(cPlayer.Instance.mbToGold)
		{
			ToGold();
		}
		else if(cPlayer.Instance.mbToMaterials)
		{
			ToMaterials();
		}

		mbFirstShop = true;
		cAudio.Instance.SetInside(true);

        // Restores the scroll position saved under "shopPos"; with no saved value, 1 puts the
        // scroll view at its top.
        if (CloudPrefs.HasKey("shopPos"))
        {
            mScrollRect.verticalNormalizedPosition = CloudPrefs.GetFloat("shopPos");
        }
        else
        {
            mScrollRect.verticalNormalizedPosition = 1;
        }

		// Below the unlock level, the panel shows a localized "unlocked at level N" text and a
		// lock. Otherwise mbBagOfHolding is set so that Update can queue the bag tutorials.
		if (cPlayer.Instance.mLevel < cConstants.UnlockBagOfHolding)
		{
			string lockString = string.Format(cText.Instance.Translate("uiUnlockedAtLevel"), cConstants.UnlockBagOfHolding.ToString());
			cText.Instance.SetString(mBOHText, lockString);
			cText.Instance.SetString(mBOHTimerText, string.Empty);
			mBOHLockObj.SetActive(true);
		}
		else
		{
			cText.Instance.SetString(mBOHText, string.Empty);
			mbBagOfHolding = true;
		}
	}

	// Update is called once per frame
	private void Update ()
	{
		// At most one of these two branches runs per frame. The shop tutorials are queued first;
		// the bag-of-holding tutorials can only be queued on a later frame, once mbFirstShop is
		// false.
		if (!cTutorial.Instance.mbViewed[(int)cTutorial.eType.Shop01] && mbFirstShop)
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.Shop01);
			cTutorial.Instance.AddTutorial(cTutorial.eType.Shop02);
			cTutorial.Instance.AddTutorial(cTutorial.eType.Shop03);
			cTutorial.Instance.AddTutorial(cTutorial.eType.Shop04);
			mbFirstShop = false;
		}
		else if(!cTutorial.Instance.mbViewed[(int)cTutorial.eType.BagOfHolding02] && mbBagOfHolding)
		{
			cTutorial.Instance.AddTutorial(cTutorial.eType.BagOfHolding02);
			cTutorial.Instance.AddTutorial(cTutorial.eType.BagOfHolding03);
			mbBagOfHolding = false;
		}

		// The obvitix button stays blocked while the item panel, the inventory or the bag of
		// holding is open.
		if (mbItemInfo || mbInventory || cBagOfHolding.Instance.mbActive)
		{
			cObvitixButton.Instance.mbBlocked = true;
		}
		else
		{
			cObvitixButton.Instance.mbBlocked = false;
		}

		// The timer display only runs from the unlock level upward; below it, the lock text set in
		// Start stays in place.
		if (cPlayer.Instance.mLevel >= cConstants.UnlockBagOfHolding)
		{
			cPlayer.Instance.UpdateBOHTime ();

			// A ratio of 1 or more counts as ready, which clears the countdown and sets the
			// animator's Ready flag.
			mBOHIcon.fillAmount = cPlayer.Instance.mBOHRatio;

			if (cPlayer.Instance.mBOHRatio >= 1f)
			{
				cText.Instance.SetString (mBOHTimerText, string.Empty);
				mBOHAnimator.SetBool (mReadyHash, true);
			}
			else
			{
				// Remaining seconds are BOHTime minus mTimeToBOH. For example, 3725 seconds left
				// shows as "1:02:05". Hours are not padded, and TimeSpan.Hours drops whole days.
				TimeSpan t = TimeSpan.FromSeconds (cConstants.BOHTime - cPlayer.Instance.mTimeToBOH);
				string tString = string.Format("{0}:{1}:{2}", 
					t.Hours, 
					t.Minutes.ToString("D2"),
					t.Seconds.ToString("D2"));
				
				cText.Instance.SetString (mBOHTimerText, tString);
				mBOHAnimator.SetBool (mReadyHash, false);
			}
		}
    }
	
	private void FixedUpdate ()
	{
	}

	/// <summary>
	/// Only clears the player's redirect flag; no tab or scroll change happens here.
	/// </summary>
	public void ToGems()
	{
		cPlayer.Instance.mbToGems = false;
	}
	
	public void ToGold()
	{
		cPlayer.Instance.mbToGold = false;
	}

	public void ToMaterials()
	{
		cPlayer.Instance.mbToMaterials = false;
	}

	/// <summary>
	/// Instantiates 16 regular buttons and then 13 premium buttons from the same prefab. It indexes
	/// mItem and mPremiumItem directly, so those arrays need at least that many entries. A premium
	/// button's loop index equals its ePremiumType value.
	/// </summary>
	private void CreateButtons()
	{
		mAllButtons = new List<cShopButton>();

		mItemButtonList = new List<cShopButton>();
		for (int i = 0; i < 16; i++)
		{
			GameObject item = Instantiate(mItemButtonObj) as GameObject;
			item.transform.SetParent(mItemMenuBase, false);
			cShopButton shopButton = item.GetComponent<cShopButton>();
			
			cItem shopItem = cItemManager.Instance.mItem[i];
			shopButton.SetItem(shopItem);
			
			mItemButtonList.Add(shopButton);
			mAllButtons.Add(shopButton);
		}

		mPremiumButtonList = new List<cShopButton>();
		for (int i = 0; i < 13; i++)
		{
			GameObject item = Instantiate(mItemButtonObj) as GameObject;
			item.transform.SetParent(mPremiumMenuBase, false);
			cShopButton shopButton = item.GetComponent<cShopButton>();

			cItem shopItem = cItemManager.Instance.mPremiumItem[i];
			shopButton.SetItem(shopItem);

			mPremiumButtonList.Add(shopButton);
			mAllButtons.Add(shopButton);

			if (i == (int)cItem.ePremiumType.starterPack)
			{
				mStarterPackShopButton = shopButton;
				// The starter-pack sale text appears while the player lacks the coin doubler or
				// the loyalty card, and only up to MaxStarterPackLevel.
				if (!(cPlayer.Instance.mbCoinDoubler && cPlayer.Instance.mbLoyaltyCard) && cPlayer.Instance.mLevel <= cConstants.MaxStarterPackLevel)
				{
					shopButton.SetSaleText(string.Format(cText.Instance.Translate("storeMaxLevel"), cConstants.MaxStarterPackLevel.ToString()));
				}
			}
			else if (i == (int)cItem.ePremiumType.patronPack)
			{
				if (!cPlayer.Instance.mbPatronMode)
				{
					shopButton.SetSaleText(cText.Instance.Translate("storeInfiniteMana"));
				}
			}
			else if (i == (int)cItem.ePremiumType.coinDoubler || i == (int)cItem.ePremiumType.loyaltyCard)
			{
				// The removes-ads text goes on the coin doubler and loyalty card buttons only
				// while the player owns neither of them.
				if (!(cPlayer.Instance.mbCoinDoubler || cPlayer.Instance.mbLoyaltyCard))
				{
					shopButton.SetSaleText(cText.Instance.Translate("storeRemovesAds"));
				}
			}
		}

		// Runs once here so that cost colours and sold banners are right before the first frame.
		UpdateButtons();
	}

	/// <summary>
	/// Resets the buy button to an enabled "Buy" state, then lets the checks below override it. The
	/// text colour is not reset here; SelectItem resets it before calling this method.
	/// </summary>
	public void UpdateButtons()
	{
		mBuyButton.interactable = true;
		cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiBuy"));

		if (mCurrentItem != null)
		{
			// A bag upgrade counts as sold when its size is at most the current pack size and that
			// size is above 3. For example, pack 6 and item 6 gives sold, while a current pack of
			// 3 never triggers this check.
			if (mCurrentItem.mPackSize > 0 && mCurrentItem.mPackSize <= cPlayer.Instance.mPackSize && cPlayer.Instance.mPackSize > 3)
			{
				mBuyButton.interactable = false;
				cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiSold"));
				cText.Instance.SetTextColour(mBuyText, Color.red);
			}

			// Items whose mType equals numItemTypes take the premium path here, in SelectItem and
			// in Buy.
			if (mCurrentItem.mType == cItem.eType.numItemTypes)
			{
				if ((mCurrentItem.mPremiumType == cItem.ePremiumType.coinDoubler && cPlayer.Instance.mbCoinDoubler) ||
				    (mCurrentItem.mPremiumType == cItem.ePremiumType.loyaltyCard && cPlayer.Instance.mbLoyaltyCard) ||
				    (mCurrentItem.mPremiumType == cItem.ePremiumType.starterPack && (cPlayer.Instance.mbCoinDoubler && cPlayer.Instance.mbLoyaltyCard || cPlayer.Instance.mLevel > cConstants.MaxStarterPackLevel)) ||
				    (mCurrentItem.mPremiumType == cItem.ePremiumType.patronPack && cPlayer.Instance.mbPatronMode) ||
				    (mCurrentItem.mPremiumType == cItem.ePremiumType.starterPack && cPlayer.Instance.mLevel > cConstants.MaxStarterPackLevel))
				{
					mBuyButton.interactable = false;
					cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiSold"));
					cText.Instance.SetTextColour(mBuyText, Color.red);
				}
			}
			else if (cPlayer.Instance.mPackSize <= cPlayer.Instance.mNumItems && mCurrentItem.mPackSize == 0)
			{
				mBuyButton.interactable = false;
				cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiFull"));
				cText.Instance.SetTextColour(mBuyText, Color.red);
			}
		}

		// A cost turns red when either cost exceeds the balance. Negative costs, which are
		// rewards, never exceed it. Sold banners are only switched on here, never off.
		foreach (cShopButton shopButton in mAllButtons)
		{
			if (shopButton.mItem.mGoldCost > cPlayer.Instance.mGold || shopButton.mItem.mGemCost > cPlayer.Instance.mGems)
			{
				cText.Instance.SetTextColour(shopButton.mCost, Color.red);
			}
			else
			{
				cText.Instance.SetTextColour(shopButton.mCost, cText.Instance.mDefaultTextColour);
			}

			if (shopButton.mItem.mPremiumType == cItem.ePremiumType.coinDoubler && cPlayer.Instance.mbCoinDoubler)
			{
				shopButton.mSoldBanner.SetActive(true);
			}

			if (shopButton.mItem.mPremiumType == cItem.ePremiumType.loyaltyCard && cPlayer.Instance.mbLoyaltyCard)
			{
				shopButton.mSoldBanner.SetActive(true);
			}

			if (shopButton.mItem.mPremiumType == cItem.ePremiumType.starterPack && cPlayer.Instance.mbCoinDoubler && cPlayer.Instance.mbLoyaltyCard)
			{
				shopButton.mSoldBanner.SetActive(true);
			}

			if (shopButton.mItem.mPremiumType == cItem.ePremiumType.patronPack && cPlayer.Instance.mbPatronMode)
			{
				shopButton.mSoldBanner.SetActive(true);
			}

			// Only regular items show a quantity.
			if (shopButton.mItem.mType != cItem.eType.numItemTypes)
			{
				shopButton.UpdateQuantity();
			}
		}
	}

	/// <summary>
	/// Fills the info panel from the button's item, stores it as mCurrentItem and ends with
	/// UpdateButtons, which reapplies the buy-button state from that item.
	/// </summary>
	public void SelectItem(cShopButton zShopButton)
	{
		cItem item = zShopButton.mItem;
		cText.Instance.SetString(mItemName, cText.Instance.Translate(item.mName));
		string desc = cText.Instance.Translate (item.mDescription);
		// These four premium types also get the removes-ads line added to their description.
		if (item.mPremiumType == cItem.ePremiumType.coinDoubler ||
		    item.mPremiumType == cItem.ePremiumType.loyaltyCard ||
		    item.mPremiumType == cItem.ePremiumType.starterPack ||
		    item.mPremiumType == cItem.ePremiumType.patronPack)
		{
			desc += "\n" + cText.Instance.Translate ("storeRemovesAds");
		}
		cText.Instance.SetString (mItemInfo, desc);
		cText.Instance.SetTextColour(mBuyText, cText.Instance.mDefaultTextColour);
		mItemIcon.sprite = item.mIcon;

        // The appear animation, obvitix hide and sound play only when the panel is closed; picking
        // another item while it is open just replaces its contents.
        if (!mbItemInfo)
		{
			mInfoAnimator.SetTrigger(mAppearHash);
			mbItemInfo = true;
			cObvitixButton.Instance.Disappear(true);
			cAudio.Instance.PlayClip(cAudio.eSound.menuIn);
        }

		mCurrentItem = item;

		if (item.mType != cItem.eType.numItemTypes)
		{
			if (item.mPackSize > 0)
			{
				if (cPlayer.Instance.mPackSize >= item.mPackSize)
				{
					mBuyButton.interactable = false;
					cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiSold"));
				}
			}
			else if (cPlayer.Instance.mNumItems >= cPlayer.Instance.mPackSize)
			{
				mBuyButton.interactable = false;
				cText.Instance.SetString(mBuyText, cText.Instance.Translate("uiFull"));
				cText.Instance.SetTextColour(mBuyText, Color.red);
			}
			else
			{
				mBuyButton.interactable = true;
			}
			
			mCurrencyIcon.gameObject.SetActive(true);
			// Regular items show currency sprite 0, which DisplayItemResources labels as gold.
			// Premium items show sprite 1 only when their gem cost is positive; otherwise the
			// currency icon is hidden.
			mCurrencyIcon.sprite = cItemManager.Instance.mCurrencySprite[0];

			mResourceContainerObj.SetActive (false);
			mTipMana.gameObject.SetActive (false);
		}
		else
		{
			DisplayItemResources(item);
			if (item.mGemCost > 0)
			{
				mCurrencyIcon.gameObject.SetActive(true);
				mCurrencyIcon.sprite = cItemManager.Instance.mCurrencySprite[1];
			}
			else
			{
				mCurrencyIcon.gameObject.SetActive(false);
			}
		}
		
		cText.Instance.SetString (mCostText, zShopButton.mCostString);

		UpdateButtons();

        // Selecting an item while the inventory is open closes the inventory.
        if (mbInventory)
        {
            cInventory.Instance.Enable(false);
        }
	}

	/// <summary>
	/// Relies on CreateButtons having stored the starter-pack button.
	/// </summary>
	public void SelectStarterPack()
	{
		SelectItem (mStarterPackShopButton);
	}

	/// <summary>
	/// Checks run in this order: regular items by gold; then for premium items, a gold shortfall, a
	/// gem shortfall, material packs, gold packs, and finally store purchases through Purchaser.
	/// Whichever branch runs, the panel closes at the end.
	/// </summary>
	public void Buy()
	{
        GameObject obj = null;
        cPurchaseEffect purchaseEffect;
        if (mCurrentItem.mType != cItem.eType.numItemTypes)
        {
            // With too little gold, the method only opens the buy-gold requester; no balance
            // changes.
            if (cPlayer.Instance.mGold < mCurrentItem.mGoldCost)
            {
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGold);
            }
            else
            {
				cAudio.Instance.PlayClip (cAudio.eSound.gold);
				purchaseEffect = cMessageDisplay.Instance.PurchaseEffect (cPurchaseEffect.eType.item);
                purchaseEffect.SetInfo(cItemManager.Instance.mItem[(int)mCurrentItem.mType].mIcon, null, string.Empty, string.Empty, 0);
                purchaseEffect.mSFX = mCurrentItem.mAcquireSound;
                cPlayer.Instance.mGold -= mCurrentItem.mGoldCost;
                // A bag upgrade replaces the pack size instead of adding an item, and saves player
                // data instead of the inventory.
                if (mCurrentItem.mPackSize > 0)
                {
                    cPlayer.Instance.mPackSize = mCurrentItem.mPackSize;
                    cPlayer.Instance.SavePlayerData();
                }
                else
                {
                    cPlayer.Instance.AddItem(mCurrentItem.mType);
                    cPlayer.Instance.SavePlayerInventory();
                }

				string customEventName = "PurchaseItem";
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("Item", mCurrentItem.mName);
				parameters.Add("Delivery", false);
				Analytics.CustomEvent(customEventName, parameters);
            }
        }
        else if (cPlayer.Instance.mGold < mCurrentItem.mGoldCost)
        {
            cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGold);
        }
        else if (cPlayer.Instance.mGems < mCurrentItem.mGemCost)
        {
            cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.buyGems);
        }
        else if (mCurrentItem.mPremiumType == cItem.ePremiumType.materialPouch ||
                 mCurrentItem.mPremiumType == cItem.ePremiumType.materialSack ||
                 mCurrentItem.mPremiumType == cItem.ePremiumType.materialChest)
        {
            // Material packs spawn their own effect object, which gets parented to the canvas and
            // saved at the end of Buy.
            obj = Instantiate(mPurchaseCraftingGoodsObj) as GameObject;
            purchaseEffect = obj.GetComponent<cPurchaseEffect>();
            purchaseEffect.SetInfo(null, null, string.Empty, cText.Instance.Translate(mCurrentItem.mName) + " " + cText.Instance.Translate("uiGet"), mCurrentItem.mNumMaterials);
            purchaseEffect.mbCrafting = true;
            cPlayer.Instance.mGems -= mCurrentItem.mGemCost;
            cPlayer.Instance.mGold -= mCurrentItem.mGoldCost;

			string customEventName = "PurchaseItem";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("Item", mCurrentItem.mName);
			Analytics.CustomEvent(customEventName, parameters);
        }
		else if (mCurrentItem.mPremiumType == cItem.ePremiumType.goldPouch ||
			mCurrentItem.mPremiumType == cItem.ePremiumType.goldSack ||
			mCurrentItem.mPremiumType == cItem.ePremiumType.goldChest)
		{
			purchaseEffect = cMessageDisplay.Instance.PurchaseEffect (cPurchaseEffect.eType.resource);
			// Gold packs carry a negative gold cost, so subtracting it adds gold. A cost of -500
			// adds 500 gold and shows "+500".
			purchaseEffect.SetInfo(cItemManager.Instance.mPremiumItem[(int)mCurrentItem.mPremiumType].mIcon, cItemManager.Instance.mCurrencySprite[2], "+" + (-mCurrentItem.mGoldCost).ToString(), string.Empty, 0);
			purchaseEffect.mSFX = mCurrentItem.mAcquireSound;
			cPlayer.Instance.mGems -= mCurrentItem.mGemCost;
			cPlayer.Instance.mGold -= mCurrentItem.mGoldCost;
			cPlayer.Instance.SavePlayerInventory();

			string customEventName = "PurchaseItem";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("Item", mCurrentItem.mName);
			Analytics.CustomEvent(customEventName, parameters);
		}
        else if (mCurrentItem.mPremiumType == cItem.ePremiumType.coinDoubler)
        {
			// At or below MaxStarterPackLevel, the first attempt shows the starter-pack upsell
			// instead of buying; the next attempt buys.
			if (mbUpsellStarterPack || cPlayer.Instance.mLevel > cConstants.MaxStarterPackLevel)
			{
				Purchaser.Instance.Buy(Purchaser.eIAPType.alchemist);
			}
			else
			{
				cMessageDisplay.Instance.AddRequester(cMessageDisplay.eRequesterType.upsellStarter);
				mbUpsellStarterPack = true;;
			}
        }
		else if (mCurrentItem.mPremiumType == cItem.ePremiumType.loyaltyCard)
		{
			if (mbUpsellStarterPack || cPlayer.Instance.mLevel > cConstants.MaxStarterPackLevel)
			{
				Purchaser.Instance.Buy(Purchaser.eIAPType.loyaltyCard);
			}
			else
			{
				cMessageDisplay.Instance.AddRequester(cMessageDisplay.eRequesterType.upsellStarter);
				mbUpsellStarterPack = true;;
			}
		}
		else if(mCurrentItem.mPremiumType == cItem.ePremiumType.gemPouch)
		{
			Purchaser.Instance.Buy(Purchaser.eIAPType.gemPouch);
		}
		else if(mCurrentItem.mPremiumType == cItem.ePremiumType.gemSack)
		{
			Purchaser.Instance.Buy(Purchaser.eIAPType.gemSack);
		}
		else if(mCurrentItem.mPremiumType == cItem.ePremiumType.gemChest)
		{
			Purchaser.Instance.Buy(Purchaser.eIAPType.gemChest);
		}
		else if (mCurrentItem.mPremiumType == cItem.ePremiumType.starterPack)
		{
			Purchaser.Instance.Buy (Purchaser.eIAPType.starterPack);
		}
		else if (mCurrentItem.mPremiumType == cItem.ePremiumType.patronPack)
		{
			Purchaser.Instance.Buy (Purchaser.eIAPType.patronPack);
		}

        // Only the material-pack branch sets obj, so only that path parents the effect and saves
        // here.
        if (obj != null)
        {
            obj.transform.SetParent(mCanvas, false);
			cPlayer.Instance.SavePlayerData();
        }

		// Runs after every branch, including the requester branches, so the panel closes even when
		// nothing was bought.
		UpdateButtons();
		mInfoAnimator.SetTrigger(mDisappearHash);
		cObvitixButton.Instance.mbBlocked = false;
		cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
		mbItemInfo = false;
	}

	/// <summary>
	/// Does nothing if the panel is already closed. The obvitix button is unblocked by Update on
	/// the next frame.
	/// </summary>
	public void Cancel()
	{
		if (mbItemInfo)
		{
			mInfoAnimator.SetTrigger(mDisappearHash);
			mbItemInfo = false;
			cAudio.Instance.PlayClip(cAudio.eSound.menuOut);
		}
	}

    public void AddCraftingGoods()
    {
		// The integer Random.Range excludes its upper bound, so this drops materials 4 or 5 times.
		int num = UnityEngine.Random.Range (4,6);
		for (int i = 0; i < num; i++)
		{
			cItemManager.Instance.DropMaterials (null);
		}
    }

	private void DisplayInfo(cItem zItem)
	{
	}

    /// <summary>
    /// Fills the resource slots in the order gold, gems, materials, turning negative costs into
    /// gains. index packs the used slots from the front, and any remaining slots are hidden. For
    /// example, a gem cost of -50 with 10 materials fills slot 0 with "+50" and slot 1 with "+10".
    /// </summary>
    private void DisplayItemResources(cItem zItem)
    {
        int index = 0;
        bool active = false;
        if (zItem.mGoldCost < 0)
        {
            mResourceIcon[index].sprite = cItemManager.Instance.mCurrencySprite[0];
            cText.Instance.SetString(mResourceText[index], "+" + (-zItem.mGoldCost).ToString());
            cTapTip tap = mResourceIcon[index].GetComponent<cTapTip>();
            tap.mIcon = mResourceIcon[index].sprite;
            tap.mName = cText.Instance.Translate("tipResourceGold");
			// The slot's parent object is toggled, not the icon itself, so the icon and its text
			// show and hide together.
			mResourceIcon [index++].transform.parent.gameObject.SetActive (true);
            active = true;
        }
        if (zItem.mGemCost < 0)
        {
            mResourceIcon[index].sprite = cItemManager.Instance.mCurrencySprite[1];
            cText.Instance.SetString(mResourceText[index], "+" + (-zItem.mGemCost).ToString());
            cTapTip tap = mResourceIcon[index].GetComponent<cTapTip>();
            tap.mIcon = mResourceIcon[index].sprite;
            tap.mName = cText.Instance.Translate(tap.mName = "tipResourceGems");
			mResourceIcon [index++].transform.parent.gameObject.SetActive (true);
            active = true;
        }
        if (zItem.mNumMaterials > 0)
        {
            mResourceIcon[index].sprite = cItemManager.Instance.mCurrencySprite[7];
            cText.Instance.SetString(mResourceText[index], "+" + zItem.mNumMaterials.ToString());
            cTapTip tap = mResourceIcon[index].GetComponent<cTapTip>();
            tap.mIcon = mResourceIcon[index].sprite;
            tap.mName = cText.Instance.Translate(tap.mName = "tipResourceMaterials");
			mResourceIcon [index++].transform.parent.gameObject.SetActive (true);
            active = true;
        }

        // Hides each slot past the last one filled, so slots from a previously shown item do not
        // linger.
        for (int i = index; i < mResourceIcon.Length; i++)
        {
			mResourceIcon [i].transform.parent.gameObject.SetActive (false);
        }

		// Starter and patron packs show the loyalty card and alchemist tips, and the patron pack
		// also shows the mana tip. These tips alone are enough to show the container.
		if (zItem.mPremiumType == cItem.ePremiumType.starterPack || zItem.mPremiumType == cItem.ePremiumType.patronPack)
		{
			mTipLoyaltyCard.gameObject.SetActive(true);
			mTipAlchemist.gameObject.SetActive(true);

			if (zItem.mPremiumType == cItem.ePremiumType.patronPack)
			{
				mTipMana.gameObject.SetActive (true);
			}
			else
			{
				mTipMana.gameObject.SetActive (false);
			}
			active = true;
		}
		else
		{
			mTipLoyaltyCard.gameObject.SetActive(false);
			mTipAlchemist.gameObject.SetActive(false);
			mTipMana.gameObject.SetActive (false);
		}

        mResourceContainerObj.SetActive(active);
    }

}
