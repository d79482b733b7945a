using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads music and SFX from the audio manager into the screen using
/// a designer friendly interface for binding.
/// </summary>
public class AudioManagerLoader : ManagerLoaderBase
{
    protected override object GetManager()
    {
        // The value comes from AudioManager through the member named by ManagerPropertyName.
        return AudioManager.Instance;
    }
}
