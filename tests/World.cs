using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a reset engine set up by the example, with its own data folder.</summary>
public static class World
{
    /// <summary>A fresh data folder holding a copy of the shipped campaign levels.</summary>
    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "tanks-" + Guid.NewGuid().ToString("N"));
        string saves = Path.Combine(path, "Extra", "Saves");
        Directory.CreateDirectory(saves);
        foreach (string file in Directory.GetFiles(Path.Combine(Game.AssetsFolder(), "Extra", "Saves")))
        {
            File.Copy(file, Path.Combine(saves, Path.GetFileName(file)));
        }
        return path;
    }

    /// <summary>Sets the game up without loading a scene.</summary>
    public static void Setup(bool goToSandboxOnInit = true)
    {
        Game.Setup(NewDataPath(), goToSandboxOnInit);
    }

    /// <summary>Loads Init and runs until the scene named is there.</summary>
    public static void StartIn(string scene, bool goToSandboxOnInit = true)
    {
        Setup(goToSandboxOnInit);
        Game.Load("Init");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10), "never reached " + scene);
        Host.Frames(2);
    }

    /// <summary>An AstarPath grid whose obstacles are the colliders on the layer named.</summary>
    public static AstarPath Grid(Vector3 center, int width, int depth, float nodeSize, string obstacleLayer)
    {
        AstarPath astar = new GameObject("AstarPath").AddComponent<AstarPath>();
        astar.center = center;
        astar.width = width;
        astar.depth = depth;
        astar.nodeSize = nodeSize;
        astar.obstacleMask = LayerMask.GetMask(obstacleLayer);
        return astar;
    }

    /// <summary>Runs until the scene named is loaded, and two frames more.</summary>
    public static void WaitFor(string scene)
    {
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10), "never reached " + scene);
        Host.Frames(2);
    }

    public static T Find<T>(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, name + " not found");
        return go.GetComponent<T>();
    }
}
