/*
 * Wraps EasyMobile in-app purchasing. It maps game product enums to store product names and
 * payouts, starts purchases, and credits the player profile when they complete. Purchases that
 * complete before this component awakes are queued (after ListenForPreInitPurchases) and rewarded
 * in Awake. Completion flows through one static event whose default subscriber,
 * PerformPurchasedProductFunctionality, grants the rewards. A caller's callback is added for each
 * purchase, and after every completion or failure the event is reset to the default subscriber, so
 * added callbacks fire once. Only the first instance stays active; any later one destroys its own
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using EasyMobile;
using System.Globalization;

public class IAPHandler : MonoBehaviour
{
    /// <summary>
    /// product is null when the requested product name was not found.
    /// </summary>
    public delegate void PurchaseCompleted(bool success, IAPProduct product);
    static IAPHandler instance = null;

    /// <summary>
    /// The event is shared by all purchases: it is invoked on each completion or failure and then
    /// cleared back to PerformPurchasedProductFunctionality alone.
    /// </summary>
    private static event PurchaseCompleted OnPurchaseCompleted;

    static System.Action<IAPProduct> PreInitCallback_1;
    static System.Action<IAPProduct> PreInitCallback_2;
    static System.Action<IAPProduct> PreInitCallback_3;

    /// <summary>
    /// This holds products reported complete before the handler instance exists.
    /// </summary>
    static Queue<IAPProduct> purchaseQueue = new Queue<IAPProduct>();
    static PurchaseCompleted PreInitCallback_1_Function;
    static PurchaseCompleted PreInitCallback_2_Function;
    static PurchaseCompleted PreInitCallback_3_Function;

    static Dictionary<string, int> productDictionary = new Dictionary<string, int>();

    static PurchaseCompleted DisplayRateOfferCallback_1;
    static PurchaseCompleted DisplayRateOfferCallback_2;

    public static void ListenForPreInitPurchases()
    {
        // This must be undone with StopListeningForPreInitPurchases, which Awake calls before
        // attaching the live handlers.
        InAppPurchasing.PurchaseCompleted += AddToPurchaseQueue;
    }

    public static void StopListeningForPreInitPurchases()
    {
        InAppPurchasing.PurchaseCompleted -= AddToPurchaseQueue;
    }

    public static void AddToPurchaseQueue(IAPProduct product)
    {
        purchaseQueue.Enqueue(product);
    }

    public static void CallPurchaseQueue()
    {
        // Queued products count as successful and are rewarded directly, bypassing
        // OnPurchaseCompleted, so no caller callbacks run for them.
        while (purchaseQueue.Count > 0)
        {
            IAPProduct product = purchaseQueue.Dequeue();
            PerformPurchasedProductFunctionality(true, product);
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }
        // Queuing stops before the live handlers subscribe, so later completions go only through
        // InAppPurchasing_PurchaseCompleted.
        StopListeningForPreInitPurchases();
        InAppPurchasing.InitializeFailed += InAppPurchasing_InitializeFailed;
        InAppPurchasing.PurchaseCompleted += InAppPurchasing_PurchaseCompleted;
        InAppPurchasing.PurchaseFailed += InAppPurchasing_PurchaseFailed;
        InAppPurchasing.PromotionalPurchaseIntercepted += PromotionalPurchaseIntercept;
        OnPurchaseCompleted += PerformPurchasedProductFunctionality;
        
        IsReady();
        // The queue is flushed after the live handlers are attached, so rewards from before Awake
        // are granted here.
        CallPurchaseQueue();
    }

    public static bool IsReady()
    {
        // Calling IsReady also triggers initialization when needed; it returns whatever
        // IsInitialized reports right after that request.
        if (!InAppPurchasing.IsInitialized())
            InAppPurchasing.InitializePurchasing();

        return InAppPurchasing.IsInitialized();
    }

    private void InAppPurchasing_InitializeFailed()
    {
        Debug.LogWarning("Could not initialize IAPs!");
    }

    private void InAppPurchasing_PurchaseCompleted(IAPProduct obj)
    {
        if (OnPurchaseCompleted != null)
        {
            // All current subscribers run with success: the default reward handler plus any
            // per-purchase callback or VFX handler.
            OnPurchaseCompleted(true, obj);
        }
        // Clearing drops the one-off callbacks; the reward handler is then added back so the next
        // purchase still pays out.
        OnPurchaseCompleted = null;
        OnPurchaseCompleted += PerformPurchasedProductFunctionality;
    }

    private void InAppPurchasing_PurchaseFailed(IAPProduct obj)
    {
        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(false, obj);
        }
        // A failure follows the same reset, so a caller's callback is also consumed when a
        // purchase fails.
        OnPurchaseCompleted = null;
        OnPurchaseCompleted += PerformPurchasedProductFunctionality;
    }

    public static IAPProductInfo GetProductInfo(IAPProductTypes productType)
    {
        IAPProductInfo returnProductInfo = new IAPProductInfo();

        ProductMetadata metadata = InAppPurchasing.GetProductLocalizedData(ProductTypeToEMName(productType));
        // If no metadata is found, the returned info keeps its default field values.
        if (metadata != null)
        {
            string localizedTitle = metadata.localizedTitle;
            int titleLength = localizedTitle.Length + 1;
            int titleIndex = localizedTitle.IndexOf('(');
            if (titleIndex > 0)
            {
                titleLength = titleIndex;
            }
            
            // The key is built from the enum name, e.g. "Store/CurrencyTeir2".
            returnProductInfo.localizationKey = "Store/" + productType.ToString();
            returnProductInfo.payout = GetProductPremiumPayout(productType);
            returnProductInfo.price = metadata.localizedPriceString;
        }

        return returnProductInfo;
    }

    public static void PurchaseProduct(IAPProductTypes productType, PurchaseCompleted callback)
    {
        Purchase(ProductTypeToEMName(productType), callback);
    }

    /// <summary>
    /// Returns IAPProductTypes as strings that directly correspond to the corresponding names of the enum cases
    /// </summary>
    private static string ProductTypeToEMName(IAPProductTypes productType)
    {
        // These names must match the products configured in EasyMobile and must mirror
        // EMNameToProductType. An unmapped enum logs an error and returns an empty string.
        switch (productType)
        {
            case IAPProductTypes.CurrencyTeir1:
                return "Some Chunks";
            case IAPProductTypes.CurrencyTeir2:
                return "Gold Pile";
            case IAPProductTypes.CurrencyTeir3:
                return "Bag O' Gold";
            case IAPProductTypes.CurrencyTeir4:
                return "Cart Full";
            case IAPProductTypes.CurrencyTeir5:
                return "Big Haul";
            case IAPProductTypes.CurrencyTeir6:
                return "Motherload";
            case IAPProductTypes.StarterPack:
                return "Starter Pack";
            default:
                Debug.LogError("Error - Product not set up!: " + productType);
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the IAPProductTypes value that corresponds to the given product name
    /// </summary>
    private static IAPProductTypes EMNameToProductType(string emName)
    {
        // Reverse of ProductTypeToEMName. An unknown name logs an error and falls back to
        // CurrencyTeir1.
        switch(emName)
        {
            case "Some Chunks":
                return IAPProductTypes.CurrencyTeir1;
            case "Gold Pile":
                return IAPProductTypes.CurrencyTeir2;
            case "Bag O' Gold":
                return IAPProductTypes.CurrencyTeir3;
            case "Cart Full":
                return IAPProductTypes.CurrencyTeir4;
            case "Big Haul":
                return IAPProductTypes.CurrencyTeir5;
            case "Motherload":
                return IAPProductTypes.CurrencyTeir6;
            case "Starter Pack":
                return IAPProductTypes.StarterPack;
            default:
                Debug.LogError("Error - not a product type!: " + emName);
                return IAPProductTypes.CurrencyTeir1;
        }
    }

    public static int GetProductPremiumPayout(IAPProductTypes productType)
    {
        // Premium currency granted per product. StarterPack gives 160 premium plus 400 scrap from
        // GetProductScrapPayout.
        switch(productType)
        {
            case IAPProductTypes.CurrencyTeir1:
                return 25;
            case IAPProductTypes.CurrencyTeir2:
                return 160;
            case IAPProductTypes.CurrencyTeir3:
                return 400;
            case IAPProductTypes.CurrencyTeir4:
                return 850;
            case IAPProductTypes.CurrencyTeir5:
                return 2200;
            case IAPProductTypes.CurrencyTeir6:
                return 4600;
            case IAPProductTypes.StarterPack:
                return 160;
            default:
                Debug.LogError("Error - Product not set up!: " + productType);
                return 0;
        }
    }

    public static int GetProductScrapPayout(IAPProductTypes productType)
    {
        // Only StarterPack grants scrap; every other product returns 0.
        switch (productType)
        {
            case IAPProductTypes.StarterPack:
                return 400;
            default:
                return 0;
        }
    }

    private static void Purchase(string productName, PurchaseCompleted callback)
    {
        IAPProduct product = InAppPurchasing.GetIAPProductByName(productName);
        if(product != null)
        {
            // The callback joins the shared event before the purchase starts, so the next
            // completion or failure handler invokes it.
            OnPurchaseCompleted += callback;
            InAppPurchasing.Purchase(productName);
        }
        else
        {
            Debug.LogWarning("Could not find a product with the name: " + productName);
            // When the product is missing, the callback gets an immediate failure with a null
            // product. The event is then reset, as after a normal failure.
            OnPurchaseCompleted += callback;
            OnPurchaseCompleted(false, null);
            OnPurchaseCompleted = null;
            OnPurchaseCompleted += PerformPurchasedProductFunctionality;
        }
    }

    private static void PromotionalPurchaseIntercept(IAPProduct product)
    {
        // A promotional purchase (one started from Apple's store page) adds a one-shot currency
        // VFX for the next completion before EasyMobile is told to continue.
        OnPurchaseCompleted += TriggerOutOfStoreVFX;
        InAppPurchasing.ContinueApplePromotionalPurchases();
    }

    private static void PerformPurchasedProductFunctionality(bool success, IAPProduct product)
    {
        if (success && product != null)
        {
            IAPProductTypes productType = EMNameToProductType(product.Name);
            // A limited-time offer that was already claimed returns before analytics and payouts,
            // so it is not rewarded twice.
            if (PlayerProfileHandler.GetLimitedTimeOfferProfile().IsProductLimitedTimeOffer(productType) && PlayerProfileHandler.GetLimitedTimeOfferProfile().OfferClaimed(productType))
            {
                return;
            }

            ProductMetadata metadata = InAppPurchasing.GetProductLocalizedData(ProductTypeToEMName(productType));

            // The invariant culture keeps the price's decimal separator as '.' whatever the device
            // locale.
            AnalyticsHandler.ProductPurchased(product.Id, metadata.localizedPrice.ToString(CultureInfo.InvariantCulture), metadata.isoCurrencyCode);

            int premiumPayout = GetProductPremiumPayout(productType);
            int scrapPayout = GetProductScrapPayout(productType);

            if(PlayerProfileHandler.GetLimitedTimeOfferProfile().IsProductLimitedTimeOffer(productType))
            {
                // The offer is marked claimed before payouts, so the check above blocks any repeat
                // completion for the same offer.
                PlayerProfileHandler.GetLimitedTimeOfferProfile().ClaimOffer(productType);
            }

            ActivateSpecialProductEffects(productType);

            if (premiumPayout > 0)
            {
                PlayerProfileHandler.ChangePlayerProfile_Premium(premiumPayout);
            }

            if(scrapPayout > 0)
            {
                PlayerProfileHandler.ChangePlayerProfile_Scrap(scrapPayout);
            }
        }
    }

    static void ActivateSpecialProductEffects(IAPProductTypes productType)
    {
        if(productType == IAPProductTypes.StarterPack)
        {
            // StarterPack also activates the dog bonus on top of its currency payouts.
            PlayerProfileHandler.GetDogBonusProfile().ActivateDogBonus();
        }
    }

    static void TriggerOutOfStoreVFX(bool success, IAPProduct product)
    {
        // Failed purchases play no effect.
        if (success == false)
            return;

        IAPProductTypes productType = EMNameToProductType(product.Name);

        int currencyAmount = GetProductPremiumPayout(productType);
        float sizeMultiplier = Mathf.Clamp((productType.GetHashCode() + 1) / 2, 1, 2);

        // The particles start from the screen centre, using integer halves of the screen size.
        Vector2 anchor = new Vector2(Screen.width / 2, Screen.height / 2);

        if(currencyAmount > 0)
        {
            float playCount = Mathf.Max(25, currencyAmount / 10);
            CurrencyParticleSystem particle = CurrencyParticleSystemHandler.PlayPremiumParticleWithTopBarWithScrap(anchor);
            if (particle != null)
                particle.GetCanvas().sortingOrder = 4;
        }

        int scrapAmount = GetProductScrapPayout(productType);

        // Scrap particles play only for products with a scrap payout, which here means
        // StarterPack.
        if (scrapAmount > 0)
        {
            float playCount = Mathf.Max(25, scrapAmount / 10);
            CurrencyParticleSystem scrapParticle = CurrencyParticleSystemHandler.PlayScrapParticleWithTopBarWithPremium(anchor);
            if (scrapParticle != null)
                scrapParticle.GetCanvas().sortingOrder = 4;
        }
    }
}
