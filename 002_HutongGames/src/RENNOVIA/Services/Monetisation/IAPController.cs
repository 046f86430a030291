// The maker's in-app purchase controller (as GFVController is for the get-full-version view): it owns the one store
// view, created on mg_iapCreateUIView and closed on mg_iapCloseUIView with its view bit held in AppState meanwhile, and
// answers the view's mg_iapReqProduct and mg_iapAction through IAPProxyController. The game starts it at boot, as it
// does GFVController, so that lock buttons find it listening.
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.Monetisation
{
	public class IAPController : GlobalSingletonBehaviour<IAPController>
	{
		private GameObject _iapUIViewInstance = null;
		private CyreDorUIViewMode _iapUIViewMode;
		private bool __isclosing;

		private bool CreateUIView(GameObject parentUIView)
		{
			// Only one view at a time; a mode bit that was not given back also blocks creation.
			if (_iapUIViewInstance != null || _iapUIViewMode != CyreDorUIViewMode.None)
			{
				return false;
			}

			AppSettings.IAPSettings settings = AppSettings.instance.iap;
			Dictionary<CyreDorUILang, string> prefabs = settings.uriPrefabs;
			string path = prefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);
			GameObject obj = string.IsNullOrEmpty(path) ? null : Resources.Load(path) as GameObject;
			if (obj == null)
			{
				return false;
			}

			_iapUIViewInstance = GameObject.Instantiate(obj);
			_iapUIViewMode = settings.uiViewMode;
			AppState.instance.uiViewMode |= _iapUIViewMode;
			_iapUIViewInstance.name = obj.name;

			if (parentUIView != null)
			{
				_iapUIViewInstance.transform.parent = parentUIView.transform;
				_iapUIViewInstance.transform.localPosition = obj.transform.localPosition;
				_iapUIViewInstance.transform.localScale = obj.transform.localScale;
			}
			return true;
		}

		private void OnCreateUIView(string productName, GameObject parentUIView)
		{
			Messenger.Broadcast("mg_iapShowUIView", CreateUIView(parentUIView));
		}

		/// <summary>
		/// productRefreshed (purchases may have changed) is handed on to the lock buttons with mg_iapUIViewAfterClose.
		/// </summary>
		private void OnCloseUIView(bool productRefreshed)
		{
			if (__isclosing || _iapUIViewInstance == null)
			{
				return;
			}
			__isclosing = true;

			AppSettings.IAPSettings settings = AppSettings.instance.iap;
			if (settings.broadcastPMEvents)
			{
				PlayMakerFSM.BroadcastEvent("MG_IAP_BEFORE_CLOSE_UIVIEW");
			}

			// Destroyed after timeWaitBeforeClose, so FSMs can play their effects first.
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(settings.timeWaitBeforeClose, () =>
			{
				if (ReleaseUIView())
				{
					Messenger.Broadcast<bool>("mg_iapUIViewAfterClose", productRefreshed);
					if (settings.broadcastPMEvents)
					{
						PlayMakerFSM.BroadcastEvent("MG_IAP_CLOSE_UIVIEW");
					}
				}
				__isclosing = false;
			}));
		}

		private bool ReleaseUIView()
		{
			AppState.instance.uiViewMode &= ~_iapUIViewMode;
			bool isClose = _iapUIViewMode != CyreDorUIViewMode.None;
			_iapUIViewMode = CyreDorUIViewMode.None;

			if (_iapUIViewInstance != null)
			{
				GameObject.Destroy(_iapUIViewInstance);
				_iapUIViewInstance = null;
			}
			return isClose;
		}

		private void OnRequestProduct()
		{
			IAPProxyController.instance.RequestProducts(didSucceed => Messenger.Broadcast<bool>("mg_iapReqProductComplete", didSucceed));
		}

		private void OnAction(IAPAction action, string productName)
		{
			System.Action<bool, string> complete = (didSucceed, error) =>
				Messenger.Broadcast<IAPAction, string, bool, string>("mg_iapActionComplete", action, productName, didSucceed, error);

			switch (action)
			{
				case IAPAction.Purchase:
				case IAPAction.PurchasePick:
					IAPProxyController.instance.Purchase(productName, complete);
					break;
				case IAPAction.Restore:
					IAPProxyController.instance.Restore(complete);
					break;
				default:
					complete(false, "not supported: " + action);
					break;
			}
		}

		protected override void DoAwake()
		{
			Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
			Messenger.AddListener<bool>("mg_iapCloseUIView", OnCloseUIView);
			Messenger.AddListener("mg_iapReqProduct", OnRequestProduct);
			Messenger.AddListener<IAPAction, string>("mg_iapAction", OnAction);
			// The store starts now, so its products are at hand when a view asks.
			IAPProxyController.Run();
		}

		protected override void DoDestroy()
		{
			if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
			{
				Messenger.RemoveListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
			}
			if (Messenger.eventTable.ContainsKey("mg_iapCloseUIView"))
			{
				Messenger.RemoveListener<bool>("mg_iapCloseUIView", OnCloseUIView);
			}
			if (Messenger.eventTable.ContainsKey("mg_iapReqProduct"))
			{
				Messenger.RemoveListener("mg_iapReqProduct", OnRequestProduct);
			}
			if (Messenger.eventTable.ContainsKey("mg_iapAction"))
			{
				Messenger.RemoveListener<IAPAction, string>("mg_iapAction", OnAction);
			}
		}
	}
}
