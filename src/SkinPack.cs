/*
 * Groups the skins of one team under a name and id. Lookups scan the list linearly and return the
 * first skin that matches an object type or id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ОДИН конкретный пак моделей (skin'ов)
/// </summary>
public class SkinPack : OverridableMonoBehaviour
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private int _id = 0;
    [SerializeField]
    private Team _team;
    [SerializeField]
    private bool _standart = false;
    [SerializeField]
    private bool _selectable;
    [SerializeField]
    private List<Skin> skins = new List<Skin>();

    #region properties
    public string Name { get { return _name; } }
    public int Id { get { return _id; } }
    public Team Team { get { return _team; } }
    public bool Standart { get { return _standart; } }
    public bool IsSelectable { get { return _selectable; } }
    #endregion


    #region API
    public Skin GetSkin(PlayObjectType objType)
    {
        // When several skins share a type, the earlier one in the list wins, and no match returns
        // null.
        for (int i = 0; i < skins.Count; ++i)
        {
            var skin = skins[i];

            if (skin.ObjectType == objType)
                return skin;
        }

        return null;
    }

    public Skin GetSkin(int id)
    {
        // Ids are not checked for uniqueness, so the same first-match rule applies.
        for (int i = 0; i < skins.Count; ++i)
        {
            var skin = skins[i];

            if (skin.Id == id)
                return skin;
        }

        return null;
    }
    #endregion
}
