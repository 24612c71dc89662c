/*
 * Looks up launchable objects by name and hands out deep copies of the whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects a player can launch, found by name.
/// </summary>
[Serializable]
public class CreatableObjectsTemplate
{
    [SerializeField] private List<CreatableObjectData> _objects = new List<CreatableObjectData>();

    public CreatableObjectData GetObject(string name)
    {
        // Returns the first entry with that name, or null when none matches.
        return _objects.Find(o => o.GetName() == name);
    }

    public CreatableObjectsTemplate Clone()
    {
        CreatableObjectsTemplate clone = new CreatableObjectsTemplate();
        // Each entry is cloned, so the copy's layouts start empty and are never shared.
        clone._objects = _objects.ConvertAll(o => o.Clone());
        return clone;
    }
}
