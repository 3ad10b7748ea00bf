/*
 * Wraps the Google Play billing plugin behind a lazily created singleton with a small state
 * machine. Init subscribes to the plugin's events and starts billing. If billing is supported and
 * SKUs were given, an inventory query runs, and its success or failure moves the state to one of
 * the two ready states; if billing is not supported, the state becomes Fail. Purchase and consume
 * requests are sent only in a ready state. Their outcomes arrive later through plugin events and
 * go to the single stored callback of each kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppManager
{
	static private InAppManager _Instance = null;
	static public InAppManager Instance
	{
		get
		{
			if (_Instance == null)
			{	_Instance = new InAppManager();	}
			
			return _Instance;
		}
	}
	
	private string[] reqSkus;
	/// <summary>
	/// Starts at the enum default; Init acts only from None or Fail.
	/// </summary>
	private InAppManagerState _state;
	public InAppManagerState State	{	get { return _state;  }	}
	
	public List<GooglePurchase> Purchases;
	public List<GoogleSkuInfo> Skus;
	
	private Action<bool> consumeAction = null;
	private Action<PurchaseResponse> purchaseAction = null;
	
	#region PUBLIC_METHODS

	public void Init (ref string[] skus)
	{
		if (_state == InAppManagerState.None || _state == InAppManagerState.Fail)
		{
			// Only the array reference is kept, so the later inventory query uses whatever the
			// array holds then.
			reqSkus = skus;
			_state = InAppManagerState.Starting;
	        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
	        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
	        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
	        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
	        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
	        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
	        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
	        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
	        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	        
	        GoogleIAB.enableLogging( false );
	        GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
		}
	}

	public void ConsumeProduct(string sku, Action<bool> success = null)
	{
		// Only one callback is kept, so a second request before the first finishes replaces the
		// first callback.
		consumeAction = success;
		
		if (_state == InAppManagerState.Ready_W_SKU || _state == InAppManagerState.Ready_WO_SKU)
		{
			GoogleIAB.consumeProduct(sku);
		}
		else
		{
			// When not ready, the callback gets false at once and nothing is sent.
			if (consumeAction != null)
			{
				consumeAction (false);
			}
		}
	}
	
	public void PurchaseProduct(string sku, Action<PurchaseResponse> response = null)
	{
		purchaseAction = response;
		
		if (_state == InAppManagerState.Ready_W_SKU || _state == InAppManagerState.Ready_WO_SKU)
		{
			GoogleIAB.purchaseProduct(sku);
		}
		else
		{
			if (purchaseAction != null)
			{
				purchaseAction (PurchaseResponse.RESULT_FAIL);
			}
		}
	}
	
	#endregion
	

	#region PRIVATE_METHODS
	private void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );
		// Without requested SKUs, the inventory query is skipped and the manager becomes ready
		// with no product data.
		if (reqSkus != null)
		{
			GoogleIAB.queryInventory( reqSkus );
		} else {
			_state = InAppManagerState.Ready_WO_SKU;
		}
	}


	void billingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
		_state = InAppManagerState.Fail;
	}


	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		
		Purchases = purchases;
		Skus = skus;
		_state = InAppManagerState.Ready_W_SKU;
	}


	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
		
		// An inventory failure still leaves the manager usable for purchases, just without product
		// lists.
		Purchases = null;
		Skus = null;
		_state = InAppManagerState.Ready_WO_SKU;
	}


	/// <summary>
	/// Only logs; the purchase callback waits for the succeeded or failed event.
	/// </summary>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}


	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
		if (purchaseAction != null)
		{
			purchaseAction (PurchaseResponse.RESULT_OK);
		}
	}


	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response);
		
		if (purchaseAction != null)
		{
			// Two response codes map to their own results; every other failure is reported as
			// RESULT_FAIL.
			if (response == 7)
            {
                purchaseAction(PurchaseResponse.RESULT_ITEM_ALREADY_OWNED);
            }
            else if (response == -1005)
            {
                purchaseAction(PurchaseResponse.RESULT_USER_CANCEL);
            }
            else
            {
                purchaseAction(PurchaseResponse.RESULT_FAIL);
            }
		}		
	}
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		if (consumeAction != null)
		{
			consumeAction (true);
		}
	}


	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		if (consumeAction != null)
		{
			consumeAction (false);
		}
	}
	#endregion
}
