/*
 * Serializable description of a map: its size data, the player count capped at the size's maximum,
 * its centre, and optional configured spawn points. GetStandartSpawnPointPosition places players
 * evenly on a circle around the centre at a fraction of the radius, and Map uses these positions
 * for every player number without a configured point.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapData
{
    [SerializeField]
    MapSizeData _sizeData;

    [SerializeField]
    int _players = 2;

    [SerializeField]
    List<SpawnPoint> _spawnPoints = new List<SpawnPoint>();

    [SerializeField]
    Vector2 _centr = Vector2.zero;

    /// <summary>
    /// Fraction of the radius at which standard spawn points sit; 0 puts them at the centre, 1 on
    /// the edge.
    /// </summary>
    [Range(0, 1)]
    public float _spawnDistanceFromCentrFactor = 0.5f;

    [SerializeField]
    [Range(0, 1)]
    float _forceMaxDistanceFactor = 0.5f;

    public MapData(MapSizeData sizeData, int players)
    {
        // Every constructor caps players at the size data's maximum.
        if(players > sizeData.GetMaxPlayers())
        {
            players = sizeData.GetMaxPlayers();
        }

        _sizeData = sizeData;
        _players = players;
        _centr = Vector2.zero;
    }

    public MapData(MapSizeData sizeData, int players, Vector2 centr)
    {
        if (players > sizeData.GetMaxPlayers())
        {
            players = sizeData.GetMaxPlayers();
        }

        _sizeData = sizeData;
        _players = players;
        _centr = centr;
    }

    public MapData(MapSizeData sizeData, int players, Vector2 centr, float spawnDistanceFromCentrFactor)
    {
        if (players > sizeData.GetMaxPlayers())
        {
            players = sizeData.GetMaxPlayers();
        }

        _sizeData = sizeData;
        _players = players;
        _centr = centr;
        _spawnDistanceFromCentrFactor = spawnDistanceFromCentrFactor;
    }

    public MapData(MapSizeData sizeData, int players, Vector2 centr, float spawnDistanceFromCentrFactor, float forceMaxDistanceFactor)
    {
        if (players > sizeData.GetMaxPlayers())
        {
            players = sizeData.GetMaxPlayers();
        }

        _sizeData = sizeData;
        _players = players;
        _centr = centr;
        _spawnDistanceFromCentrFactor = spawnDistanceFromCentrFactor;
        _forceMaxDistanceFactor = forceMaxDistanceFactor;
    }

    public List<SpawnPoint> GetSpawnPoints()
    {
        return _spawnPoints;
    }

    public float GetSize()
    {
        return _sizeData.GetSize();
    }

    public MapSizeData GetSizeData()
    {
        return _sizeData;
    }

    public void SetSizeData(MapSizeData _sizeData)
    {
        this._sizeData = _sizeData;
    }

    /// <summary>
    /// Caps the stored count again, since the size data may have changed through SetSizeData after
    /// construction.
    /// </summary>
    public int GetPlayersCount()
    {
        int maxPlayers = GetSizeData().GetMaxPlayers();

        if (_players > maxPlayers)
        {
            _players = maxPlayers;
        }

        return _players;
    }

    public void SetPlayersCount(int players)
    {
        int maxPlayers = GetSizeData().GetMaxPlayers();

        if (players > maxPlayers)
        {
            players = maxPlayers;
        }

        _players = players;
    }

    public Vector2 GetCentr()
    {
        return _centr;
    }

    public float GetForceMaxDistanceFactor()
    {
        return _forceMaxDistanceFactor;
    }

    public float GetSpawnMaxDistanceFactor()
    {
        return _spawnDistanceFromCentrFactor;
    }

    public Vector3 GetStandartSpawnPointPosition(int num)
    {
        if (num <= 0)
        {
            return Vector3.zero;
        }

        // 360 / count is integer division. With 4 players the step is 90, so numbers 1 to 4 give
        // 90, 180, 270 and 360 degrees. A result above 360 is wrapped with the modulo.
        float rotY = 360 / GetPlayersCount() * num;

        if (rotY > 360)
        {
            rotY %= 360;
        }

        // Example: size 100 and factor 0.5 give a distance of 50 / 2 = 25 from the centre.
        float distance = GetSize() / 2 * GetSpawnMaxDistanceFactor();

        // Rounding to four places turns values such as cos 90° into exactly 0.
        float x = (float)System.Math.Round(Mathf.Cos(rotY * Mathf.PI / 180), 4);
        float y = (float)System.Math.Round(Mathf.Sin(rotY * Mathf.PI / 180), 4);

        // The Vector2 result becomes a Vector3 with z of 0 on return.
        Vector2 position = GetCentr() + new Vector2(x, y) * distance;

        return position;
    }
}
