/*
 * Sets up Unity IAP in Start with two products and keeps the controller the store returns in
 * OnInitialized. BuyProductID stores one callback and starts the purchase. ProcessPurchase applies
 * the product to the save data and saves. Answer then hands the result to that callback once and
 * clears it. Unknown products and failed purchases answer Failed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases over Unity IAP: the undo boost (consumable) and unlimited undos (non-consumable).
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser inst;

    public const string ProductBoost = "boostundo";
    public const string ProductUnlimited = "unlimitedundo";

    /// <summary>What one boost purchase grants: well above one ad's reward (40 undos or 6 hints).</summary>
    public int boostUndos = 100;
    public int boostHints = 20;

    IStoreController controller;
    Action<IAPResults> pending;

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        // Initialization is skipped once a controller exists, so the store is only set up again
        // while none is held.
        if (controller != null)
            return;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(ProductBoost, ProductType.Consumable);
        builder.AddProduct(ProductUnlimited, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public string GetPriceString(string productId)
    {
        // Until OnInitialized runs, controller is null and the price shows as "-".
        Product p = controller != null ? controller.products.WithID(productId) : null;
        return p != null ? p.metadata.localizedPriceString : "-";
    }

    public void BuyProductID(string productId, Action<IAPResults> callback)
    {
        Product p = controller != null ? controller.products.WithID(productId) : null;
        // A purchase asked for before the store is ready answers Failed at once and leaves pending
        // untouched.
        if (p == null)
        {
            Debug.LogWarning("Purchase unavailable: " + productId);
            callback(IAPResults.Failed);
            return;
        }
        // Only one callback is held; starting a purchase before the last one answered replaces it.
        pending = callback;
        controller.InitiatePurchase(p);
    }

    void Answer(IAPResults result)
    {
        Action<IAPResults> cb = pending;
        // Clearing pending before the call means each callback runs at most once, and a callback
        // that starts another purchase keeps the new one.
        pending = null;
        if (cb != null) cb(result);
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Store unavailable: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        SaveData save = GM.inst.saveData;
        if (id == ProductUnlimited)
        {
            save.hasUnlimited = true;
        }
        else if (id == ProductBoost)
        {
            GM.inst.AddUndo(boostUndos);
            GM.inst.AddHints(boostHints);
        }
        else
        {
            Debug.LogWarning("Unknown product " + id);
            Answer(IAPResults.Failed);
            // Unknown products still return Complete, so the store treats them as finished.
            return PurchaseProcessingResult.Complete;
        }
        GM.inst.LogAnalytics("Purchase", new Dictionary<string, object> { { "Product", id }, { "HintCount", save.hintCount } });
        // The grant is saved before the callback hears of success.
        GM.inst.SaveGame(true, true);
        Answer(IAPResults.Success);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + (product != null ? product.definition.id : "?") + " " + reason);
        Answer(IAPResults.Failed);
    }
}
