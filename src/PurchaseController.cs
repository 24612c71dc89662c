using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sells the shop's products through the phone's store. The store here is a stand-in that answers
/// unpaid, so a purchase changes nothing; a paid answer updates the product, and the no-ads
/// product turns ads off.
/// </summary>
public class PurchaseController : ControllerBase
{
    [SerializeField] List<ShopProductData> _products = new List<ShopProductData>();
    [SerializeField] string _noAdsProductKey = "no_ads";

    /// <summary>
    /// The store's answer to a purchase: true when it is paid. The stand-in store never pays.
    /// </summary>
    public static System.Func<ShopProductData, bool> Store = product => false;

    public static event System.Action<ShopProductData, bool> OnPurchaseFinished;

    public static PurchaseController Instance { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public List<ShopProductData> GetProducts()
    {
        return _products;
    }

    public void Buy(string key)
    {
        ShopProductData product = _products.Find(p => p.GetKey() == key);
        if (product == null || (!product.IsConsumable && product.GetState() == ProductState.Purchased))
            return;
        bool paid = Store(product);
        Debug.Log("purchase of " + key + ": " + (paid ? "paid" : "not paid"));
        if (paid)
        {
            product.UpdateState(ProductState.Purchased);
            if (key == _noAdsProductKey)
            {
                LocalPlayerData.SaveShowAd(false);
                ApplicationController.Instance?.EnableAds(false);
            }
        }
        OnPurchaseFinished?.Invoke(product, paid);
    }
}
