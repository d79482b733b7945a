using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads an object by name from the scene.
/// </summary>
public class ByNameLoader : LoaderBase
{
    /// <summary>
    /// The name of the object.
    /// </summary>
    public string ObjectName;

    protected override object GetValue()
    {
        // Returns null if no active object has that name, so Reload then fails when it calls
        // GetType.
        return GameObject.Find(ObjectName);
    }
}
