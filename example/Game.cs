using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Unity's part of starting the game: the data path, the layer table, the prefabs and the scenes.
/// </summary>
public static class Game
{
    /// <summary>The project's Assets folder, found upwards from the program.</summary>
    public static string AssetsFolder()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "Assets");
            if (Directory.Exists(Path.Combine(candidate, "Extra", "Saves")))
            {
                return candidate;
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    /// <summary>Resets the engine and sets everything up as the player would before the first scene.</summary>
    public static void Setup(string dataPath, bool goToSandboxOnInit)
    {
        Host.Reset();
        Host.SetDataPath(dataPath);
        Host.SetLayer(8, "Unit");
        Host.SetLayer(9, "Environment");
        Prefabs.Build();
        Scenes.GoToSandboxOnInit = goToSandboxOnInit;
        Scenes.Register();
    }

    /// <summary>Loads a scene and runs frames until it is there.</summary>
    public static void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
        Host.Frame();
    }
}
