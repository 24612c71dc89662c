using UnityEngine;

/// <summary>
/// Total is base plus modifiers. For example, base 10 with mods -3 gives 7. The sum is plain int
/// addition.
/// </summary>
public struct FloatModifycable
{
    public int baseValue;
    public int modsValue;

    public FloatModifycable(int baseValue, int modsValue = 0)
    {
        this.baseValue = baseValue;
        this.modsValue = modsValue;
    }

    public int Total { get { return this.baseValue + this.modsValue; } }
}

public struct IntModifycable
{
    public int baseValue;
    public int modsValue;

    public IntModifycable(int baseValue, int modsValue = 0)
    {
        this.baseValue = baseValue;
        this.modsValue = modsValue;
    }

    public int Total { get { return this.baseValue + this.modsValue; } }
}
