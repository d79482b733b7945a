using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// This is a single color description that can be easily
/// saved by saving the floating point values and is easy
/// to convert to and from a Unity color.
/// </summary>
[Serializable]
public class SaveGameColor
{
    /// <summary>
    /// Channels are stored as plain floats so the color can be serialized and rebuilt exactly.
    /// </summary>
    public float R;
    public float G;
    public float B;
    public float A;

    public Color ToUnityColor()
    {
        return new Color(R, G, B, A);
    }

    public static SaveGameColor FromUnityColor(Color color)
    {
        SaveGameColor result = new SaveGameColor();
        result.R = color.r;
        result.G = color.g;
        result.B = color.b;
        result.A = color.a;
        return result;
    }
}

/// <summary>
/// Contains a game unit in a way that is suitable for saving
/// such that we save things like the asset name but not the
/// actual prefab itself.
/// </summary>
[Serializable]
public class SaveGameUnit
{
    /// <summary>
    /// The x coordinate of the upper left hand of the unit.
    /// </summary>
    public int X;

    /// <summary>
    /// The y coordinate of the upper left hand of the unit.
    /// </summary>
    public int Y;

    /// <summary>
    /// The width of the game unit.
    /// </summary>
    public int Width;

    /// <summary>
    /// The height of the game unit.
    /// </summary>
    public int Height;

    /// <summary>
    /// The color that will be applied to the units children.
    /// </summary>
    public SaveGameColor Color;

    /// <summary>
    /// Indicates what the prefab asset is for instantiation.
    /// </summary>
    public string PrefabAssetName;

    /// <summary>
    /// The cost of the unit.
    /// </summary>
    public int Cost;
}

/// <summary>
/// A team contains a list of units to create.
/// </summary>
[Serializable]
public class SaveGameTeam
{
    /// <summary>
    /// The name of the team.
    /// </summary>
    public string TeamName;

    /// <summary>
    /// The units to create.
    /// </summary>
    public SaveGameUnit[] Units;
}

/// <summary>
/// The entire saved game contains a list of teams.
/// </summary>
[Serializable]
public class SaveGame
{
    public SaveGameTeam[] Teams;
}
