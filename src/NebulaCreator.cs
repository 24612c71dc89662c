/*
 * Holds inspector settings for random background nebulas and builds them around the current map
 * taken from MapController. GenerateNebulas destroys the previous batch, then creates a number
 * scaled by map size. Each nebula gets a random size and sprite, plus an optional angle, colour
 * and spin, and sits near the map centre in x and y at a random depth in z. Instance is assigned
 * in the constructor and again in Awake, and cleared in OnDestroy. Nebulas keeps the latest batch
 * so the next call can destroy it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NebulaCreator : OverridableMonoBehaviour
{
    #region PublicSection

    #region Variables

    public Material material;

    public int countMin;
    public int countMax;

    public float sizeMin;
    public float sizeMax;

    public bool randomAngle;
    public bool randomColor;

    public bool rotateNebulas;
    public float rotateSpeedMin;
    public float rotateSpeedMax;

    public List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// Multiplied by the map size to give the scale used for both count and size; for example, 0.02
    /// × 500 = 10.
    /// </summary>
    public float mapSizeFactor = 0.02f;
    /// <summary>
    /// Shrinks the map's random local offset, keeping nebulas closer to the centre.
    /// </summary>
    public float scatterFactor = 0.3f;
    /// <summary>
    /// Lower bound for alpha when randomColor is on.
    /// </summary>
    public float minAlpha = 0.5f;

    /// <summary>
    /// Used as the z coordinate here and as the radius in Nebula3DCreator.
    /// </summary>
    public float distanceMin = 100;
    public float distanceMax = 1000;

    /// <summary>
    /// Sorting order below the default 0, so these render behind default-order sprites in the same
    /// layer.
    /// </summary>
    public int orderInLayer = -2;

    #endregion

    #region Constructors
    public NebulaCreator()
    {
        Instance = this;
    }
    #endregion

    #region Properties
    public static NebulaCreator Instance { get; protected set; }
    public List<Nebula> Nebulas { get; protected set; }
    #endregion

    public virtual List<Nebula> GenerateNebulas()
    {
        // Returns null when no creator or MapController exists or no map is loaded.
        if (Instance == null || MapController.Instance == null) return null;
        if (MapController.Instance.GetCurrentMap() == null)
        {
            Debug.Log("create map, before add nebulas");
            return null;
        }

        Map playingMap = MapController.Instance.GetCurrentMap();

        float mapScale = mapSizeFactor * playingMap.Size;

        // The count is scaled by mapScale and rounded up. For example, a roll of 3 with mapScale
        // 0.5 gives ceil(1.5) = 2, and with mapScale 10 gives 30.
        int count = Mathf.CeilToInt(Random.Range(countMin, countMax + 1) * mapScale);

        // Null only before the first generation; afterwards the old GameObjects are destroyed
        // before the list is replaced.
        if(Nebulas != null)
        {
            for(int i= 0; i< Nebulas.Count; i++)
            {
                Destroy(Nebulas[i].gameObject);
            }
        }

        Nebulas = new List<Nebula>();

        for (int i = 0; i < count; i++)
        {
            float size = Random.Range(sizeMin, sizeMax) * mapScale;

            float distance = Random.Range(distanceMin, distanceMax);

            float angle = randomAngle ? Random.Range(0, 360) : 0;
            
            Color color = randomColor? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f),
                                                    Random.Range(minAlpha,1f)) : Color.white;

            // x and y come from a random point on the map scaled by scatterFactor; z is then
            // replaced by the random distance.
            Vector3 position = playingMap.Centr + (Vector3)playingMap.GetRandomLocalPosVec2() * scatterFactor;
            position = new Vector3(position.x, position.y, distance);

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
    #endregion

    #region UnityMethods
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
    #endregion
}
