/*
 * Drives full battles from the sandbox editor. Units are painted onto the red and blue maps, Play
 * loads a MainGame scene, and the tests kill units through damage or death to check the winner
 * logic, the stats screen texts, series play and super speed. The helpers keep no state of their
 * own. They read the live TargetManager and scene, so they are meaningful only after ToBattle has
 * loaded a battle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J5, J11 and J12: battles, the stats screen, sandbox series and super speed.</summary>
public class BattleTests
{
    private static GameObject[] Units(GameTeam team)
    {
        // ToArray takes a snapshot, so units that die afterwards stay in the returned array.
        return TargetManager.Instance.ValidTargets.Where(g => g.GetComponent<ITeamAssignment>().Team == team).ToArray();
    }

    private static void Paint(string brush, string map, int x, int z)
    {
        // The brush is chosen first because the click paints with whichever brush is current.
        Program.ChooseBrush(brush);
        Program.ClickCell(map, x, z, PointerEventData.InputButton.Left);
    }

    private static void ToBattle()
    {
        Program.Press("Play");
        // The scene test accepts any name starting with MainGame, so numbered map variants also
        // count. The extra frame lets the spawned units settle before the caller looks them up.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("MainGame", System.StringComparison.Ordinal), 5));
        Host.Frame();
    }

    private static void KillAll(GameTeam team)
    {
        // Units without a UnitDamageController are skipped; every other unit of the team gets 1000
        // damage.
        foreach (GameObject unit in Units(team).Where(u => u.GetComponent<UnitDamageController>() != null))
        {
            unit.GetComponent<UnitDamageController>().AddDamage(1000);
        }
    }

    [Fact]
    public void ABattleSpawnsBothMapsAndEndsWithTheWinnersBannerAndStats()
    {
        World.StartIn("Sandbox");
        Paint("RedMediumTankBrush", "RedMap", 4, 39);
        Paint("RedLandMineBrush", "RedMap", 10, 10);
        Paint("BlueLightTankBrush", "BlueMap", 24, 24);
        // One unit on each side is enough for Play to be allowed.
        Assert.True(GameManager.Instance.IsReadyToPlay);
        ToBattle();

        // The red spawn holder no longer exists once the map has been spawned.
        Assert.True(GameObject.Find("RedSpawn") == null);
        GameObject tank = Units(GameTeam.TeamRed).Single(u => u.GetComponent<IUnitClass>().UnitType == UnitType.MediumTank);
        GameObject mine = Units(GameTeam.TeamRed).Single(u => u.GetComponent<IUnitClass>().UnitType == UnitType.LandMine);
        GameObject blue = Units(GameTeam.TeamBlue).Single();
        // Red cell (4, 39) lands at x -20, z 40, red cell (10, 10) at (-14.5, 0, 10.5) and blue
        // cell (24, 24) at x 0, z -25, so the two maps occupy opposite halves of the field.
        Assert.Equal(new Vector2(-20, 40), new Vector2(tank.transform.position.x, tank.transform.position.z));
        Assert.Equal(new Vector3(-14.5f, 0, 10.5f), mine.transform.position);
        Assert.Equal(new Vector2(0, -25), new Vector2(blue.transform.position.x, blue.transform.position.z));
        // Red units face 180 degrees about the y axis.
        Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 180, 0), tank.transform.rotation), 0);
        // No tree stands within 5 units of the spawned tank, yet some remain within 25, so only
        // trees close to a spawn are cleared.
        Assert.DoesNotContain(Object.FindObjectsOfType<TreeFallController>(), t => Vector3.Distance(t.transform.position, tank.transform.position) < 5);
        Assert.Contains(Object.FindObjectsOfType<TreeFallController>(), t => Vector3.Distance(t.transform.position, tank.transform.position) < 25);

        // One point of damage to the mine is enough for the stats to count it as exploded.
        mine.GetComponent<IDamageable>().AddDamage(1);
        KillAll(GameTeam.TeamBlue);
        TrumpManager trump = TrumpManager.Instance;
        Assert.True(Host.RunUntil(() => trump.AlreadyProclaimed, 3));
        // A red win is announced as a Soviet victory.
        Assert.Equal("Soviet victory!", World.Find<Text>("BannerText").text);
        GamePlayStats stats = trump.CurrentGamePlayStats;
        Assert.Equal(GameTeam.TeamRed, stats.Winner);
        Assert.Equal(1, stats.TeamStats[GameTeam.TeamRed].UnitsOkay[UnitType.MediumTank]);
        Assert.Equal(1, stats.TeamStats[GameTeam.TeamRed].UnitsKilled[UnitType.LandMine]);
        Assert.Equal(1, stats.TeamStats[GameTeam.TeamBlue].UnitsKilled[UnitType.LightTank]);
        Assert.Equal(1, stats.TeamStats[GameTeam.TeamBlue].UnitsUsed[UnitType.LightTank]);
        // For this setup the stats record a red total armour of 200 and a blue total damage of
        // 100.
        Assert.Equal(200, stats.TeamStats[GameTeam.TeamRed].TotalArmour);
        Assert.Equal(100, stats.TeamStats[GameTeam.TeamBlue].TotalDamage);

        World.WaitFor("GamePlayStats");
        Assert.Same(stats, GameManager.Instance.LastGamePlayStats);
        // The header has one line per unit type, and each team column follows that order. Red had
        // no light tank, so its first line is "- ", and blue shows "- " for medium tanks and
        // mines.
        Assert.Equal("Light tanks:\nMedium tanks:\nLand mines:\n\n", World.Find<Text>("StatsHeader").text);
        Assert.Equal("- \n1 okay / 0 imm / 0 killed \n1 exploded / 0 not exploded\n\n", World.Find<Text>("StatsRed").text);
        Assert.Equal("0 okay / 0 imm / 1 killed \n- \n- \n\n", World.Find<Text>("StatsBlue").text);
        Assert.Equal("Soviets: 1", World.Find<Text>("SummaryRed").text);
        Assert.Equal("Germans: 0", World.Find<Text>("SummaryBlue").text);
        Assert.Equal("Tie: 0", World.Find<Text>("SummaryTie").text);
        // Closing the stats of a sandbox battle returns to the sandbox editor.
        Program.Press("Close");
        World.WaitFor("Sandbox");
    }

    [Fact]
    public void LandMinesKeepNoTeamInAndAnEmptyFieldIsAStalemate()
    {
        World.StartIn("Sandbox");
        Paint("RedLandMineBrush", "RedMap", 10, 10);
        Paint("BlueAntiTankBrush", "BlueMap", 24, 24);
        ToBattle();
        TrumpManager trump = TrumpManager.Instance;
        // Without super speed the battle has no timeout, shown as -1.
        Assert.Equal(-1, trump.Timeout);
        GameTeam? winner;
        // Red holds only a land mine, which does not keep a team in the battle, so blue already
        // wins with its anti-tank gun.
        Assert.Equal(WinningResult.TeamWon, trump.CheckWinning(GameTeam.TeamRed, GameTeam.TeamBlue, out winner));
        Assert.Equal(GameTeam.TeamBlue, winner);
        Assert.True(Host.RunUntil(() => trump.AlreadyProclaimed, 3));
        Assert.Equal("German victory!", World.Find<Text>("BannerText").text);
        GamePlayStats stats = trump.CurrentGamePlayStats;
        Assert.Equal(1, stats.TeamStats[GameTeam.TeamBlue].UnitsOkay[UnitType.AntiTank]);

        KillAll(GameTeam.TeamBlue);
        // With blue also gone, no team wins, yet the winner proclaimed earlier is still in the
        // stats a second later.
        Assert.Equal(WinningResult.NoWin, trump.CheckWinning(GameTeam.TeamRed, GameTeam.TeamBlue, out winner));
        Assert.Null(winner);
        Host.RunFor(1);
        Assert.Equal(GameTeam.TeamBlue, trump.CurrentGamePlayStats.Winner);
    }

    [Fact]
    public void OnlyMobileUnitsCountAsImmobilizedAndEmptyTeamsShowNoUnits()
    {
        World.StartIn("Sandbox");
        Paint("RedMediumTankBrush", "RedMap", 20, 30);
        Paint("RedAntiTankBrush", "RedMap", 30, 30);
        Paint("BlueLightTankBrush", "BlueMap", 24, 24);
        ToBattle();
        foreach (GameObject unit in Units(GameTeam.TeamRed))
        {
            UnitDamageController damage = unit.GetComponent<UnitDamageController>();
            // Exactly the immobilize threshold is applied to every red unit.
            damage.AddDamage(damage.ImmobilizeDamage);
        }
        Assert.True(Units(GameTeam.TeamRed).All(u => u.GetComponent<IImmobilizable>().IsImmobilized));
        KillAll(GameTeam.TeamBlue);
        Assert.True(Host.RunUntil(() => TrumpManager.Instance.AlreadyProclaimed, 3));
        GamePlayTeamStats red = TrumpManager.Instance.CurrentGamePlayStats.TeamStats[GameTeam.TeamRed];
        // Both red units report IsImmobilized, but only the medium tank is counted as immobilized;
        // the anti-tank gun still counts as okay.
        Assert.Equal(1, red.UnitsImmobilized[UnitType.MediumTank]);
        Assert.Equal(0, red.UnitsOkay[UnitType.MediumTank]);
        Assert.Equal(0, red.UnitsImmobilized[UnitType.AntiTank]);
        Assert.Equal(1, red.UnitsOkay[UnitType.AntiTank]);
        World.WaitFor("GamePlayStats");
        // The anti-tank line has no "imm" field, unlike the tank lines.
        Assert.Equal("- \n0 okay / 1 imm / 0 killed \n1 okay / 0 killed \n\n", World.Find<Text>("StatsRed").text);

        // Adding a second game with no winner and no units switches the texts to blocks headed
        // GAME n. That game shows "No units :(" and counts as a tie.
        GameManager.Instance.CurrentGamePlayStats.Add(CampaignTests.Stats(null));
        Host.Frame();
        Assert.StartsWith("GAME 1:\nLight tanks:\n", World.Find<Text>("StatsHeader").text);
        Assert.EndsWith("GAME 2:\nNo units :(\n", World.Find<Text>("StatsHeader").text);
        Assert.EndsWith("\n\n", World.Find<Text>("StatsBlue").text);
        Assert.Equal("Tie: 1", World.Find<Text>("SummaryTie").text);
        // With no games at all, the header says so and the team columns are blank.
        GameManager.Instance.CurrentGamePlayStats.Clear();
        Host.Frame();
        Assert.Equal("NO GAMES :(\n\n", World.Find<Text>("StatsHeader").text);
        Assert.Equal("\n\n", World.Find<Text>("StatsRed").text);
    }

    [Fact]
    public void AGridSpawningPointSpawnsItsGridOnceWithItsTeam()
    {
        World.Setup();
        GameObject go = new GameObject("Grid");
        // The object stays inactive until its fields are set, so the spawn point starts with them
        // already in place.
        go.SetActive(false);
        GridSpawningPoint grid = go.AddComponent<GridSpawningPoint>();
        // The prefab comes from the blue land-mine path, but Team is red and every spawned unit
        // must report red, so the Team field decides.
        grid.Prefab = Prefabs.Units[Prefabs.ResourcePath(GameTeam.TeamBlue, UnitType.LandMine)];
        grid.HorizontalCount = 3;
        grid.VerticalCount = 2;
        grid.Team = GameTeam.TeamRed;
        grid.DestroyAfterSpawn = false;
        go.AddComponent<SpawnRegisterTarget>();
        go.SetActive(true);
        // A 3 by 2 grid gives six units. With DestroyAfterSpawn false the point stays alive, yet
        // the count is still six after five frames, so it spawns only once.
        Host.Frames(5);
        List<GameObject> spawned = TargetManager.Instance.ValidTargets;
        Assert.Equal(6, spawned.Count);
        Assert.All(spawned, s => Assert.Equal(GameTeam.TeamRed, s.GetComponent<ITeamAssignment>().Team));
        // These are two sample positions among the six spawned units.
        Assert.Contains(spawned, s => s.transform.position == new Vector3(30, 0, 30));
        Assert.Contains(spawned, s => s.transform.position == new Vector3(15, 0, 0));
    }

    [Fact]
    public void ASandboxSeriesPlaysUntilItsCountAndListsEveryPlay()
    {
        World.StartIn("Sandbox");
        Paint("RedLightTankBrush", "RedMap", 24, 24);
        Paint("BlueLightTankBrush", "BlueMap", 24, 24);
        // "2" is accepted. "two" is not a number and 99999999999 exceeds Int32, so both are
        // ignored and the count stays 2.
        Program.Type("PlayCount", "2");
        Program.Type("PlayCount", "two");
        Program.Type("PlayCount", "99999999999");
        Assert.Equal(2, GameManager.Instance.SandboxPlayCount);
        ToBattle();
        KillAll(GameTeam.TeamBlue);
        // Killing blue ends play 1, and play 2 then starts in the same MainGame scene.
        Assert.True(Host.RunUntil(() => GameManager.Instance.CurrentSandboxPlay == 2, 10));
        Host.Frames(3);
        Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
        KillAll(GameTeam.TeamRed);
        World.WaitFor("GamePlayStats");
        // The stats of both plays are kept, one win for each side.
        Assert.Equal(2, GameManager.Instance.CurrentGamePlayStats.Count);
        Assert.StartsWith("GAME 1:\n", World.Find<Text>("StatsHeader").text);
        Assert.Equal("Soviets: 1", World.Find<Text>("SummaryRed").text);
        Assert.Equal("Germans: 1", World.Find<Text>("SummaryBlue").text);
        Program.Press("Close");
        World.WaitFor("Sandbox");
        // Closing the stats of the series resets the sandbox play count to 1.
        Assert.Equal(1, GameManager.Instance.SandboxPlayCount);
    }

    [Fact]
    public void SuperSpeedRunsFastWhileNoPathIsPendingAndIsUndoneWithItsManager()
    {
        World.StartIn("Sandbox");
        Paint("RedLightTankBrush", "RedMap", 24, 24);
        Paint("BlueLightTankBrush", "BlueMap", 24, 24);
        World.Find<Toggle>("SuperSpeed").isOn = true;
        ToBattle();
        Assert.True(GameSpeedManager.Instance.SuperSpeed);
        Assert.Equal(300, TrumpManager.Instance.Timeout);
        // Once the battle runs, the time scale reaches 10 and the target frame rate is 3.
        Assert.True(Host.RunUntil(() => Time.timeScale == 10, 3));
        Assert.Equal(3, Application.targetFrameRate);

        GameObject red = Units(GameTeam.TeamRed).Single();
        Seeker seeker = red.GetComponent<Seeker>();
        int called = 0;
        // A pending path request drops the time scale to 1 at once and keeps PathCallbackCount
        // above zero. When the callback fires, the time scale returns to 10.
        GameSpeedManager.Instance.StartPath(seeker, seeker.GetNewPath(Vector3.zero, Vector3.forward * 10), p => called++);
        Assert.Equal(1, Time.timeScale);
        Assert.True(GameSpeedManager.Instance.PathCallbackCount > 0);
        Assert.True(Host.RunUntil(() => called == 1, 1));
        Assert.Equal(10, Time.timeScale);

        // Leaving the battle restores a time scale of 1 and a fixed step of 0.02.
        GameManager.Instance.GoToSandbox();
        World.WaitFor("Sandbox");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);

        // In the sandbox, with a fresh grid graph and a new seeker, a path request leaves the
        // fixed step at 0.02.
        World.Grid(Vector3.zero, 10, 10, 1, "Environment");
        seeker = new GameObject("Seeker").AddComponent<Seeker>();
        GameSpeedManager.Instance.StartPath(seeker, seeker.GetNewPath(Vector3.zero, Vector3.forward * 5), p => called++);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }
}
