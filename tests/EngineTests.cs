using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine stand-in carrying the game's own code: scenes, lifetimes, physics, render and audio state.</summary>
public class EngineTests
{
    public static GameObject Spawn(GameTeam team, UnitType type, Vector3 position, float yaw = 0)
    {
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
    public void ManagersAreFoundByTheNamesTheyAreMadeWith()
    {
        World.Setup();
        GameObject placed = new GameObject("SaveManager");
        placed.AddComponent<SaveManager>();
        Assert.Same(placed, SaveManager.InstanceObject);
        foreach (GameObject manager in new[] { SpawnableUnitRegistry.InstanceObject, GameSpeedManager.InstanceObject, TrumpManager.InstanceObject })
        {
            Assert.Same(manager, GameObject.Find(manager.name));
        }
    }

    [Fact]
    public void WithoutGoToSandboxTheMainMenuComesAfterTheSplashWait()
    {
        World.Setup(false);
        Game.Load("Init");
        Host.RunFor(2.9f);
        Assert.Equal("Init", SceneManager.GetActiveScene().name);
        Host.RunFor(0.2f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AShellFiredAtAUnitTwentyMetresAwayHitsItWithTheShellsDamage()
    {
        World.Setup();
        GameObject gun = Spawn(GameTeam.TeamRed, UnitType.AntiTank, Vector3.zero);
        GameObject target = Spawn(GameTeam.TeamBlue, UnitType.MediumTank, new Vector3(0, 0, 20));
        CannonFireController fire = gun.GetComponent<CannonFireController>();
        Assert.True(Host.RunUntil(() => fire.CannonReady, 5));
        fire.CannonFire();
        Host.RunFor(1.5f);

        float shellDamage = Prefabs.Shell.GetComponent<AddDamageOnBulletCollision>().DamageAmount;
        Assert.Equal(shellDamage, target.GetComponent<UnitDamageController>().Damage);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnExplosionDamagesUnitsInsideItsRadiusButNotOutsideOrOfASkippedType()
    {
        World.Setup();
        GameObject near = Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(3, 0, 0));
        GameObject far = Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(20, 0, 0));
        GameObject skipped = Spawn(GameTeam.TeamBlue, UnitType.Artillery, new Vector3(-3, 0, 0));
        GameObject bomb = new GameObject("Bomb");
        UnitExplosiveController explosive = bomb.AddComponent<UnitExplosiveController>();
        AddDamageOnExplosion damage = bomb.AddComponent<AddDamageOnExplosion>();
        damage.Radius = 5;
        damage.DamageAmount = 30;
        damage.SkipUnitTypes = new[] { UnitType.Artillery };

        explosive.Explode();

        Assert.Equal(30, near.GetComponent<UnitDamageController>().Damage);
        Assert.Equal(0, far.GetComponent<UnitDamageController>().Damage);
        Assert.Equal(0, skipped.GetComponent<UnitDamageController>().Damage);
    }

    [Fact]
    public void AHingeTurnedCannonSwingsRoundToItsTarget()
    {
        World.Setup();
        GameObject gun = Spawn(GameTeam.TeamRed, UnitType.AntiTank, Vector3.zero);
        gun.GetComponent<AntiTankIntelligence>().enabled = false;
        HingeJointCannonTurnController turn = gun.GetComponent<HingeJointCannonTurnController>();
        Host.Frame();

        gun.GetComponent<CannonSteeringController>().SetTargetPosition(new Vector3(20, 0, 0));
        Host.RunFor(5);

        Assert.True(Vector3.Angle(turn.CannonDirection, Vector3.right) < 2, turn.CannonDirection.ToString());
        Assert.True(Mathf.Abs(turn.Cannon.GetComponent<HingeJoint>().angle - 90) < 2);
    }

    [Fact]
    public void APainterClickDrawsAUnitWithAPixelAndARightClickErasesBoth()
    {
        World.StartIn("Sandbox");
        SpawnMapPainter painter = World.Find<SpawnMapPainter>("RedMap");
        Program.ChooseBrush("RedHeavyTankBrush");
        Program.ClickCell("RedMap", 12, 1, PointerEventData.InputButton.Left);

        SpawnMapEditor editor = GameManager.Instance.RedSandboxMapEditor;
        Assert.Equal(1, editor.UnitCount);
        Assert.Equal(12, editor.Units[0].X);
        Assert.Equal(1, editor.Units[0].Z);
        Image pixel = painter.transform.GetChild(0).GetComponent<Image>();
        Assert.Equal(painter.CurrentBrush.Color, pixel.color);

        Program.ClickCell("RedMap", 14, 3, PointerEventData.InputButton.Right);
        Host.Frame();
        Assert.Equal(0, editor.UnitCount);
        Assert.Equal(0, painter.transform.childCount);
    }

    [Fact]
    public void DamagePaintsTheUnitsPartsWithTheDamageMaterialUntilTheBlinkEnds()
    {
        World.Setup();
        GameObject tank = Spawn(GameTeam.TeamBlue, UnitType.HeavyTank, Vector3.zero);
        Host.Frame();
        Renderer turret = tank.transform.Find("Turret").GetComponent<Renderer>();
        Material original = turret.material;

        tank.GetComponent<UnitDamageController>().AddDamage(10);
        Assert.Same(Prefabs.DamageMaterial, turret.material);
        Host.RunFor(1);
        Assert.Same(original, turret.material);
    }
}
