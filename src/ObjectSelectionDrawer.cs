/*
 * Keeps two marker objects in step with the own and enemy selections that ObjectsDetectorBase
 * reports. While the controller is enabled, each UpdateMe calls RedrawAll. A marker is created
 * from its prefab when something is selected, gets the object's position and scale on each update,
 * and is destroyed once nothing is selected.
 */
using UnityEngine;

public class ObjectSelectionDrawer : ControllerBase
{
    [SerializeField]
    GameObject ownSelectedPref;
    [SerializeField]
    GameObject enemySelectedPref;

    GameObject ownSelected;
    GameObject enemySelected;

    public static ObjectSelectionDrawer Instance
    {
        get;
        protected set;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears Instance only if it still points here, so a newer instance that has already
        // registered is left in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }
    /// <summary>
    /// Adds no subscriptions of its own; the markers are updated by polling in UpdateMe.
    /// </summary>
    protected override void ConnectToEvents()
    {
       
        base.ConnectToEvents();
    }

    protected override void DisconnectFromEvents()
    {
        
        base.DisconnectFromEvents();
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
        if (!IsEnabled)
            return;

        RedrawAll();
    }

    public void RedrawAll()
    {
        var detector = ObjectsDetectorBase.Instance;

        var own = detector.GetOwnSelectedObject();
        var enemy = detector.GetEnemySelectedObject();

        RedrawOwn(own);
        RedrawEnemy(enemy);
    }


    

    void RedrawEnemy(PlayObject obj)
    {
        // After Destroy the field compares equal to null, so a later selection instantiates a
        // fresh marker.
        if (obj == null)
        {
            if (enemySelected != null)
                Destroy(enemySelected);
        }
        else
        {
            if (enemySelected == null)
            {
                enemySelected = Instantiate(enemySelectedPref);
                enemySelected.name = "_enemySelectedSprite";
            }
            enemySelected.transform.position = obj.transform.position;
            enemySelected.transform.localScale = obj.transform.localScale;
        }
    }

    void RedrawOwn(PlayObject obj)
    {
        if (obj == null)
        {
            if (ownSelected != null)
                Destroy(ownSelected);
        }
        else
        {
            if (ownSelected == null)
            {
                ownSelected = Instantiate(ownSelectedPref);
                ownSelected.name = "_ownSelectedSprite";
            }
            ownSelected.transform.position = obj.transform.position;
            ownSelected.transform.localScale = obj.transform.localScale;
        }
    }

  
}
