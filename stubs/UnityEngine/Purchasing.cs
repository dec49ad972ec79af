// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the products it is given, but no store exists,
// so every purchase is answered unpaid (OnPurchaseFailed) in a later frame unless a test approved it first.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension {
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { }
	public enum PurchaseFailureReason { PaymentDeclined }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	// Store name -> store-specific id; no store exists, so none is kept.
	public class IDs : IEnumerable {
		public void Add(string id, string store) { }
		IEnumerator IEnumerable.GetEnumerator() { yield break; }
	}

	public class ProductDefinition {
		public readonly string id;
		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product {
		public readonly ProductDefinition definition;
		public readonly bool availableToPurchase;
		internal Product(ProductDefinition definition, bool available) { this.definition = definition; availableToPurchase = available; }
	}

	public class ProductCollection {
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class PurchaseEventArgs {
		public readonly Product purchasedProduct;
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing {
		class Store : IStoreController, IExtensionProvider, IAppleExtensions {
			public IStoreListener listener;
			public ProductCollection products { get; } = new ProductCollection();
			public void InitiatePurchase(Product product) { queue.Add((this, product, Time.frameCount)); }
			public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default; }
			// Nothing was ever paid, so there is nothing to restore.
			public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(false); }
		}

		static readonly List<(Store store, Product product, int frame)> queue = new List<(Store, Product, int)>();
		static bool approveNext;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new Store { listener = listener };
			foreach (var d in builder.products) store.products.all.Add(new Product(d, true));
			listener.OnInitialized(store, store);
		}

		// For tests only: the next answered purchase is paid (ProcessPurchase). Nothing in the game calls it.
		public static void ApproveNextPurchase() { approveNext = true; }

		// Called by the core once per frame after the Update phase; answers purchases queued in earlier frames.
		internal static void Step() {
			var due = queue.FindAll(q => q.frame != Time.frameCount);
			queue.RemoveAll(q => q.frame != Time.frameCount);
			foreach (var (store, product, _) in due) {
				if (approveNext) {
					approveNext = false;
					store.listener.ProcessPurchase(new PurchaseEventArgs(product));
				} else {
					store.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			}
		}
	}
}
