/*
 * Describes a team by its TeamClass, serialized display data and a friend-zone number used to
 * group allies. Each static property builds a fresh instance on every access, with default display
 * data. IsFriend counts teams of the same class as friends and otherwise compares positive
 * friend-zone numbers. Clone gives a shallow copy.
 */
using UnityEngine;

/*
* Системник, регулирующий принадлежность объектов и игроков к разным командам
*/

[System.Serializable]
public class Team

{
    [SerializeField] private int _friendZoneNum = 0;
    [SerializeField] private Sprite _icon;
    [SerializeField] private Color _color;
    [SerializeField] private bool _isSelectable = false;
    [SerializeField] private TeamClass teamClass = TeamClass.NoSelect;

    public Team(TeamClass teamClass)
    {
        this.teamClass = teamClass;
    }

    public static Team Red { get { return new Team(TeamClass.Red); } }
    public static Team Blue { get { return new Team(TeamClass.Blue); } }
    public static Team White { get { return new Team(TeamClass.White); } }
    public static Team Violet { get { return new Team(TeamClass.Violet); } }
    public static Team Neutral { get { return new Team(TeamClass.Neutral); } }
    public static Team NoSelect { get { return new Team(TeamClass.NoSelect); } }

    /// <summary>
    /// Id is the enum's numeric value, so it follows the values declared in TeamClass.
    /// </summary>
    public int Id { get { return (int)teamClass; } }
    public TeamClass TeamClass { get { return teamClass; } }

    public Sprite GetIcon()
    {
        return _icon;
    }

    public Color GetColor()
    {
        return _color;
    }

    public bool IsSelectable()
    {
        return _isSelectable;
    }

    public int GetFriendZone()
    {
        return _friendZoneNum;
    }

    public void SetFriendZone(int num)
    {
        _friendZoneNum = num;
    }

    public void SetColor(Color color)
    {
        _color = color;
    }

    public void SetIsSelectable(bool value)
    {
        _isSelectable = value;
    }

    public void SetIcon(Sprite sprite)
    {
        _icon = sprite;
    }

    /// <summary>
    /// Example: Red with zone 2 and Blue with zone 2 are friends. If this team's zone is 0 or
    /// below, only the same class counts, even when the other team's zone is equal.
    /// </summary>
    public bool IsFriend(Team team)
    {
        if (team.TeamClass == teamClass) return true;

        if (_friendZoneNum <= 0) return false;

        if (team.GetFriendZone() == _friendZoneNum) return true;

        return false;
    }

    /// <summary>
    /// MemberwiseClone copies fields shallowly, so the clone shares the same Sprite reference,
    /// while Color and the enum are copied by value.
    /// </summary>
    public Team Clone()
    {
        return (Team)this.MemberwiseClone();
    }
}
