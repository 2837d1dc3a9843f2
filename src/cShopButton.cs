/*
 * Shows one store slot and routes taps to the store. SetItem fills the icon, name, price, sold
 * banner, border and bonus text from an item. Non-gear slots choose between real-money, gold and
 * gem pricing, while gear gets gold pricing plus an owned-count badge. SetGear changes only the
 * icon and name. Buy and Select both hand this button to cStore, Buy only when an item is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cShopButton : MonoBehaviour
{
	public Image mIcon;
	public TextMeshProUGUI mName;
	public Text mDescription;
	public TextMeshProUGUI mCost;
	public Image mCostIcon;
	public TextMeshProUGUI mContentText;
	public cItem mItem;
	public int mIndex;
	public int mGems;
	public int mGold;
	public Button mBuyButton;
	public GameObject mSoldBanner;
	public Image mPremiumBorderCash;
	public Image mPremiumBorderGems;
	public GameObject mSaleIcon;
	public TextMeshProUGUI mSaleText;
	private TextMeshProUGUI mSoldText;
	public string mCostString;
	public GameObject mPackIcon;
	public TextMeshProUGUI mQuantityText;

	void Awake()
	{
		// Takes the first Button on this object or its children, replacing any assigned in the
		// inspector.
		mBuyButton = GetComponentInChildren<Button>();
	}

	void Start()
	{
		// Includes inactive children, so the text is found even while the banner is hidden.
		mSoldText = mSoldBanner.GetComponentInChildren<TextMeshProUGUI>(true);
		cText.Instance.SetString( mSoldText, cText.Instance.Translate("uiSold") );
	}

	void Update ()
	{
	
	}

	public void SetItem( cItem zItem )
	{
		mItem = zItem;

		mIcon.sprite = zItem.mIcon;
		cText.Instance.SetString( mName, cText.Instance.Translate(zItem.mName) );

		// An item type equal to numItemTypes marks a non-gear slot; every other type takes the
		// gear branch.
		if( zItem.mType == cItem.eType.numItemTypes )
		{
			// Gear upgrade slot
			mSoldBanner.SetActive( false );
			mPackIcon.SetActive( false );

			if( zItem.mbPremium == true )
			{
				// Real-money items show a price string from Purchaser instead of a currency icon.
				mCostIcon.enabled = false;
				if( zItem.mPremiumType == cItem.ePremiumType.coinDoubler )
				{
					if( cPlayer.Instance.mbCoinDoubler == false )
					{
						mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.alchemist );
						cText.Instance.SetString( mCost, mCostString );
					}
					else
					{
						cText.Instance.SetString( mCost, string.Empty );
						mSoldBanner.SetActive( true );
					}
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.loyaltyCard )
				{
					if( cPlayer.Instance.mbLoyaltyCard == false )
					{
						mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.loyaltyCard );
						cText.Instance.SetString( mCost, mCostString );
					}
					else
					{
						cText.Instance.SetString( mCost, string.Empty);
						mSoldBanner.SetActive( true );
					}
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.starterPack )
				{
					// The starter pack stays on sale while either the loyalty card or the coin
					// doubler is missing; once both are owned the price is blanked but the sold
					// banner stays hidden.
					if( cPlayer.Instance.mbLoyaltyCard == false || cPlayer.Instance.mbCoinDoubler == false )
					{
						mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.starterPack );
						cText.Instance.SetString( mCost, mCostString );
					}
					else
					{
						cText.Instance.SetString( mCost, string.Empty );
						mSoldBanner.SetActive( false );
					}
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.patronPack )
				{
					// Patron mode owners likewise get a blank price without the sold banner.
					if( cPlayer.Instance.mbPatronMode == false )
					{
						mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.patronPack );
						cText.Instance.SetString( mCost, mCostString );
					}
					else
					{
						cText.Instance.SetString( mCost, string.Empty );
						mSoldBanner.SetActive( false );
					}
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.gemPouch  )
				{
					// Gem bundles show a price regardless of what the player owns.
					mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.gemPouch );
					cText.Instance.SetString( mCost, mCostString );
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.gemSack )
				{
					mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.gemSack );
					cText.Instance.SetString( mCost, mCostString );
				}
				else if( zItem.mPremiumType == cItem.ePremiumType.gemChest )
				{
					mCostString = Purchaser.Instance.GetCost( Purchaser.eIAPType.gemChest );
					cText.Instance.SetString( mCost, mCostString );
				}

				mPremiumBorderCash.enabled = true;
				mPremiumBorderGems.enabled = false;
			}
			else if( zItem.mGoldCost > 0 )
			{
				mCostString = zItem.mGoldCost.ToString();
				cText.Instance.SetString( mCost, mCostString );
				mCostIcon.sprite = cItemManager.Instance.mCurrencySprite[0];
			}
			else
			{
				mCostString = zItem.mGemCost.ToString();
				cText.Instance.SetString( mCost, mCostString );
				mCostIcon.sprite = cItemManager.Instance.mCurrencySprite[1];
				mPremiumBorderGems.enabled = true;
				mPremiumBorderCash.enabled = false;
			}

			cText.Instance.SetString( mContentText, string.Empty );
			// A negative cost means the slot grants that amount, e.g. an mGemCost of -50 shows
			// "+50"; gems are checked before gold, and the starter and patron packs get no bonus
			// text.
			if( mItem.mPremiumType != cItem.ePremiumType.starterPack && mItem.mPremiumType != cItem.ePremiumType.patronPack )
			{
				if( zItem.mGemCost < 0 )
				{
					cText.Instance.SetString( mContentText, "+" + ( -zItem.mGemCost ) );
				}
				else if( zItem.mGoldCost < 0 )
				{
					cText.Instance.SetString( mContentText, "+" + ( -zItem.mGoldCost ) );
				}
			}
		}
		else
		{
			// Gear
			cText.Instance.SetString( mCost, zItem.mGoldCost.ToString() );
			
			mCostIcon.sprite = cItemManager.Instance.mCurrencySprite[0];
			
			cText.Instance.SetString( mContentText, string.Empty );

			// Shown as sold when the item has a pack size that the player's current pack size
			// already meets or exceeds, e.g. 2 when the player has 3.
			if( mItem.mPackSize > 0 && mItem.mPackSize <= cPlayer.Instance.mPackSize )
			{
				mSoldBanner.SetActive( true );
				cText.Instance.SetString( mCost, string.Empty );
			}
			else
			{
				mSoldBanner.SetActive( false );
			}

			mPremiumBorderCash.enabled = false;
			mPremiumBorderGems.enabled = false;

			UpdateQuantity();
		}
	}

	public void SetGear( cGear zGear )
	{
		mIcon.sprite = cGearManager.Instance.GetGearIcon( zGear.mType, zGear.mIndex );
		cText.Instance.SetString( mName, cText.Instance.Translate(zGear.name) );
	}

	
	public void Buy()
	{
		if( mItem != null )
		{
			cStore.Instance.SelectItem( this );
		}
	}

	public void Select()
	{
		Debug.Log ("Selecting button " + mIndex);

		cStore.Instance.SelectItem( this );
		cAudio.Instance.PlayClip( cAudio.eSound.button );
	}

	public void SetSaleText( string zText )
	{
		mSaleIcon.SetActive( true );
		cText.Instance.SetString( mSaleText, zText );
	}

	/// <summary>
	/// Uses the item type as an index into the player's inventory and shows the count badge only
	/// when it is above zero; SetItem calls it only from the gear branch.
	/// </summary>
	public void UpdateQuantity()
	{
		if( cPlayer.Instance.mInventory[ (int)mItem.mType ] > 0 )
		{
			mPackIcon.SetActive( true );

			cText.Instance.SetString( mQuantityText, cPlayer.Instance.mInventory[ (int)mItem.mType ].ToString() );
		}
		else
		{
			mPackIcon.SetActive( false );
		}
	}
}
