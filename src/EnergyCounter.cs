/*
 * Prices creating an object of one type: GetEnergyCost rounds mass times cost per mass up, so mass
 * 7 at 0.5 costs 4.
 */
using UnityEngine;


[System.Serializable]
public class EnergyCounter
{
    [SerializeField]
    PlayObjectType _objectType;
    [SerializeField]
    float _energyCostPerMass;


    public PlayObjectType GetObjectType()
    {
        return _objectType;
    }
    public float EnergyPerMass
    { get
        {
            return _energyCostPerMass;
        }
    }

    public int GetEnergyCost(int mass)
    {
        return Mathf.CeilToInt(mass * _energyCostPerMass);
    }
}
