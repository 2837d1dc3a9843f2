using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Singleton that sells the real-money items through the store's billing service. Buy returns at
/// once; an item is granted only when the store confirms the payment in ProcessPurchase. Each
/// product id is the mID of the matching premium item in cItemManager.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	public static Purchaser Instance;

	public enum eIAPType
	{
		alchemist,
		loyaltyCard,
		gemPouch,
		gemSack,
		gemChest,
		starterPack,
		patronPack,
		bagOfHolding
	}

	/// <summary>
	/// The premium item behind each purchase, in eIAPType order. The alchemist is the coin doubler.
	/// </summary>
	private static readonly cItem.ePremiumType[] sItemType = {
		cItem.ePremiumType.coinDoubler,
		cItem.ePremiumType.loyaltyCard,
		cItem.ePremiumType.gemPouch,
		cItem.ePremiumType.gemSack,
		cItem.ePremiumType.gemChest,
		cItem.ePremiumType.starterPack,
		cItem.ePremiumType.patronPack,
		cItem.ePremiumType.bagOfHolding
	};

	private IStoreController mController;
	private IExtensionProvider mExtensions;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		ConfigurationBuilder lBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i = 0; i < sItemType.Length; i++)
		{
			eIAPType lType = (eIAPType)i;
			// Gems and the bag of holding can be bought again; the rest are owned once.
			bool lbConsumable = lType == eIAPType.gemPouch || lType == eIAPType.gemSack || lType == eIAPType.gemChest || lType == eIAPType.bagOfHolding;
			lBuilder.AddProduct(GetItem(lType).mID, lbConsumable ? ProductType.Consumable : ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize(this, lBuilder);
	}

	private cItem GetItem(eIAPType zType)
	{
		return cItemManager.Instance.mPremiumItem[(int)sItemType[(int)zType]];
	}

	public void Buy(eIAPType zType)
	{
		if (mController == null)
		{
			Debug.Log("Purchase of " + zType + " failed: the store is not open");
			return;
		}
		mController.InitiatePurchase(GetItem(zType).mID);
	}

	/// <summary>
	/// The store's price string, or empty until the store has opened.
	/// </summary>
	public string GetCost(eIAPType zType)
	{
		if (mController == null)
		{
			return string.Empty;
		}
		Product lProduct = mController.products.WithID(GetItem(zType).mID);
		return lProduct != null ? lProduct.metadata.localizedPriceString : string.Empty;
	}

	/// <summary>
	/// Asks the store to deliver again what was already paid for; each arrives through
	/// ProcessPurchase.
	/// </summary>
	public void RestorePurchases()
	{
		if (mExtensions == null)
		{
			Debug.Log("Restore failed: the store is not open");
			return;
		}
		mExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore purchases finished: " + result));
	}

	public void OnInitialized(IStoreController zController, IExtensionProvider zExtensions)
	{
		mController = zController;
		mExtensions = zExtensions;
	}

	public void OnInitializeFailed(InitializationFailureReason zReason)
	{
		Debug.Log("Store failed to open: " + zReason);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs zArgs)
	{
		for (int i = 0; i < sItemType.Length; i++)
		{
			if (GetItem((eIAPType)i).mID == zArgs.purchasedProduct.definition.id)
			{
				Grant((eIAPType)i);
			}
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product zProduct, PurchaseFailureReason zReason)
	{
		Debug.Log("Purchase of " + (zProduct != null ? zProduct.definition.id : "unknown product") + " failed: " + zReason);
	}

	/// <summary>
	/// Gives a paid item and shows it. Every purchase counts one tier toward patron mode; the patron
	/// pack counts them all.
	/// </summary>
	private void Grant(eIAPType zType)
	{
		Debug.Log("Granting " + zType);
		cItem lItem = GetItem(zType);
		cPurchaseEffect lEffect = null;
		int lNumMaterials = 0;
		switch (zType)
		{
			case eIAPType.alchemist:
				cPlayer.Instance.mbCoinDoubler = true;
				lEffect = cMessageDisplay.Instance.PurchaseEffect(cPurchaseEffect.eType.special);
				break;
			case eIAPType.loyaltyCard:
				cPlayer.Instance.mbLoyaltyCard = true;
				lEffect = cMessageDisplay.Instance.PurchaseEffect(cPurchaseEffect.eType.special);
				break;
			case eIAPType.gemPouch:
			case eIAPType.gemSack:
			case eIAPType.gemChest:
				// Gem offers store the gems given as a negative gem cost.
				cPlayer.Instance.AddGems(-lItem.mGemCost);
				lEffect = cMessageDisplay.Instance.PurchaseEffect(cPurchaseEffect.eType.resource);
				lEffect.SetInfo(lItem.mIcon, cItemManager.Instance.mCurrencySprite[(int)cConstants.eCurrency.gems], "+" + (-lItem.mGemCost));
				lEffect = null;
				break;
			case eIAPType.starterPack:
				cPlayer.Instance.mbCoinDoubler = true;
				cPlayer.Instance.mbLoyaltyCard = true;
				cPlayer.Instance.AddGems(-lItem.mGemCost);
				lEffect = cMessageDisplay.Instance.PurchaseEffect(cPurchaseEffect.eType.starterPack);
				break;
			case eIAPType.patronPack:
				cProgressManager.Instance.PatronMode(cConstants.PatronTierPurchases);
				cMessageDisplay.Instance.PatronMode();
				break;
			case eIAPType.bagOfHolding:
				// The bag pays its gems and gold here; its materials arrive through the effect.
				lNumMaterials = cPlayer.Instance.mBOHMaterials;
				cPlayer.Instance.AddBagOfHolding();
				lEffect = cMessageDisplay.Instance.PurchaseEffect(cPurchaseEffect.eType.bagOfHolding);
				break;
		}
		if (lEffect != null)
		{
			lEffect.SetInfo(lItem.mIcon, null, string.Empty, cText.Instance.Translate(lItem.mName) + " " + cText.Instance.Translate("uiGet"), lNumMaterials);
		}
		if (zType != eIAPType.patronPack)
		{
			bool lbWasPatron = cPlayer.Instance.mbPatronMode;
			cProgressManager.Instance.PatronMode(1);
			if (!lbWasPatron && cPlayer.Instance.mbPatronMode)
			{
				cMessageDisplay.Instance.PatronMode();
			}
		}
		cPlayer.Instance.SavePlayerData();
	}
}
