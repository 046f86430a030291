/*
 * Keeps the game's in-app product list, loaded once from a settings asset, and tracks which
 * products are owned. The first access to instance loads the asset, clears stale purchase data,
 * restores owned tiers from local preferences and then sets the sticky "everything unlocked" flag.
 * Purchase, restore and store-price updates flow in through SetBundleAsBought and UpdateProduct,
 * which mark a tier and write it back to the cache. Queries by product name or bundle answer from
 * the in-memory tiers, except subscriptions and premium, which ask IAPProxyController for live
 * expiry or status.
 */
using FullInspector;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using RENNOVIA.Services.IAP;
using RENNOVIA.Services.Monetisation;

public class InAppProducts : BaseScriptableObject<FullSerializerSerializer>
{
    // const
    private const string assetName = "InAppProducts";
    private const string subPath = "Settings/";
    public const string purchaseAllRemoteKey = "android_rennovia_iap_purchaseAll";
    // static
    private static InAppProducts _instance = null;

    [InspectorMargin(20)]
    [InspectorHeader("Список продуктов")]
    [InspectorOrder(1)]
    [SerializeField]
    [ShowInInspector]
    private List<IAPProduct> _products = new List<IAPProduct>();

    /// <summary>
    /// Sticky flag: once any CanUnlockAll product is free or bought, unlock queries return true for
    /// every product. Nothing in this class sets it back to false once it is true.
    /// </summary>
    [NonSerialized]
    private bool isAllUnlocked = false;

    public static InAppProducts instance
    {
        get
        {
            if (_instance == null)
            {
                // Loads the asset whose name is chosen for the active platform, so each platform
                // can ship its own product list.
                _instance = MgUnityHelper.CreateFromResources<InAppProducts>(subPath, PrjSettings.GetAssetNameToActivePlatform(assetName), ".asset");

                // Clearing comes before the cache is read, so the restored purchases are applied
                // to freshly cleaned tiers and are not wiped afterwards.
                _instance.CleanSerializedData();
                _instance._InitCache();
            }
            return _instance;
        }
    }

    [System.Obsolete("use InAppProducts.instance")]
    public static InAppProducts Instance { get { return instance; } }

    public void DoRunInit()
    {
    }

    //Чистим старый мусор из покупок
    [InspectorButton]
    public void CleanSerializedData()
    {
        foreach (var product in _products)
        {
            product.CleanData();
        }
    }

    private static MgLocalPrefs _localPrefs = null;
    /// <summary>
    /// Cached reference to MgLocalPrefs.instance, fetched on first use. Every purchase record in
    /// this class goes through it.
    /// </summary>
    private static MgLocalPrefs localPrefs
    {
        get
        {
            if (_localPrefs == null)
            {
                _localPrefs = MgLocalPrefs.instance;
            }
            return _localPrefs;
        }
    }


    [InspectorDivider]
    [InspectorMargin(12)]
    [InspectorTooltip("Мин. свободное место(Mb) на устройстве, необходимое для запуска диалога встроеных покупок!")]
    [InspectorOrder(3)]
    public int minFreeSpace = 15;

    //-------------------Cache--------------------------
    private void _InitCache()
    {
        // The JSON cache is read first, then the per-bundle integer flags. Any bundle found only
        // as a flag is written into the JSON cache, so later launches find it there.
        ReadDataFromCache();
        _GetProductsFromLocalCache_OldVersion();
    }

    // записывает данные в кэш
    public void WriteDataToCache()
    {
        // Saves only bought or active tiers of paid, non-premium products. Unowned tiers are never
        // written, so a missing key means "not bought".
        foreach (var product in _products)
        {
            if (product.isFree || product.Premium || !product.isBought)
            {
                continue;
            }
            foreach (var baseProd in product.tires)
            {
                if (baseProd.isBoughtOrActive)
                {
                    WriteBaseProductToCache(baseProd);
                }
            }
        }
    }

    // считывает данные из кэша
    public void ReadDataFromCache()
    {
        foreach (var product in _products)
        {
            if (product.isFree || product.Premium)
            {
                continue;
            }
            foreach (var baseProd in product.tires)
            {
                // Looks up the record stored under the tier's bundle plus the "_IAPBaseProduct"
                // suffix. A tier is updated only when its cached copy is marked bought or active,
                // so the cache can add ownership but never remove it.
                IAPBaseProduct prodFromCache = ReadBaseProductFromCache(baseProd.bundle);
                if (prodFromCache != null && prodFromCache.isBoughtOrActive)
                {
                    prodFromCache.CopyTo(baseProd, true, false, false);
                }
            }
        }
        // Recomputed here because restored tiers can make a CanUnlockAll product count as bought.
        CheckUnlockAll();
    }

    private void WriteBaseProductToCache(IAPBaseProduct baseProduct)
    {
        if (string.IsNullOrEmpty(baseProduct.bundle) || !baseProduct.isBoughtOrActive)
        {
            return;
        }

        DebugUILog("WriteBaseProductToCache() : " + baseProduct.bundle);
        // Each tier is stored as JSON under "<bundle>_IAPBaseProduct". For example, bundle "pack1"
        // is stored at "pack1_IAPBaseProduct". The save is forced right away, so a purchase is
        // kept even if the app quits straight after.
        string json = JsonUtility.ToJson(baseProduct);
        localPrefs.SetValue(baseProduct.bundle + "_IAPBaseProduct", json);

        DebugUILog(baseProduct.ToString());
        localPrefs.Save(true);
    }

    private IAPBaseProduct ReadBaseProductFromCache(string bundle)
    {
        if (string.IsNullOrEmpty(bundle) && !localPrefs.HasKey(bundle + "_IAPBaseProduct"))
        {
            return null;
        }

        string json = string.Empty;
        if (!localPrefs.GetValue(bundle + "_IAPBaseProduct", ref json))
        {
            return null;
        }

        // The JSON overwrites a placeholder instance. The result is then checked, so a stored
        // record with no bundle or no purchase counts as absent.
        IAPBaseProduct baseProduct = new IAPBaseProduct("dummy");
        JsonUtility.FromJsonOverwrite(json, baseProduct);
        // если покупки не было
        if (string.IsNullOrEmpty(baseProduct.bundle) || !baseProduct.isBoughtOrActive)
        {
            return null;
        }

        DebugUILog("ReadBaseProductFromCache: \n" + baseProduct);
        return baseProduct;
    }

    //2017-05-02 Старый способ записи покупок в кэш
    private void _GetProductsFromLocalCache_OldVersion()
    {
        foreach (var product in _products)
        {
            if (product.isFree || product.Premium)
            {
                continue;
            }
            foreach (var bundle in product.GetAllBundles())
            {
                // Checks two places for an integer stored under the bare bundle name: MgLocalPrefs
                // first, then Unity PlayerPrefs. A value above zero in either marks the tier
                // bought and copies it into the JSON cache.
                var iprod = 0;
                // Поиск в новом формате кэша
                if (localPrefs.GetInt(bundle, ref iprod) && iprod > 0)
                {
                    product.SetBundleAsBought(bundle);
                    WriteBaseProductToCache(product.GetBaseProduct(bundle));
                    DebugUILog("_GetProductsFromLocalCache_OldVersion: " + bundle + " is bought");
                }
                // Поиск в старом формате кэша
                else if (PlayerPrefs.GetInt(bundle, 0) > 0)
                {
                    product.SetBundleAsBought(bundle);
                    WriteBaseProductToCache(product.GetBaseProduct(bundle));
                    DebugUILog("_GetProductsFromLocalCache_OldVersion: " + bundle + " is bought");
                }
            }
        }
        CheckUnlockAll();
    }

    //------------------End Cache ------------------

    // при существовании продукта, способного разблокировать всё (CanUnlockAll),и при покупке этого продукта всё покупается
    public void CheckUnlockAll()
    {
        // Returns early once the flag is set, so the flag can only go from false to true across
        // calls.
        if (isAllUnlocked)
        {
            return;
        }

        foreach (IAPProduct prod in _products)
        {
            if (prod.CanUnlockAll)
            {
                if (prod.isFree || prod.isBought)
                {
                    DebugUILog("CheckUnlockAll: All products is unlocked! ( by ", prod.productName, ")");
                    isAllUnlocked = true;
                    return;
                }
            }
        }
        isAllUnlocked = false;
    }

    // проверяет по названию продукта безлимит это или нет
    public bool GetUnlock(string productName)
    {
        if (isAllUnlocked)
            return true;

        if (!string.IsNullOrEmpty(productName))
        {
            IAPProduct iNapProd = _products.Find((obj) => 0 == string.CompareOrdinal(obj.productName, productName));
            if (iNapProd != null)
            {
                // For a subscription, ownership comes from the proxy's end date, not the stored
                // flag. DateTime.Compare(now, end) < 1 holds while now is earlier than or equal to
                // the end date. For example, an end date one hour from now gives -1, so the
                // product is unlocked.
                if (iNapProd.productType == IAPProductType.Subscription)
                {
                    var expDate = IAPProxyController.instance.GetSubscriptionEndDate(iNapProd.bundle);
                    return DateTime.Compare(DateTime.UtcNow, expDate) < 1;
                }
                // isFree is checked first, so a free product counts as unlocked even if none of
                // its tiers are marked.
                return iNapProd.isFree || iNapProd.isBought;
            }
        }

        return false;
    }

    // проверяет, куплен ли премиум
    public bool GetPremium()
    {
        // Uses the first product flagged Premium. Its current tier's bundle is passed to the
        // proxy, which alone decides premium status.
        var iNapProd = _products.Find((obj) => obj.Premium);

        return iNapProd != null && IAPProxyController.instance.GetPremium(iNapProd.currentTire.bundle);
    }

    public bool GetUnlockByID(string productID)
    {
        if (isAllUnlocked)
        {
            return true;
        }
        if (!string.IsNullOrEmpty(productID))
        {
            // Searches every product for a tier whose bundle matches the ID. The first product
            // that has one decides the result, judged by that single tier rather than by the
            // product's free flag or its other tiers.
            foreach (var iNapProd in _products)
            {
                IAPBaseProduct baseProduct = iNapProd.GetBaseProduct(productID);
                if (baseProduct != null)
                {
                    if (iNapProd.productType == IAPProductType.Subscription)
                    {
                        return IsSubscriptionWorks(productID);
                    }
                    return baseProduct.isBoughtOrActive;
                }
            }
        }
        return false;
    }

    public Dictionary<string, bool> GetTires(string productName)
    {
        if (string.IsNullOrEmpty(productName))
            return null;

        var iNapProd = _products.Find((obj) => obj.productName.Equals(productName));
        if (iNapProd == null)
            return null;

        // Maps each tier's bundle to its bought flag. Bundles must be unique within a product,
        // because Dictionary.Add throws on a duplicate key.
        Dictionary<string, bool> tires = new Dictionary<string, bool>(iNapProd.tires.Count);
        foreach (var tire in iNapProd.tires)
        {
            tires.Add(tire.bundle, tire.isBoughtOrActive);
        }

        return tires;
    }

    // возвращает актуальность подписки
    private bool IsSubscriptionWorks(string productID)
    {
        // Same rule as in GetUnlock: the subscription is active up to and including its end
        // instant.
        return DateTime.Compare(DateTime.UtcNow, IAPProxyController.instance.GetSubscriptionEndDate(productID)) < 1;
    }

    // возвращает информацию о подписке
    public SubscriptionInfo GetSubscriptionInfo(string productName)
    {
        if (string.IsNullOrEmpty(productName)) {
            return null;
        }
        var prod = _products.Find(x => string.CompareOrdinal(x.productName, productName) == 0);
        // A product must be a subscription with a non-empty current bundle before the proxy is
        // asked. Otherwise null is returned.
        if (prod != null && prod.productType == IAPProductType.Subscription && !string.IsNullOrEmpty(prod.bundle)) {
            return IAPProxyController.instance.GetSubscriptionInfo(prod.bundle);
        }
        return null;
    }
    public SubscriptionInfo GetSubscriptionInfo(IAPProduct product)
    {
        // Unlike the name-based overload, this skips the type and bundle checks and passes the
        // product's current bundle straight to the proxy.
        return product != null ? IAPProxyController.instance.GetSubscriptionInfo(product.bundle) : null;
    }

    public bool SetBundleAsBought(string bundle)
    {
        foreach (var prod in _products)
        {
            // The first product owning the bundle takes the purchase. Premium products always
            // refuse, so a premium bundle returns false here.
            if (prod.SetBundleAsBought(bundle))
            {
                // Sets the unlock-all flag at once, without a full CheckUnlockAll pass.
                isAllUnlocked |= prod.CanUnlockAll; // Добавлено для быстрой активации 
                WriteBaseProductToCache(prod.GetBaseProduct(bundle));
                return true;
            }
        }
        return false;
    }

    public IAPProduct GetPremiumProduct()
    {
        return _products.Find((obj) => obj.Premium);
    }

    // возвращает локализованную цену продукта
    public string GetLocalizedPrice(string productName)
    {
        if (!string.IsNullOrEmpty(productName))
        {
            IAPProduct iNapProd = _products.Find((obj) => 0 == string.CompareOrdinal(obj.productName, productName));
            if (iNapProd != null)
            {
                // Free products report an empty price, the same as an unknown name.
                if (!iNapProd.isFree)
                {
                    return iNapProd.priceString;
                }
            }
        }
        return string.Empty;
    }

    // возвращает данные о наборе продукта
    public IAPBaseProduct GetProductData(string productName)
    {
        if (!string.IsNullOrEmpty(productName))
        {
            var iNapProd = _products.Find((obj) => 0 == string.CompareOrdinal(obj.productName, productName));
            if (iNapProd != null)
            {
                // Returns a separate IAPBaseProduct built from the current tier, so callers do not
                // get the stored tier object itself.
                var retProduct = new IAPBaseProduct(iNapProd.currentTire);
                return retProduct;
            }
        }
        return null;
    }

    // обновление цены у полученного продукта
    public bool UpdateProduct(IAPBaseProduct source)
    {
        const bool boughtOrActiveStatus = true;

        if (source == null || string.IsNullOrEmpty(source.bundle))
        {
            return false;
        }
        foreach (var product in _products)
        {
            // Copy succeeds only for the product that has a tier with the same bundle, and premium
            // products are skipped. The incoming source, not the stored tier, is what gets written
            // to the cache, and only if source is marked bought or active.
            if (product.Premium || !product.Copy(source)) continue;
            {
                isAllUnlocked |= product.CanUnlockAll && product.isBought == boughtOrActiveStatus;
                WriteBaseProductToCache(source);
                return true;
            }
        }
        return false;
    }

    public void SendRestoreEvents()
    {
        foreach (IAPProduct prod in _products)
        {
            // When everything is unlocked, a restore event is sent for every product, not only the
            // bought ones. Events go out only if a listener is already registered under that event
            // name.
            if (isAllUnlocked || prod.isBought)
            {
                if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
                {
                    Messenger.Broadcast("mg_iapIdleRestored", true, prod.productName, true, string.Empty);
                }
            }
        }
    }

    //для фабрики
    public List<IAPProduct> GetInAppProducts()
    {
        // Leaves out free products.
        var retArray = new List<IAPProduct>(_products.Count);
        foreach (IAPProduct prod in _products)
        {
            if (!prod.isFree)
            {
                retArray.Add(prod);
            }
        }
        return retArray;
    }

    public List<string> GetAllProductNames(bool includeFree = true)
    {
        if (_products == null)
        {
            return null;
        }

        var retArray = new List<string>(_products.Count);
        foreach (IAPProduct prod in _products)
        {
            if (includeFree || !prod.isFree)
            {
                retArray.Add(prod.productName);
            }
        }
        return retArray;
    }

    public List<string> GetAllBoughtProductNames(bool includeFree = true)
    {
        if (_products == null)
        {
            return null;
        }

        var retArray = new List<string>(_products.Count);
        foreach (IAPProduct prod in _products)
        {
            // isBought is always true for free products, so includeFree alone decides whether they
            // appear.
            if (prod.isBought)
            {
                if (includeFree || !prod.isFree)
                {
                    retArray.Add(prod.productName);
                }
            }
        }
        return retArray;
    }


    // возвращает идентификатор платёжного сервиса
    public string GetInAppProductID(string productName)
    {
        if (!string.IsNullOrEmpty(productName))
        {
            var iNapProd = _products.Find((obj) => 0 == string.CompareOrdinal(obj.productName, productName));
            if (iNapProd != null)
            {
                return iNapProd.bundle;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Market region that decides which tier each product uses.
    /// </summary>
    private CyreDorCountryCode _countryCode;

    public CyreDorCountryCode CountryCode
    {
        get { return _countryCode; }
        set
        {
            // Setting the same code again does nothing, so tiers are re-chosen only when the
            // region actually changes.
            if (this._countryCode != value)
            {
                this._countryCode = value;
                CountryCodeUpdate();
            }
        }
    }

    private bool CountryCodeUpdate()
    {
        bool t = false;
        if (_products != null)
        {
            foreach (var prod in this._products)
            {
                // Every product is updated, and t records whether any of them switched tier.
                t |= prod.UpdateCountryCode(this._countryCode);
            }
        }
        return t;
    }

    private static void DebugUILog(params string[] text)
    {
    }

    public static void PrintAllProducts()
    {
    }

    private void DoPrintAllProducts()
    {

    }
}
