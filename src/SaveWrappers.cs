using System;
using UnityEngine;

/// <summary>
/// This is a wrapper for the optional commands that 
/// are offered for saving options.
/// </summary>
[Serializable]
public class OptionsSave
{
    /// <summary>
    /// Serialized with the music and effects volumes as floats.
    /// </summary>
    public OptionsSave(float musicVolume, float effectsVolume)
    {
        MusicVolume = musicVolume;
        EffectsVolume = effectsVolume;
    }

    public float MusicVolume;
    public float EffectsVolume;
}

/// <summary>
/// This is a wrapper for the campaign state so that the player
/// can indicate which levels are unlocked.
/// </summary>
[Serializable]
public class ProgressSave
{
    /// <summary>
    /// Stores a reference, so later changes to the campaign state before saving are saved too.
    /// </summary>
    public ProgressSave(CampaignState campaignState)
    {
        CampaignState = campaignState;
    }

    public CampaignState CampaignState;
}

/// <summary>
/// This is a wrapper for the sandbox save which was originally
/// just going to be the spawn maps, but needed a wrapper.
/// </summary>
[Serializable]
public class SandboxSave
{
    /// <summary>
    /// The red spawn map.
    /// </summary>
    public SpawnMap RedMap;
    
    /// <summary>
    /// The blue spawn map.
    /// </summary>
    public SpawnMap BlueMap;
}
