/*
 * Serializable map size option set up in the inspector, holding a name, size, player cap and icon,
 * with only the player cap changeable from code.
 */
using UnityEngine;

[System.Serializable]
public class MapSizeData
{
    [SerializeField] string _name;
    [SerializeField] int _size;
    [SerializeField] int _maxPlayers;
    [SerializeField] Sprite _icon;

    public MapSizeData()
    {

    }

    public string GetName()
    {
        return _name;
    }

    public int GetSize()
    {
        return _size;
    }

    public int GetMaxPlayers()
    {
        return _maxPlayers;
    }

    public Sprite GetIcon()
    {
        return _icon;
    }

    public void SetMaxPlayers(int maxPlayers)
    {
        _maxPlayers = maxPlayers;
    }
}
