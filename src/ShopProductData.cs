using UnityEngine;
using System;

/// <summary>
/// Shop entry configured in the inspector; price and name are plain strings, while the description
/// is localized.
/// </summary>
[Serializable]
public class ShopProductData
{
    /// <summary>
    /// ключ, идентифицирующий продукт. Берется из списка консольных имен, добавленных в IAP Shop Setup в магазине
    /// </summary>
    [SerializeField]
    private string key;
    // consumable ли объект или нет
    [SerializeField]
    private bool consumable = false;
    // каким типом валюты измеряться количество бонусов
    [SerializeField]
    private CurrencyType currencyType;
    // состояние товара
    [SerializeField]
    private ProductState state;
    // цена в магазине
    [SerializeField]
    private string price;
    // локализованное имя
    [SerializeField]
    private string name;
    // локлизованное описание
    [SerializeField]
    private LocalizedString _desc;
    // иконка
    [SerializeField]
    private Sprite icon;

    #region API
    public string GetKey()
    {
        return key;
    }
    /// <summary>
    /// Consumable products can be bought repeatedly; non-consumables are owned once.
    /// </summary>
    public bool IsConsumable { get { return consumable; } }
    public CurrencyType GetCurrencyType()
    {
        return currencyType;
    }
    public ProductState GetState()
    {
        return state;
    }
    public string GetPrice()
    {
        return price;
    }
    public string GetName()
    {
        return name;
    }
    public string GetDescription()
    {
        return _desc.GetText();
    }
    public Sprite GetIcon()
    {
        return icon;
    }
    /// <summary>
    /// The only mutator; purchase flow updates the state here while the other fields stay as
    /// configured.
    /// </summary>
    public void UpdateState(ProductState state)
    {
        this.state = state;
    }
    #endregion
}
