// The maker's proxy to the store's in-app purchases (Unity IAP): it registers every tier of InAppProducts with the
// store, brings the store's prices and owned purchases into InAppProducts, buys and restores on request, and answers
// what the game asks about premium, subscriptions, the store's currency and the purchases shared by the maker's apps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using RENNOVIA.Services.IAP;
using RENNOVIA.Services.InfoSharing;

namespace RENNOVIA.Services.Monetisation
{
	public class IAPProxyController : GlobalSingletonBehaviour<IAPProxyController>, IStoreListener
	{
		/// <summary>
		/// Raised when the store has answered with its products.
		/// </summary>
		public event Action OnInitializeComplite;

		private IStoreController _store;
		private IExtensionProvider _extensions;
		private bool _initializing;
		private readonly List<Action<bool>> _productRequests = new List<Action<bool>>();

		/// <summary>
		/// One purchase at a time: its store id and the callback that gets its result.
		/// </summary>
		private string _purchaseId;
		private Action<bool, string> _purchaseCallback;

		/// <summary>
		/// The purchases of this and the maker's other apps on the device, as "appTag:productId".
		/// </summary>
		public static string[] GetSharedInfo()
		{
			var result = new List<string>();
			foreach (KeyValuePair<string, List<string>> app in ShareInfoService.GetSharedIAPBoughtProducts())
			{
				foreach (string id in app.Value)
				{
					result.Add(app.Key + ":" + id);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// The currency of the store's prices; empty until the store has answered.
		/// </summary>
		public string getIsoCurrencyCode()
		{
			if (_store == null)
			{
				return string.Empty;
			}
			Product product = _store.products.all.FirstOrDefault(p => !string.IsNullOrEmpty(p.metadata.isoCurrencyCode));
			return product != null ? product.metadata.isoCurrencyCode : string.Empty;
		}

		public bool GetPremium(string bundle)
		{
			Product product = GetStoreProduct(bundle);
			return product != null && product.hasReceipt;
		}

		/// <summary>
		/// Null unless the store holds a purchase of this subscription.
		/// </summary>
		public SubscriptionInfo GetSubscriptionInfo(string bundle)
		{
			Product product = GetStoreProduct(bundle);
			if (product == null || !product.hasReceipt || product.definition.type != ProductType.Subscription)
			{
				return null;
			}
			try
			{
				return new SubscriptionManager(product, null).getSubscriptionInfo();
			}
			catch (Exception ex)
			{
				Debug.LogWarning("IAPProxyController: no subscription info for " + bundle + ": " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// DateTime.MinValue for a subscription that was never bought.
		/// </summary>
		public DateTime GetSubscriptionEndDate(string bundle)
		{
			SubscriptionInfo info = GetSubscriptionInfo(bundle);
			return info != null ? info.getExpireDate() : DateTime.MinValue;
		}

		/// <summary>
		/// Answers true once the store's products are at hand; a store that failed to start is asked again.
		/// </summary>
		public void RequestProducts(Action<bool> callback)
		{
			if (_store != null)
			{
				callback(true);
				return;
			}
			_productRequests.Add(callback);
			InitializeStore();
		}

		/// <summary>
		/// Buys the current tier of the product; the callback gets the result and the store's reason for a failure.
		/// </summary>
		public void Purchase(string productName, Action<bool, string> callback)
		{
			string id = InAppProducts.instance.GetInAppProductID(productName);
			if (_store == null || string.IsNullOrEmpty(id))
			{
				callback(false, _store == null ? "PurchasingUnavailable" : "ProductUnavailable");
				return;
			}
			if (_purchaseCallback != null)
			{
				callback(false, "ExistingPurchasePending");
				return;
			}
			_purchaseId = id;
			_purchaseCallback = callback;
			_store.InitiatePurchase(id);
		}

		/// <summary>
		/// Asks the store for the purchases it holds; they come back through ProcessPurchase before the callback.
		/// </summary>
		public void Restore(Action<bool, string> callback)
		{
			if (_extensions == null)
			{
				callback(false, "PurchasingUnavailable");
				return;
			}
			Action<bool> done = ok => callback(ok, ok ? string.Empty : "RestoreFailed");
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_extensions.GetExtension<IAppleExtensions>().RestoreTransactions(done);
			}
			else
			{
				_extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(done);
			}
		}

		protected override void DoAwake()
		{
			InitializeStore();
		}

		private void InitializeStore()
		{
			if (_store != null || _initializing)
			{
				return;
			}
			_initializing = true;

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (IAPProduct product in InAppProducts.instance.GetInAppProducts())
			{
				ProductType type = product.productType == IAPProductType.Subscription ? ProductType.Subscription : ProductType.NonConsumable;
				foreach (string bundle in product.GetAllBundles())
				{
					builder.AddProduct(bundle, type);
				}
			}
			UnityPurchasing.Initialize(this, builder);
		}

		private Product GetStoreProduct(string bundle)
		{
			return _store != null && !string.IsNullOrEmpty(bundle) ? _store.products.WithID(bundle) : null;
		}

		/// <summary>
		/// Copies the store's data of one product into InAppProducts; a subscription counts as bought while it runs.
		/// </summary>
		private void UpdateProduct(Product product)
		{
			string id = product.definition.id;
			IAPBaseProduct data = new IAPBaseProduct(id);
			data.priceString = product.metadata.localizedPriceString;
			data.title = product.metadata.localizedTitle;
			data.description = product.metadata.localizedDescription;
			data.transactionID = product.transactionID;
			data.isBoughtOrActive = product.hasReceipt
				&& (product.definition.type != ProductType.Subscription || DateTime.UtcNow <= GetSubscriptionEndDate(id));
			InAppProducts.instance.UpdateProduct(data);
		}

		private void CompleteProductRequests(bool didSucceed)
		{
			List<Action<bool>> requests = new List<Action<bool>>(_productRequests);
			_productRequests.Clear();
			foreach (Action<bool> request in requests)
			{
				request(didSucceed);
			}
		}

		#region IStoreListener

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_store = controller;
			_extensions = extensions;
			_initializing = false;

			foreach (Product product in controller.products.all)
			{
				UpdateProduct(product);
			}
			// Owned products are announced to the buttons that wait for them (mg_iapIdleRestored).
			InAppProducts.instance.SendRestoreEvents();

			if (OnInitializeComplite != null)
			{
				OnInitializeComplite();
			}
			CompleteProductRequests(true);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			_initializing = false;
			Debug.LogWarning("IAPProxyController: the store did not start: " + error);
			CompleteProductRequests(false);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Product product = e.purchasedProduct;
			UpdateProduct(product);
			ShareInfoService.ShareIAPBoughtProduct(product.definition.id);

			if (_purchaseCallback != null && _purchaseId == product.definition.id)
			{
				FinishPurchase(true, string.Empty);
			}
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.Log("IAPProxyController: purchase of " + (product != null ? product.definition.id : _purchaseId) + " failed: " + reason);
			if (_purchaseCallback != null)
			{
				FinishPurchase(false, reason.ToString());
			}
		}

		private void FinishPurchase(bool didSucceed, string error)
		{
			Action<bool, string> callback = _purchaseCallback;
			_purchaseCallback = null;
			_purchaseId = null;
			callback(didSucceed, error);
		}

		#endregion
	}
}
