// Stands in for the store billing SDK (in-app purchase, store capabilities, rate-the-game) and the
// virtual wallet service that keeps the hard-currency balance. Nothing leaves the machine: a
// purchase ends unpaid (PurchaseFailed) unless a test's own call to SetPaid marked it paid. The
// wallet keeps its balance in a small file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenmetor.Plugins.AInAppPurchase
{
    public enum ItemType { consumable }

    public enum StoreCapability { AllowsReRequestingProductData, Currency, SubscriptionVerification, UnityIAPSoldByGoogle }

    public class InAppPurchaseProperties
    {
        public bool MobileAppTrackingRevenueTracking;
    }

    public static class AInAppPurchase
    {
        static readonly HashSet<string> _paid = new HashSet<string>();

        /// <summary>What the store offers beyond plain purchases: nothing, unless a test adds it.</summary>
        public static readonly HashSet<StoreCapability> Capabilities = new HashSet<StoreCapability>();

        /// <summary>The product id of a purchase that was paid.</summary>
        public static event Action<string> PurchaseSucceeded;
        /// <summary>The product id and the reason of a purchase that ended unpaid.</summary>
        public static event Action<string, string> PurchaseFailed;

        public static void Init(InAppPurchaseProperties properties) { Debug.Log("[IAP] Init"); }
        public static void Destroy() { Debug.Log("[IAP] Destroy"); }
        public static bool IsSupported(StoreCapability capability) { return Capabilities.Contains(capability); }

        /// <summary>Every purchase is a consumable that is used up at once, so nothing stays owned.</summary>
        public static void QueryOwnedItems() { Debug.Log("[IAP] owned items: none"); }

        /// <summary>A test's call: the next purchase of this product gets paid.</summary>
        public static void SetPaid(string productId) { _paid.Add(productId); }

        public static void RequestPurchase(string productId, ItemType type, string developerPayload)
        {
            if (_paid.Remove(productId))
            {
                Debug.Log("[IAP] purchase paid: " + productId);
                if (SdkEvents.Live(ref PurchaseSucceeded) != null) PurchaseSucceeded(productId);
            }
            else
            {
                Debug.Log("[IAP] purchase cancelled, unpaid: " + productId);
                if (SdkEvents.Live(ref PurchaseFailed) != null) PurchaseFailed(productId, "cancelled");
            }
        }
    }

    public static class Marketplace
    {
        public static void LaunchRateTheGame() { Debug.Log("[Marketplace] no store app here to rate the game in"); }
    }
}

public class GWIAPRecommendation_Unity
{
    public class Sale { public bool m_isPresent; }

    public string m_itemName;
    public string m_storeSkuCode;
    public int m_currencyValue;
    public string m_displayUrl;
    public Sale m_sale = new Sale();
}

public class GWSubscriptionRecommendation_Unity
{
    public string m_storeSkuCode;
}

public static class GWalletHelper
{
    public class GWCombinedBillingRecommendation_Unity
    {
        public bool isSubscription;
        public GWIAPRecommendation_Unity iap;
        public GWSubscriptionRecommendation_Unity sub;
    }

    /// <summary>The wallet server's offers: none reach this machine.</summary>
    public static GWCombinedBillingRecommendation_Unity[] combined_recommendations = new GWCombinedBillingRecommendation_Unity[0];

    static string BalanceFile { get { return Path.Combine(Application.persistentDataPath, "gwallet_balance.txt"); } }

    public static void Init(GameObject listener) { Debug.Log("[GWallet] Init, balance " + GetBalance()); }

    public static bool IsIAPRecommendationAvailable() { return Array.Exists(combined_recommendations, r => !r.isSubscription); }
    public static bool IsSubscriptionRecommendationAvailable() { return Array.Exists(combined_recommendations, r => r.isSubscription); }

    public static int GetBalance()
    {
        return File.Exists(BalanceFile) ? int.Parse(File.ReadAllText(BalanceFile)) : 0;
    }

    public static void AddCurrency(int amount, string type, string desc) { SetBalance(GetBalance() + amount, type, desc); }

    public static void SubtractCurrency(int amount, string type, string desc)
    {
        if (amount > GetBalance())
            Debug.Log("[GWallet] refused " + type + " of " + amount + ": balance is " + GetBalance());
        else
            SetBalance(GetBalance() - amount, type, desc);
    }

    static void SetBalance(int balance, string type, string desc)
    {
        File.WriteAllText(BalanceFile, balance.ToString());
        Debug.Log("[GWallet] " + type + " (" + desc + "): balance " + balance);
    }

    public static void AddSoftCurrency(int amount, string type, string desc) { Debug.Log("[GWallet] soft " + type + " +" + amount + " (" + desc + ")"); }
    public static void SubtractSoftCurrency(int amount, string type, string desc) { Debug.Log("[GWallet] soft " + type + " -" + amount + " (" + desc + ")"); }
}
