// Stand-in for the billing service (UnityEngine.Purchasing), the store that Purchaser asks: it lists
// the products with their price strings and answers every purchase unpaid. Only a test's own call
// (Store.ApproveNextPurchase) makes the next purchase of one product succeed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, UserCancelled }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

	public class ProductMetadata { public string localizedPriceString; }
	public class ProductDefinition { public string id; public ProductType type; }
	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase;
	}
	public class ProductCollection
	{
		internal readonly List<Product> mAll = new List<Product>();
		public Product WithID(string zId) { return mAll.Find(p => p.definition.id == zId); }
	}
	public class PurchaseEventArgs { public Product purchasedProduct; }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string zProductId);
	}
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> zCallback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreListener
	{
		void OnInitialized(IStoreController zController, IExtensionProvider zExtensions);
		void OnInitializeFailed(InitializationFailureReason zReason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs zArgs);
		void OnPurchaseFailed(Product zProduct, PurchaseFailureReason zReason);
	}

	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> mProducts = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule zModule) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string zId, ProductType zType) { mProducts.Add(new ProductDefinition { id = zId, type = zType }); return this; }
	}

	public static class UnityPurchasing
	{
		/// <summary>Opens the store; the listener hears of it on the next frame.</summary>
		public static void Initialize(IStoreListener zListener, ConfigurationBuilder zBuilder)
		{
			Store lStore = new Store(zListener);
			foreach (ProductDefinition d in zBuilder.mProducts)
				lStore.products.mAll.Add(new Product { definition = d, availableToPurchase = true, metadata = new ProductMetadata { localizedPriceString = Store.Price(d.id) } });
			Host.After(0f, () => zListener.OnInitialized(lStore, lStore));
		}
	}

	public class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static readonly Dictionary<string, string> sPrices = new Dictionary<string, string>
		{
			{ "coindoubler", "$2.99" }, { "loyaltycard", "$1.99" }, { "gempouch", "$0.99" }, { "gemsack", "$4.99" },
			{ "gemchest", "$9.99" }, { "starterpack", "$1.99" }, { "patronpack", "$4.99" }, { "bagofholding", "$0.99" },
		};
		static readonly HashSet<string> sApproved = new HashSet<string>();
		readonly IStoreListener mListener;
		readonly ProductCollection mProducts = new ProductCollection();
		readonly List<Product> mOwned = new List<Product>();

		internal Store(IStoreListener zListener) { mListener = zListener; }
		/// <summary>
		/// Prices come from this fixed table, with $0.99 for any other id, not from a store's
		/// reply.
		/// </summary>
		internal static string Price(string zId) { string p; return sPrices.TryGetValue(zId, out p) ? p : "$0.99"; }
		public ProductCollection products { get { return mProducts; } }

		/// <summary>For a test only: the next purchase of this product is paid.</summary>
		public static void ApproveNextPurchase(string zProductId) { sApproved.Add(zProductId); }

		public void InitiatePurchase(string zProductId)
		{
			Product p = mProducts.WithID(zProductId);
			// Each approval covers one purchase of that product. Without one, the purchase fails
			// as declined instead of asking the player to pay.
			bool lbPaid = p != null && sApproved.Remove(zProductId);
			Debug.Log("Billing: purchase " + zProductId + (lbPaid ? " paid" : " not paid"));
			Host.After(0f, () =>
			{
				if (!lbPaid) { mListener.OnPurchaseFailed(p, p == null ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.PaymentDeclined); return; }
				if (p.definition.type == ProductType.NonConsumable) mOwned.Add(p);
				// The returned PurchaseProcessingResult is ignored, so a Pending purchase is never
				// delivered again.
				mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
			});
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		/// <summary>Delivers again the non-consumables paid for in this store.</summary>
		public void RestoreTransactions(Action<bool> zCallback)
		{
			Host.After(0f, () =>
			{
				// Only non-consumables bought through this Store instance since Initialize are
				// replayed, not purchases from earlier sessions.
				foreach (Product p in mOwned.ToArray()) mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
				zCallback(true);
			});
		}
	}
}
