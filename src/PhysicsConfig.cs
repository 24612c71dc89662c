/*
 * Saves the gravity and motion tuning values in PhysicsController's static fields to an XML file
 * under StreamingAssets, and reads them back. Save writes one config element with one attribute
 * for each of its 13 settings, and Load reads the same 13 keys by local name. Unknown attributes
 * are ignored, and missing ones leave the current value as is. Both methods are static, take the
 * file name from Instance, and do nothing while it is null. The first load runs in Start, after
 * every Awake in the scene has run.
 */
using System;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

public class PhysicsConfig : OverridableMonoBehaviour
{
    public static PhysicsConfig Instance { get; protected set; }

    [SerializeField]
    private string fileName = "gravityConfig.xml";

    /// <summary>
    /// Instance is set both at construction and in Awake, so it is available before Start triggers
    /// the first load.
    /// </summary>
    public PhysicsConfig()
    {
        Instance = this;
    }

    public static event Action OnConfigSaved;
    public static event Action OnConfigLoaded;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// Loading here rather than in Awake means values set by other components' Awake can be
    /// overwritten by the file.
    /// </summary>
    private void Start()
    {
        Load();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    /// <summary>
    /// XAttribute writes the numbers in culture-independent XML form, matching the
    /// invariant-culture parsing in Load.
    /// </summary>
    public static void Save()
    {
        if (Instance == null)
            return;

        //create xml doc
        var doc = new XDocument();
        //create node for top
        var rootConfigNode = new XElement("config");
        //add top node in doc
        doc.Add(rootConfigNode);
        //set top node params
        rootConfigNode.Add(
            new XAttribute("TimeFactor", PhysicsController.TimeFactor),
            new XAttribute("gravityFactor", PhysicsController.gravityFactor),
            new XAttribute("forceMaxDistanceFactor", PhysicsController.forceMaxDistanceFactor),
            new XAttribute("maxForceFactor", PhysicsController.maxForceFactor),
            new XAttribute("updateGravityFrequency", PhysicsController.updateGravityFrequency),

            new XAttribute("maxVelocityByMassFactor", PhysicsController.maxVelocityByMassFactor),

            new XAttribute("normalizeDistanceFrequency", PhysicsController.normalizeDistanceFrequency),
            new XAttribute("updatePosLerpSpeed", PhysicsController.updatePosLerpSpeed),
            new XAttribute("maxDistanceFromDominantFactor", PhysicsController.maxDistanceFromDominantFactor),
            new XAttribute("normalizeDistanceSoftFactor", PhysicsController.normalizeDistanceSoftFactor),
            new XAttribute("decreaseForceFactor", PhysicsController.decreaseForceFactor),

            new XAttribute("impulseFactor", PhysicsController.impulseFactor),
            new XAttribute("maxImpulseFactor", PhysicsController.maxImpulseFactor)
            );

        // The file path is the StreamingAssets folder plus fileName, built the same way in Load.
        var path = UnityEngine.Application.streamingAssetsPath + "/" + Instance.fileName;
        doc.Save(path);
        if (OnConfigSaved != null)
            OnConfigSaved();

        Debug.Log("config is saved to: " + path);
    }

    public static void Load()
    {
        if (Instance == null)
            return;

        var path = UnityEngine.Application.streamingAssetsPath + "/" + Instance.fileName;

        // Unlike DamageConfig, a missing file is logged before returning; the values stay
        // unchanged and no event is raised.
        if (!File.Exists(path))
        {
            Debug.Log("file " + path + " not found");
            return;
        }

        XDocument doc = XDocument.Load(path);
        XElement root = doc.Root;
        // Any root other than config is logged and nothing is applied.
        if (root == null || root.Name != "config")
        {
            Debug.Log("enement 'config' is not found");
            return;
        }

        // Attributes are applied in document order; a value that fails to parse throws and leaves
        // the earlier ones already applied.
        foreach (var attr in root.Attributes())
        {
            switch (attr.Name.LocalName)
            {
                case "TimeFactor":
                    PhysicsController.TimeFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "gravityFactor":
                    PhysicsController.gravityFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "forceMaxDistanceFactor":
                    PhysicsController.forceMaxDistanceFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "maxForceFactor":
                    PhysicsController.maxForceFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "maxVelocityByMassFactor":
                    PhysicsController.maxVelocityByMassFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "updateGravityFrequency":
                    PhysicsController.updateGravityFrequency = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "normalizeDistanceFrequency":
                    PhysicsController.normalizeDistanceFrequency = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "updatePosLerpSpeed":
                    PhysicsController.updatePosLerpSpeed = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "maxDistanceFromDominantFactor":
                    PhysicsController.maxDistanceFromDominantFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "normalizeDistanceSoftFactor":
                    PhysicsController.normalizeDistanceSoftFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "decreaseForceFactor":
                    PhysicsController.decreaseForceFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "impulseFactor":
                    PhysicsController.impulseFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "maxImpulseFactor":
                    PhysicsController.maxImpulseFactor = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }

        // Loading succeeds without a log message; listeners hear of it only through this event.
        if (OnConfigLoaded == null)
            return;

        OnConfigLoaded();
    }
}
