/*
 * SpawnTest instantiates the Test1 prefab, whose Start logs a message, keeps it in a list and adds
 * a NetIdentifier to it. Clear destroys every kept instance and resets the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;

public class Test1: OverridableMonoBehaviour
{
    private void Start()
    {
        Debug.Log("TEST1 CALLED - START!");
    }
}

public class Test1Spawner : MonoBehaviour
{
    [SerializeField] Test1 pref;
    List<Test1> testList = new List<Test1>();

    public void SpawnTest()
    {
        Debug.Log("Prepare To Spawn TEST1");

        var newObject = Instantiate(pref.gameObject);
        testList.Add(newObject.GetComponent<Test1>());

        // Unlike Spawner's network path, no id is set on this NetIdentifier.
        newObject.AddComponent<NetIdentifier>();
        Debug.Log("NetIdentifier added to test gameobject");
    }

    public void Clear()
    {
        for (int i=0; i<testList.Count; i++)
        {
            Destroy(testList[i].gameObject);
        }

        testList = new List<Test1>();
    }
}
