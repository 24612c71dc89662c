/*
 * Lists PurchaseController's products one per line as name, price and state. The list is refreshed
 * when the shop is selected and after every finished purchase, and Buy passes a product key on to
 * PurchaseController.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop panel: lists the products with name, price and state; its buy buttons ask the
/// PurchaseController.
/// </summary>
public class UIShop : ControllerBase
{
    [SerializeField] Text txt_products;

    public static UIShop Instance { get; protected set; }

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

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        MenuController.OnSelectShop += UpdateProducts;
        PurchaseController.OnPurchaseFinished += OnPurchaseFinished;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        MenuController.OnSelectShop -= UpdateProducts;
        PurchaseController.OnPurchaseFinished -= OnPurchaseFinished;
    }

    public void Buy(string key)
    {
        // With no PurchaseController the click is dropped without notice.
        PurchaseController.Instance?.Buy(key);
    }

    public void UpdateProducts()
    {
        if (PurchaseController.Instance == null || txt_products == null)
            return;
        // The text is rebuilt whole each time, so products no longer returned disappear from it.
        string text = "";
        foreach (ShopProductData product in PurchaseController.Instance.GetProducts())
            text += product.GetName() + " " + product.GetPrice() + " " + product.GetState() + "\n";
        txt_products.text = text;
    }

    private void OnPurchaseFinished(ShopProductData product, bool paid)
    {
        // The outcome is ignored: paid or not, the whole list is redrawn.
        UpdateProducts();
    }
}
