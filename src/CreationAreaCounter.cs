/*
 * Holds, for one play-object type, the inspector-set factors that bound an object's size;
 * GetMaxSize and GetMinSize multiply a normal size by them, so a normal size of 10 with a max
 * factor of 1.5 gives 15.
 */
using UnityEngine;

[System.Serializable]
public class CreationAreaCounter
{
    [SerializeField]
    PlayObjectType _objectType;
    [SerializeField]
    float _maxSizeFactor;
    [SerializeField]
    float _minSizeFactor;
    //коэф. размеров от изначального


    public float GetMaxSize(float normalSize)
    {
        return normalSize * _maxSizeFactor;
    }
    public float GetMinSize(float normalSize)
    {
        return normalSize * _minSizeFactor;
    }
    public float GetMaxSizeFactor()
    {
        return _maxSizeFactor;
    }
    public float GetMinSizeFactor()
    {
        return _minSizeFactor;
    }

    public PlayObjectType GetObjectType()
    {
        return _objectType;
    }
}
