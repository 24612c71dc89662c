/*
 * Two small value types that pair a base value with an additive modifier sum, read through Total.
 * Being structs, they are copied on assignment, so changing a copy leaves the original unchanged.
 */
using UnityEngine;

/// <summary>
/// Total is base plus modifiers. For example, base 10 with mods -3.5 gives 6.5.
/// </summary>
public struct FloatModifycable
{
    public float baseValue;
    public float modsValue;

    public FloatModifycable(float baseValue, float modsValue = 0)
    {
        this.baseValue = baseValue;
        this.modsValue = modsValue;
    }

    public float Total { get { return this.baseValue + this.modsValue; } }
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

    /// <summary>
    /// Integer addition is unchecked by default in C#, so a sum beyond int.MaxValue wraps to a
    /// negative value.
    /// </summary>
    public int Total { get { return this.baseValue + this.modsValue; } }
}
