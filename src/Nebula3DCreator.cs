using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Variant of NebulaCreator that scatters nebulas around the current map centre in all directions
/// at a random distance and turns each to face the centre, rather than placing them in a flat
/// layer. It hides the base Instance with its own static, set in Awake and cleared in OnDestroy;
/// base.Awake still sets the base one too. Each call destroys the previous batch before building a
/// new one.
/// </summary>
public class Nebula3DCreator : NebulaCreator
{
    #region PublicSection

    #region Properties
    public static new Nebula3DCreator Instance { get; protected set; }
    #endregion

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

    public override List<Nebula> GenerateNebulas()
    {
        // Returns null when this creator or MapController is missing or no map exists yet; callers
        // must handle null.
        if (Instance == null || MapController.Instance == null) return null;
        if (MapController.Instance.GetCurrentMap() == null)
        {
            Debug.Log("create map, before add nebulas");
            return null;
        }

        Map playingMap = MapController.Instance.GetCurrentMap();

        float mapScale = mapSizeFactor * playingMap.Size;

        // Unlike the base, the count is not scaled by map size. The int overload of Random.Range
        // excludes its maximum, so countMax + 1 makes countMax reachable; for example, 2 and 5
        // give 2 to 5.
        int count = Mathf.CeilToInt(Random.Range(countMin, countMax + 1));

        if (Nebulas != null)
        {
            for (int i = 0; i < Nebulas.Count; i++)
            {
                Destroy(Nebulas[i].gameObject);
            }
        }

        Nebulas = new List<Nebula>();

        for (int i = 0; i < count; i++)
        {
            float size = Random.Range(sizeMin, sizeMax) * mapScale;

            // A direction built from three random components and normalised, then pushed out from
            // the centre by a random distance.
            Vector3 randomSideVec = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;

            float distance = Random.Range(distanceMin, distanceMax);

            // The int overload gives whole degrees from 0 to 359.
            float angle = randomAngle ? Random.Range(0, 360) : 0;

            Color color = randomColor ? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f),
                                                    Random.Range(minAlpha, 1f)) : Color.white;

            Vector3 position = playingMap.Centr + randomSideVec * distance;

            Sprite sprite = null;
            if (sprites.Count > 0)
            {
                int index = Random.Range(0, sprites.Count);
                sprite = sprites[index];
            }

            Nebula newNebula = Nebula.Create(sprite, size, angle, position, color);

            newNebula.gameObject.name = "_nebula-" + i;
            newNebula.Rend.material = material;
            newNebula.Rend.sortingOrder = orderInLayer;
            // LookAt sets the whole rotation so the sprite's forward axis points at the map
            // centre.
            newNebula.gameObject.transform.LookAt(playingMap.Centr);

            // Rotate
            if (rotateNebulas)
            {
                float speed = Random.Range(rotateSpeedMin, rotateSpeedMax);
                newNebula.Rotate(speed);
            }

            Nebulas.Add(newNebula);
        }

        return Nebulas;
    }
    
    public void TestMethod()
    {

    }
    #endregion
}
