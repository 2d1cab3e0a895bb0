/*
 * Bridges Unity IAP and IAPService. The constructor registers the configured products and starts
 * asynchronous initialization. The store then calls OnInitialized, which copies metadata into the
 * static IAPService.Items entries and sets ProductDataFetched, or OnInitializeFailed, which only
 * logs. ProcessPurchase validates receipts and publishes the outcome, OnPurchaseFailed publishes
 * an IAPNotCompleted, and both clear PurchaseInProgress. The helper classes flatten transaction
 * records into string dictionaries and report failures under an "Error" key.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using System.Linq;

public class UnityIAPs: IStoreListener
{
    private const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    
	public IStoreController StoreController;         // The Unity Purchasing system.
	public IAppleExtensions AppleExtensions;
	public bool DataFetched;

    private IAPService IAPs;
	public UnityIAPs (IAPService listener, Dictionary<string,IAPItem> itms)
	{
        this.IAPs = listener;
        var module = StandardPurchasingModule.Instance();
		var builder = ConfigurationBuilder.Instance( module );

		// The dictionary keys become product IDs. Consumable items map to ProductType.Consumable,
		// and every other IAPType maps to NonConsumable.
		foreach (KeyValuePair<string,IAPItem> i in itms) {
			builder.AddProduct( i.Key, (i.Value.IAPType == IAPType.Consumable )? ProductType.Consumable : ProductType.NonConsumable );
		}

		builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GooglePlayPublicKey);

		// Initialization is asynchronous: the store later calls OnInitialized or
		// OnInitializeFailed on this instance.
		UnityPurchasing.Initialize( this, builder );
	}

	public void ReportTo(IAPService iaps)
	{
		IAPs = iaps;
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
        Debuggable.debug (this, "UnityIAPs.OnInitialized " + controller + " " + extensions );

        this.StoreController = controller;
		this.AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		this.AppleExtensions.RegisterPurchaseDeferredListener( OnDeferred );

        // Do not initialize awards until we've fetched the local prices from the stores.
        foreach (Product product in controller.products.all) {
            // Products are matched by storeSpecificId, and unknown ones are only logged. A product
            // that is not available to purchase keeps a null StoreProduct, so IAPItem.asDictionary
            // returns an Error entry for it.
            if (IAPService.Items.ContainsKey( product.definition.storeSpecificId)) {
                Debuggable.debug( this, "Added: " + product.ToString() );
                if (product.availableToPurchase) {
                    IAPService.Items[product.definition.storeSpecificId].StoreProduct = product.metadata;
                }
            } else {
                Debuggable.debug(this, "Product ID : " + product.definition.storeSpecificId + " does not exist in our configuration.");
            }
        }
        // This is set after the loop however many products matched, which lets each IAPMenuItem
        // swap in the store's title and price.
        IAPs.ProductDataFetched.Value = true;
		this.DataFetched = true;
	}
		
	public void OnInitializeFailed (InitializationFailureReason error)
	{
        Debuggable.debug(this, "IAPService.OnInitializeFailed Billing failed to initialize!");
        // Only three failure reasons get a specific log line. ProductDataFetched is not set on
        // this path, so menu items keep their localized texts.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debuggable.debug(this, "Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debuggable.debug(this, "Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debuggable.debug(this, "No products available for purchase!");
                break;
        }
	}



	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
        Debuggable.debug(this, "Purchase OK: " + e.purchasedProduct.definition.id );
		
		var purshaseReceipt = e.purchasedProduct.receipt;

		bool validPurchase = false;	// Presume invalid receipt

		try {
			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier );
			IPurchaseReceipt[] result = validator.Validate(purshaseReceipt);
			foreach( IPurchaseReceipt purchaseReceipt in result) {
                // A purchase counts as valid only if some validated receipt names a product in
                // IAPService.Items and matches the purchased storeSpecificId. An exception from
                // the validator leaves it invalid.
                if (IAPService.Items.ContainsKey (purchaseReceipt.productID) && purchaseReceipt.productID == e.purchasedProduct.definition.storeSpecificId) {
					validPurchase = true;
				}
			}
		} catch (Exception exception) {
			Debuggable.debug(this, "Invalid receipt - " + exception.Message);
		}
		try {
			IAPs.PurchaseInProgress.SetValueAndForceNotify (false);
            IAPItem itm;
            // IAPCompleted is published for any known product, whether or not validation passed.
            // IAPValidated is published only for a valid one, and each gets its own
            // IAPTransactionState.
            if (IAPService.Items.TryGetValue(e.purchasedProduct.definition.storeSpecificId, out itm))
            {
                IAPs.IAPCompleted.Value = new IAPTransactionState() { Item = itm, Product = e.purchasedProduct };
                if (validPurchase)
                {
                    IAPs.IAPValidated.Value = new IAPTransactionState() { Item = itm, Product = e.purchasedProduct };
                }
            }
        } catch (Exception ex)
        {         
		    UnityEngine.Debug.LogError("IAPService Exception: " + ex.Message );
        }

        // Complete tells Unity IAP the transaction is finished, and it is returned even after a
        // failed validation or a logged exception.
        return PurchaseProcessingResult.Complete;
    }		

	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
        Debuggable.debug(this, "Purchase failed: " + i.definition.id + " " + p.ToString() );
        IAPs.PurchaseInProgress.SetValueAndForceNotify (false);
        // The item comes from IAPs.CurrentlyActiveIAP, not from the failed Product. Status is
        // "Cancelled" for a user cancel and "Failed" otherwise, and the reason name goes into
        // Error.
        if (p == PurchaseFailureReason.UserCancelled) {
            IAPs.IAPNotCompleted.Value = new IAPNotCompleted (IAPs.CurrentlyActiveIAP, "Cancelled", p.ToString ());
        } else {
            IAPs.IAPNotCompleted.Value = new IAPNotCompleted (IAPs.CurrentlyActiveIAP, "Failed", p.ToString ());
        } 
	}

	private void OnDeferred( Product item )
	{
        Debuggable.debug(this, "Purchase deferred: " + item.definition.id );
	}

    void OnTransactionsRestored(bool success)
    {
        Debuggable.debug(this, "Transactions restored.");
    }
    public void RestorePurchases()
    {
        // AppleExtensions is set only in OnInitialized, so this needs initialization to have
        // completed.
        AppleExtensions.RestoreTransactions(OnTransactionsRestored);
    }


}

/*
 * Additional Helper Classes
 */


public class IAPTransactionState
{
    public IAPItem Item;
    public Product Product;

    public IAPTransactionState()
    {
        
    }

    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();
        // ProductID is added outside the try, so a null Item throws out of the method. A failure
        // inside the try keeps the entries added so far and adds Error.
        retVal.Add("ProductID", this.Item.ProductID);
        try
        {
            retVal.Add("State", "N/A");
            retVal.Add("TransactionID", this.Product.transactionID);
            // localizedPrice is a decimal, and its ToString follows the current culture.
            retVal.Add("Price", this.Product.metadata.localizedPrice.ToString());
            retVal.Add("CurrencyCode", this.Product.metadata.isoCurrencyCode);
        }
        catch (Exception e)
        {
            retVal.Add("Error", e.Message);
        }
        return retVal;
    }
    public Dictionary<string, string> receiptIDasDictionary()
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();
        try
        {
            // This holds the full receipt string, or N/A when the product has none.
            retVal.Add("ReceiptID", (this.Product.hasReceipt) ? this.Product.receipt : "N/A");
        }
        catch (Exception e)
        {
            retVal.Add("Error", e.Message);
        }
        return retVal;
    }
}

public class IAPNotCompleted
{
    public IAPItem Item;
    public string Status;
    public string Error;

    public IAPNotCompleted(IAPItem itm, string s, string e)
    {
        this.Item = itm;
        this.Status = s;
        this.Error = e;
    }

    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();
        try
        {
            // Null or empty values are written as the text "null". A null Item throws on this
            // first line and leaves only the Error entry.
            retVal.Add("ProductID", (string.IsNullOrEmpty(Item.ProductID)) ? "null" : Item.ProductID);
            retVal.Add("Status", (string.IsNullOrEmpty(Status)) ? "null" : Status);
            retVal.Add("Error", (string.IsNullOrEmpty(Error)) ? "null" : Error);
        }
        catch (Exception e)
        {
            retVal.Add("Error", e.Message);
        }
        return retVal;
    }
}

public class IAPStarted
{
    public IAPItem Item;
    public string Placement;

    public IAPStarted(IAPItem itm, string p)
    {
        this.Item = itm;
        this.Placement = p;
    }

    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();
        try
        {
            // A null Item leaves only the Error entry.
            retVal.Add("ProductID", Item.ProductID);
            retVal.Add("Placement", Placement);
        }
        catch (Exception e)
        {
            retVal.Add("Error", e.Message);
        }
        return retVal;
    }
}
