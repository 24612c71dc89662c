/*
 * Marks the place where a player's first object appears. Create builds a bare spawn point from
 * code. SetPlayer binds a player, which makes IsBusy true. CreateStartObject then spawns, through
 * Spawner, either the assigned start layout or a layout built from the spawn data template. That
 * template is filled in lazily from ObjectCreationController's standard template when none is
 * serialized.
 */
using UnityEngine;

public class SpawnPoint : OverridableMonoBehaviour
{
    [SerializeField] private int _number = 0;
    [SerializeField] private Player _player = null;
    [SerializeField] private CreatableObjectData _spawnPointObjectData;
    [SerializeField] private PhysicObject _startObjectLayout;
    [SerializeField] private bool _standartPosition = true;

    public static SpawnPoint Create(int num, Vector3 position, PhysicObject startObjectLayout = null)
    {
        GameObject newSpawnPointGO = new GameObject();
        newSpawnPointGO.name = "_spawnPoint-" + num;
        newSpawnPointGO.transform.position = position;
        SpawnPoint comp = newSpawnPointGO.AddComponent<SpawnPoint>();
        comp.SetNumber(num);
        comp.SetStartObject(startObjectLayout);

        return comp;
    }

    public bool StandartPosition { get { return _standartPosition; } }

    public bool IsBusy { get { return _player != null; } }

    public Player GetPlayer()
    {
        return this._player;
    }

    public int GetNumber()
    {
        return _number;
    }

    /// <summary>
    /// This is the local position, while CreateStartObject places objects at transform.position.
    /// The two match for spawn points made by Create, which have no parent.
    /// </summary>
    public Vector3 GetPosition()
    {
        return transform.localPosition;
    }

    public CreatableObjectData GetSpawnPointObjectData()
    {
        // Once filled, the field keeps the template, and later calls reuse it.
        if (_spawnPointObjectData == null)
        {
            _spawnPointObjectData = ObjectCreationController.GetStartObjectTemplateStandart();
        }

        return _spawnPointObjectData;
    }

    public PhysicObject GetStartObjectLayout()
    {
        return _startObjectLayout;
    }

    public void SetNumber(int number)
    {
        _number = number;
    }

    public void SetPlayer(Player newPlayer)
    {
        _player = newPlayer;
    }

    public void SetStartObject(PhysicObject layout)
    {
        _startObjectLayout = layout;
    }

    public PhysicObject CreateStartObject()
    {
        Player player = GetPlayer();
        if (player == null) return null;

        // Start obj
        if (GetSpawnPointObjectData() == null && GetStartObjectLayout() == null) return null;

        // The assigned layout takes precedence. Otherwise a new layout is made from the template
        // at this point. Either way it is then moved here, so an assigned layout placed elsewhere
        // still spawns at the spawn point.
        PhysicObject layout = GetStartObjectLayout() != null ? GetStartObjectLayout() : GetSpawnPointObjectData().CreateLayout(transform.position);
        layout.transform.position = transform.position;
        if (GetStartObjectLayout() != null)
        {
            Debug.Log("layout mass:" + GetStartObjectLayout().Body.Mass);
        }

        // The layout's team is kept only when it is set and is not NoSelect; otherwise the
        // player's team is used. Likewise, the layout's own skin beats the player's skin pack.
        Team team = layout.team == null || layout.team.TeamClass == TeamClass.NoSelect ? player.GetTeam() : layout.team;
        Skin skin = layout.Skin ?? player.GetSkinPack().GetSkin(layout.Type);
        // An assigned start layout is kept so it can serve later calls; one made from the template
        // goes once its object is spawned.
        return Spawner.SpawnPhysicObject(layout, team, skin, destroyLayout: GetStartObjectLayout() == null);
    }
}
