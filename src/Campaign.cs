/*
 * Serialized description of one campaign: its id, team class, name, icon, an opened flag and an
 * ordered list of LevelData. Open and Close change only the flag here. Level lookups either search
 * by level number or take the list ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Campaign : OverridableMonoBehaviour
{
    [SerializeField]
    private int _id;
    [SerializeField]
    private TeamClass _teamClass;
    [SerializeField]
    private string _name;
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private bool _isOpened = false;
    [SerializeField]
    private List<LevelData> _levels = new List<LevelData>();

    public bool IsOpened => _isOpened;

    public int GetId()
    {
        return _id;
    }

    public TeamClass GetTeamClass()
    {
        return _teamClass;
    }

    public string GetName()
    {
        return _name;
    }

    public Sprite GetIcon()
    {
        return _icon;
    }

    public List<LevelData> GetLevels()
    {
        return _levels;
    }

    /// <summary>
    /// Matches on each level's own number, not its list position; the first match wins and null
    /// means no level has that number.
    /// </summary>
    public LevelData GetLevel(int number)
    {
        foreach (var level in _levels)
            if (level.GetNumber() == number)
                return level;

        return null;
    }

    /// <summary>
    /// First and last go by list order, not by level number; both return null for an empty list.
    /// </summary>
    public LevelData GetFirstLevel()
    {
        return _levels.Count > 0 ? _levels[0] : null;
    }

    public LevelData GetLastLevel()
    {
        return _levels.Count > 0 ? _levels[_levels.Count - 1] : null;
    }

    public void Open()
    {
        _isOpened = true;
    }

    public void Close()
    {
        _isOpened = false;
    }
}
