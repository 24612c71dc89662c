/*
 * Saves the damage tuning values in DamageController's static fields, plus its instance
 * friendlyFire flag, to an XML file under StreamingAssets, and reads them back. Save writes one
 * config element with one attribute per setting. Load matches attributes by local name, ignores
 * unknown names and leaves settings that have no attribute unchanged. Both are static, take the
 * file name from Instance, do nothing while it is null, and raise their event on success. The
 * first load runs in Awake.
 */
using System;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

public class DamageConfig : OverridableMonoBehaviour
{
    public static DamageConfig Instance { get; protected set; }

    [SerializeField]
    private string fileName = "damageConfig.xml";

    /// <summary>
    /// Setting Instance at construction makes it non-null before Awake calls Load.
    /// </summary>
    public DamageConfig()
    {
        Instance = this;
    }

    public static event Action OnConfigSaved;
    public static event Action OnConfigLoaded;

    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public static void Save()
    {
        // DamageController.Instance must also exist, since friendlyFire is read from it.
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
            new XAttribute("pieceCountMin", DamageController.pieceCountMin),
            new XAttribute("pieceCountMax", DamageController.pieceCountMax),
            new XAttribute("minMassToSplit", DamageController.minMassToSplit),
            new XAttribute("minSplitMassPercent", DamageController.minSplitMassPercent),
            new XAttribute("percentOfDestroyMass", DamageController.percentOfDestroyMass),
            new XAttribute("impulseRate", DamageController.impulseRate),
            new XAttribute("damageRate", DamageController.damageRate),
            new XAttribute("minImpulseToGetDamage", DamageController.minImpulseToSplit),
            new XAttribute("saveImpulsePercent", DamageController.saveImpulsePercent),
            new XAttribute("FriendlyFire", DamageController.Instance.friendlyFire)
            );

        // Save and Load build the path the same way, so a changed fileName changes both the file
        // written and the file read.
        var path = UnityEngine.Application.streamingAssetsPath + "/" + Instance.fileName;
        doc.Save(path);
        if (OnConfigSaved != null)
            OnConfigSaved();

        Debug.Log("config is saved to: " + path);
    }

    /// <summary>
    /// A missing file returns without logging or raising OnConfigLoaded; the current values stay in
    /// place.
    /// </summary>
    public static void Load()
    {
        if (Instance == null)
            return;

        var path = UnityEngine.Application.streamingAssetsPath + "/" + Instance.fileName;
        if (!File.Exists(path))
            return;

        XDocument doc = XDocument.Load(path);
        XElement root = doc.Root;
        // Only a root element named config is accepted; any other root is logged and nothing is
        // applied.
        if (root == null || root.Name != "config")
        {
            Debug.Log("enement 'config' is not found");
            return;
        }

        foreach (var attr in root.Attributes())
        {
            switch (attr.Name.LocalName)
            {
                case "pieceCountMin":
                    // The invariant culture makes a value like 0.5 read the same on any machine. A
                    // value that fails to parse throws, and the attributes read before it stay
                    // applied.
                    DamageController.pieceCountMin = int.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "pieceCountMax":
                    DamageController.pieceCountMax = int.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "minMassToSplit":
                    DamageController.minMassToSplit = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "minSplitMassPercent":
                    DamageController.minSplitMassPercent = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "percentOfDestroyMass":
                    DamageController.percentOfDestroyMass = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "impulseRate":
                    DamageController.impulseRate = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "damageRate":
                    DamageController.damageRate = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                // The file key minImpulseToGetDamage fills the field minImpulseToSplit; Save
                // writes the same key, so both sides must change together.
                case "minImpulseToGetDamage":
                    DamageController.minImpulseToSplit = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "saveImpulsePercent":
                    DamageController.saveImpulsePercent = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case "FriendlyFire":
                    // bool.Parse ignores letter case, so both true and True are read.
                    DamageController.Instance.friendlyFire = bool.Parse(attr.Value);
                    break;
            }
        }

        // Raised only after every attribute has been applied.
        if (OnConfigLoaded != null)
            OnConfigLoaded();

        Debug.Log("config is loaded from: " + path);
    }
}
