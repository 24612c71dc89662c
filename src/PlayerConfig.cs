using System;
using UnityEngine;

/// <summary>
/// What a player starts with and may do: energy, its production factor, where it spawns and what it
/// can launch. Each player works on its own clone.
/// </summary>
[Serializable]
public class PlayerConfig
{
    [SerializeField] private int _startEnergy = 100;
    [SerializeField] private int _maxEnergy = 1000;
    [SerializeField] private float _energyProductionFactor = 1f;
    [SerializeField] private SpawnPointRelativeType _spawnPointRelativeType = SpawnPointRelativeType.ToRandom;
    [SerializeField] private int _spawnPointNumber = 1;
    [SerializeField] private CreatableObjectsTemplate _creatableObjects = new CreatableObjectsTemplate();

    /// <summary>
    /// A new config with the default values.
    /// </summary>
    public static PlayerConfig Standart
    {
        get { return new PlayerConfig(); }
    }

    public SpawnPointRelativeType SpawnPointRelativeType
    {
        get { return _spawnPointRelativeType; }
    }

    public int GetStartEnergy()
    {
        return _startEnergy;
    }

    public int GetMaxEnergy()
    {
        return _maxEnergy;
    }

    public float GetEnergyProductionFactor()
    {
        return _energyProductionFactor;
    }

    public void SetEnergyProductionFactor(float f)
    {
        _energyProductionFactor = f;
    }

    public int GetSpawnPointNumber()
    {
        return _spawnPointNumber;
    }

    public CreatableObjectsTemplate GetCreatableObjectsTemplate()
    {
        return _creatableObjects;
    }

    public PlayerConfig Clone()
    {
        PlayerConfig clone = (PlayerConfig)MemberwiseClone();
        clone._creatableObjects = _creatableObjects.Clone();
        return clone;
    }
}
