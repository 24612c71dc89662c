/// <summary>
/// A Purchased product that isn't consumable can't be bought again.
/// </summary>
public enum ProductState
{
    NotPurchased,
    Purchased
}
