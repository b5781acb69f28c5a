using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// This is a plain class. Construction starts store initialization, and the store reports back
/// through these callbacks.
/// </summary>
public class IAPManager : IStoreListener
{

    private IStoreController controller;
    private IExtensionProvider extensions;

    public IAPManager()
    {

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The single consumable product sp_na uses the same ID on Google Play.
        builder.AddProduct("sp_na", ProductType.Consumable, new IDs
        {
            { "sp_na", GooglePlay.Name },
        });

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        //Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        this.controller = controller;
        // Store specific subsystem, for accessing device-specific store features.
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        //Purchasing set-up has not succeeded.
    }


    // Called when a purchase completes.
    //
    // May be called at any time after OnInitialized().
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Complete tells Unity Purchasing the transaction is finished, so it is not delivered
        // again.
        DataPersistence.saveAdsRemoved();
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    public void purchase()
    {
        // Callable only after OnInitialized has stored the controller; until then it is null.
        controller.InitiatePurchase("sp_na");
    }

}
