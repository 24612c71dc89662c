/*
 * A serializable pair of an object type and a level, set in the inspector and only read through
 * two getters.
 */
using System;
using UnityEngine;

[Serializable]
public class ForceLevel
{
    //for instance: electric tower level 5
    [SerializeField] private PlayObjectType _objectType;
    [SerializeField] private int _level;
    


    public ForceLevel()
    {

    }

    public PlayObjectType GetObjectType()
    {
        return _objectType;
    }

    public int GetLevel()
    {
        return _level;
    }
}
