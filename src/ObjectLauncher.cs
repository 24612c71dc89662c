using System;
using UnityEngine;

/// <summary>
/// Turns a player's layout into a launched object: spawned where it stands, pushed along direction
/// with the impulse, and announced.
/// </summary>
public static class ObjectLauncher
{
    public static event Action<PhysicObject> OnLaunchNewObject;

    /// <summary>
    /// Launches the player's selected object.
    /// </summary>
    public static PhysicObject Launch(Player player, Vector3 pos, Vector3 direction, float impulse)
    {
        if (player == null || player.SelectedObjectToLaunch == null)
            return null;
        return Launch(player, player.SelectedObjectToLaunch, pos, direction, impulse);
    }

    public static PhysicObject Launch(Player player, CreatableObjectData objData, Vector3 pos, Vector3 direction, float impulse)
    {
        PhysicObject layout = objData.GetLayout(true);
        if (layout == null)
            return null;
        PhysicObject obj = Spawner.SpawnPhysicObject(layout, pos, player.GetTeam());
        objData.RemoveLayout();
        obj.Body.AddForce((Vector2)direction.normalized * impulse);
        ForceCall_OnLaunchNewObject(obj);
        return obj;
    }

    public static void ForceCall_OnLaunchNewObject(PhysicObject obj)
    {
        OnLaunchNewObject?.Invoke(obj);
    }
}
