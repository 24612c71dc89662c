/*
 * Looks up skins in the pack list set in the editor: a team's standard pack, or a skin by its id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skin packs: each team's standard pack, and any skin by id.
/// </summary>
public class SkinController : ControllerBase
{
    [SerializeField] private List<SkinPack> _packs = new List<SkinPack>();

    public static SkinController Instance { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public SkinPack GetStandartTeamSkinPack(TeamClass teamClass)
    {
        // Returns the first pack, in list order, that is standard and has a team of that class.
        // Packs with no team are skipped, and no match gives null.
        return _packs.Find(p => p.Standart && p.Team != null && p.Team.TeamClass == teamClass);
    }

    public SkinPack GetStandartTeamSkinPack(Team team)
    {
        return team == null ? null : GetStandartTeamSkinPack(team.TeamClass);
    }

    public Skin GetSkin(int id)
    {
        // Packs are searched in list order, so if two packs share a skin id, the earlier pack's
        // skin is returned.
        foreach (SkinPack pack in _packs)
        {
            Skin skin = pack.GetSkin(id);
            if (skin != null)
                return skin;
        }
        return null;
    }
}
