using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// Runs real-money purchases: sends one purchase at a time to the billing service, gives the item
/// when the service reports it paid and shows the waiting dialog while the answer is pending.
/// </summary>
public class IAPLoading : MonoBehaviour
{
	/// <summary>
	/// Purchasing while a purchase waits for its answer.
	/// </summary>
	public LoadingState State
	{
		get { return _pendingItem == null ? LoadingState.Idle : LoadingState.Purchasing; }
	}

	public Dictionary<string, ItemDescription> ItemsRecieved = new Dictionary<string, ItemDescription>();

	private IAPShopConfigItem _pendingItem;

	private PopupWindow _transactionPopup;

	private string _requestTitle = string.Empty;

	private GUIUtils.ButtonDelegate _onRequestClosed;

	private void Awake()
	{
		AInAppPurchase.PurchaseSucceeded += OnPurchaseSucceeded;
		AInAppPurchase.PurchaseFailed += OnPurchaseFailed;
	}

	private void OnDestroy()
	{
		AInAppPurchase.PurchaseSucceeded -= OnPurchaseSucceeded;
		AInAppPurchase.PurchaseFailed -= OnPurchaseFailed;
	}

	/// <summary>
	/// Records the price of every real-money item of the store, in cents, under its product id.
	/// </summary>
	public void QueryStoreItems()
	{
		ItemsRecieved.Clear();
		foreach (ShopConfigItem item in Singleton.ShopData.shopConfig.items)
		{
			IAPShopConfigItem iapItem = item as IAPShopConfigItem;
			if (iapItem != null && !string.IsNullOrEmpty(iapItem.productId))
			{
				ItemsRecieved[iapItem.productId] = new ItemDescription(((int)(iapItem.GetPrice() * 100m)).ToString());
			}
		}
	}

	/// <summary>
	/// Ignored while another purchase waits for its answer.
	/// </summary>
	public void RequestPurchase(IAPShopConfigItem item)
	{
		if (State != LoadingState.Idle)
		{
			return;
		}
		_pendingItem = item;
		item.state = IAPShopConfigItem.State.Purchasing;
		AInAppPurchase.RequestPurchase(item.productId, ItemType.consumable, item.id);
	}

	private void OnPurchaseSucceeded(string productId)
	{
		IAPShopConfigItem item = TakePending(productId);
		if (item != null)
		{
			item.OnPurchaseCompleted();
		}
	}

	private void OnPurchaseFailed(string productId, string reason)
	{
		IAPShopConfigItem item = TakePending(productId);
		if (item != null)
		{
			item.OnPurchaseFailed(reason);
		}
	}

	private IAPShopConfigItem TakePending(string productId)
	{
		IAPShopConfigItem item = _pendingItem;
		if (item == null || item.productId != productId)
		{
			return null;
		}
		_pendingItem = null;
		item.state = IAPShopConfigItem.State.AvailableForPurchase;
		return item;
	}

	/// <summary>
	/// The title and close action of the next waiting dialog.
	/// </summary>
	public void CreateRequestDialog(string title, GUIUtils.ButtonDelegate onClosed)
	{
		_requestTitle = title;
		_onRequestClosed = onClosed;
	}

	/// <summary>
	/// Shows the waiting dialog while the purchase of the item has no answer yet.
	/// </summary>
	public void CreateTransactionDialog(IAPShopConfigItem item)
	{
		if (State == LoadingState.Idle || _pendingItem != item)
		{
			return;
		}
		_transactionPopup = PopupManager.CreateOKPopupWindow(_requestTitle, Strings.GetString("PROCESSING"), null, false);
		_transactionPopup.RemoveOKButton();
		if (_onRequestClosed != null)
		{
			_transactionPopup.AddOnCloseDelegate(_onRequestClosed);
		}
	}

	public void CreateNoNetworkDialog()
	{
		PopupWindow popupWindow = PopupManager.CreateOKPopupWindow(string.Empty, Strings.GetString("NO NETWORK CONNECTION"), null, false);
		popupWindow.RemoveCurrency();
	}

	/// <summary>
	/// Closes the waiting dialog once the answer came.
	/// </summary>
	private void Update()
	{
		if (_transactionPopup != null && State == LoadingState.Idle)
		{
			_transactionPopup.Close();
			_transactionPopup = null;
		}
	}
}
