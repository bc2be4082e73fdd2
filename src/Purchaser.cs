using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class Purchaser : IStoreListener
{
    public static string kCavernsUnlock = "caverns_unlock";
    public static string kCemeteryUnlock = "scene3_unlock";
    public static string kBetterMainMenu = "better_mm_unlock";

    private static Purchaser _instance;
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private Purchaser()
    {
    }

    public static Purchaser Instance
    {
        get
        {
            if (_instance == null)
            {
               _instance = new Purchaser();
            }
            return _instance;
        }
    }

    public bool IsSupported()
    {
        return true;
    }

    public void InitializePurchasing()
    {
        Debug.Log("InitializePurchasing");
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kCavernsUnlock, ProductType.NonConsumable);
        builder.AddProduct(kCemeteryUnlock, ProductType.NonConsumable);
        builder.AddProduct(kBetterMainMenu, ProductType.NonConsumable);

        Analytics.CustomEvent("IAP:Initializing");
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public bool IsUnlocked(string productId)
    {
        if (!IsInitialized())
        {
            return false;
        }
        Product product = m_StoreController.products.WithID(productId);
        if (product != null && product.hasReceipt && !String.IsNullOrEmpty(product.receipt))
        {
            return true;
        }
        return false;
    }

    public void Unlock(string productId)
    {
        BuyProductID(productId);
    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ...
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
                Analytics.CustomEvent("IAP:Buy", new Dictionary<string, object>
                    {
                        {"productId", productId}
                    });
            }
            // Otherwise ...
            else
            {
                Analytics.CustomEvent("IAP:Buy:Fail", new Dictionary<string, object>
                    {
                        {"productId", productId},
                        {"reason", "invalid_product"}
                    });
                // ... report the product look-up failure situation
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            Analytics.CustomEvent("IAP:Buy:Fail", new Dictionary<string, object>
                {
                    {"productId", productId},
                    {"reason", "not_imitialized"}
                });
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ...
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
                // are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (IsUnlocked(Purchaser.kCavernsUnlock))
        {
            GameManager.SetUnlockCaverns();
        }
        if (IsUnlocked(Purchaser.kCemeteryUnlock))
        {
            GameManager.SetUnlockCemetery();
        }
        if (IsUnlocked(Purchaser.kBetterMainMenu))
        {
            GameManager.SetBetterMainMenu();
        }
        Analytics.CustomEvent("IAP:Init:Success");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Analytics.CustomEvent("IAP:Init:Fail", new Dictionary<string, object>
            {
                {"error", error}
            });
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        if (String.Equals(args.purchasedProduct.definition.id, kCavernsUnlock, StringComparison.Ordinal))
        {
            GameManager.UnlockCaverns("iap");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kBetterMainMenu, StringComparison.Ordinal))
        {
            GameManager.UnlockBetterMainMenu("iap");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kCemeteryUnlock, StringComparison.Ordinal)) 
        {
            GameManager.UnlockCemetery("iap");
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs
        // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when
        // that save is delayed.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
