/// <summary>
/// Two currency kinds, Real and Virtual, valued 0 and 1 respectively.
/// </summary>
public enum CurrencyType
{
    Real,
    Virtual
}
