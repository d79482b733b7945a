/*
 * Checks engine-level behaviour of the game's own code: the boot from the Init scene into Sandbox
 * with a lasting GameManager, and the damage blink on a unit's renderers. Spawn is the shared
 * helper that other test classes call to place a unit of a given team and type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The engine stand-in carrying the game's own code: scenes, lifetimes, physics, render and audio state.</summary>
public class EngineTests
{
    public static GameObject Spawn(GameTeam team, UnitType type, Vector3 position, float yaw = 0)
    {
        // The prefab is looked up by the resource path built from team and type, and the team is
        // written to IdentTeamAssignment after instantiation, so the returned unit reports the
        // requested team.
        GameObject unit = Object.Instantiate(Prefabs.Units[Prefabs.ResourcePath(team, type)], position, Quaternion.Euler(0, yaw, 0));
        unit.GetComponent<IdentTeamAssignment>().Team = team;
        return unit;
    }

    [Fact]
    public void InitReachesTheSandboxKeepingTheManagerAndItsEditors()
    {
        World.Setup();
        Game.Load("Init");
        GameObject splash = GameObject.Find("Splash");
        Assert.True(splash != null);
        // Three frames carry the boot from Init to Sandbox; by then the splash object is
        // destroyed, which Unity's overloaded == null check reports.
        Host.Frames(3);

        Assert.Equal("Sandbox", SceneManager.GetActiveScene().name);
        Assert.True(splash == null);
        GameManager manager = GameManager.Instance;
        Assert.Equal("GameManager", manager.name);
        Assert.Equal(12, manager.Brushes.Length);
        foreach (SpawnMapEditor editor in new[] { manager.RedSandboxMapEditor, manager.BlueSandboxMapEditor, manager.RedCampaignMapEditor, manager.BlueCampaignMapEditor })
        {
            Assert.True(editor != null);
            Assert.True(editor.transform.parent == manager.transform);
        }
        Assert.Equal(MusicTheme.MainMenu, AudioManager.Instance.MusicTheme);
    }

    [Fact]
    public void DamagePaintsTheUnitsPartsWithTheDamageMaterialUntilTheBlinkEnds()
    {
        World.Setup();
        GameObject tank = Spawn(GameTeam.TeamBlue, UnitType.HeavyTank, Vector3.zero);
        Host.Frame();
        Renderer turret = tank.transform.Find("Turret").GetComponent<Renderer>();
        Material original = turret.material;

        // The material swap is checked at once, without a frame, and after one second the turret's
        // first material is back.
        tank.GetComponent<UnitDamageController>().AddDamage(10);
        Assert.Same(Prefabs.DamageMaterial, turret.material);
        Host.RunFor(1);
        Assert.Same(original, turret.material);
    }
}
