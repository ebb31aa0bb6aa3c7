// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt: the store
// knows the products it was given and answers every purchase unpaid (PaymentDeclined). Only a
// test's own call to StandInStore.PayNext makes the next purchase paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController InController, IExtensionProvider InExtensions);
		void OnInitializeFailed(InitializationFailureReason InError);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs InArgs);
		void OnPurchaseFailed(Product InProduct, PurchaseFailureReason InReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product InProduct);
		void ConfirmPendingPurchase(Product InProduct);
	}

	public interface IStoreExtension {}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> InCallback);
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		/// <summary>
		/// Always true here; in Unity IAP it depends on the store's product metadata.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> m_Products = new List<Product>();
		public Product WithID(string InId) { return m_Products.FirstOrDefault(p => p.definition.id == InId); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly List<KeyValuePair<string, string>> mIds = new List<KeyValuePair<string, string>>();

		public void Add(string InId, params string[] InStores)
		{
			foreach (string store in InStores)
				mIds.Add(new KeyValuePair<string, string>(store, InId));
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return mIds.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public interface IPurchasingModule {}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule InFirst, params IPurchasingModule[] InRest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string InId, ProductType InType, IDs InStoreIDs)
		{
			// Takes the first store's ID whatever the platform; Unity IAP uses the ID for the
			// store in use.
			m_Products.Add(new ProductDefinition { id = InId, storeSpecificId = InStoreIDs.Select(pair => pair.Value).FirstOrDefault() ?? InId, type = InType });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener InListener, ConfigurationBuilder InBuilder)
		{
			StandInStore store = new StandInStore(InListener);
			foreach (ProductDefinition definition in InBuilder.m_Products)
				store.products.m_Products.Add(new Product { definition = definition });
			// Initialization always succeeds at once here and never calls OnInitializeFailed; in
			// Unity IAP it is asynchronous.
			InListener.OnInitialized(store, store);
		}
	}

	/// <summary>
	/// The stand-in's store. A purchase is declined unless a test has called PayNext; products
	/// confirmed by the game are kept in Confirmed.
	/// </summary>
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static string s_NextPayload;
		public static readonly List<Product> Confirmed = new List<Product>();

		readonly IStoreListener mListener;
		public ProductCollection products { get; } = new ProductCollection();

		internal StandInStore(IStoreListener InListener) { mListener = InListener; }

		/// <summary>
		/// For tests only: the next purchase is paid, with this payload in its receipt.
		/// </summary>
		public static void PayNext(string InPayload) { s_NextPayload = InPayload; }

		public void InitiatePurchase(Product InProduct)
		{
			string payload = s_NextPayload;
			s_NextPayload = null;
			if (payload == null)
			{
				mListener.OnPurchaseFailed(InProduct, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			// The receipt holds only Payload here; Unity IAP receipts also carry the store and the
			// transaction ID.
			InProduct.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Payload", payload } });
			// The returned result is ignored, so returning Pending does not keep the purchase
			// pending as it does in Unity IAP.
			mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = InProduct });
		}

		public void ConfirmPendingPurchase(Product InProduct) { Confirmed.Add(InProduct); }
		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
		public void RestoreTransactions(Action<bool> InCallback) { InCallback(true); }
	}
}
