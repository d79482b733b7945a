/*
 * Runs campaign levels through GameManager. A level loads its shipped red map and the blue limits
 * into the editor, the player places a blue unit, and the battle decides the winner. The outcome
 * updates CampaignState.MaxLevel, the saved progress file and the scene shown after the stats.
 * Stats is a shared helper that other test classes also use to build an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J4: the campaign, from its menu through the level's editor and battle to the stats.</summary>
public class CampaignTests
{
    /// <summary>
    /// Both teams get a zero count for every UnitType, so a lookup by any type succeeds. A winner
    /// makes the result TeamWon, and null makes it NoWin.
    /// </summary>
    public static GamePlayStats Stats(GameTeam? winner)
    {
        GamePlayStats stats = new GamePlayStats();
        stats.Winner = winner;
        stats.Result = winner.HasValue ? WinningResult.TeamWon : WinningResult.NoWin;
        stats.TeamStats = new Dictionary<GameTeam, GamePlayTeamStats>();
        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
        {
            GamePlayTeamStats teamStats = new GamePlayTeamStats();
            teamStats.UnitsOkay = new Dictionary<UnitType, int>();
            teamStats.UnitsImmobilized = new Dictionary<UnitType, int>();
            teamStats.UnitsKilled = new Dictionary<UnitType, int>();
            teamStats.UnitsUsed = new Dictionary<UnitType, int>();
            foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
            {
                teamStats.UnitsOkay[type] = teamStats.UnitsImmobilized[type] = teamStats.UnitsKilled[type] = teamStats.UnitsUsed[type] = 0;
            }
            stats.TeamStats[team] = teamStats;
        }
        return stats;
    }

    private static GameManager InCampaignEditor(int level, int maxLevel)
    {
        World.StartIn("Sandbox");
        GameManager manager = GameManager.Instance;
        // MaxLevel is set before the level is entered, so the editor opens with that progress.
        manager.CampaignState.MaxLevel = maxLevel;
        manager.GoToCampaignLevel(level);
        World.WaitFor("CampaignEditor");
        return manager;
    }

    [Fact]
    public void EachLevelLoadsItsShippedMapAndPutsItsLimitsOnThePlayersEditor()
    {
        GameManager manager = InCampaignEditor(1, 5);
        // Level 1 ships three red units and an empty blue map 50 wide with 1300 to spend; the red
        // editor's money limit is 0.
        Assert.Equal(3, manager.RedCampaignMapEditor.UnitCount);
        Assert.Equal(0, manager.BlueCampaignMapEditor.UnitCount);
        Assert.Equal(50, manager.BlueCampaignMapEditor.Width);
        Assert.Equal(1300, manager.BlueCampaignMapEditor.MoneyLimit);
        Assert.Equal(0, manager.RedCampaignMapEditor.MoneyLimit);

        manager.GoToCampaignLevel(5);
        World.WaitFor("CampaignEditor");
        // Level 5 has 13 red units, including a land mine, and a blue budget of 6000.
        Assert.Equal(13, manager.RedCampaignMapEditor.UnitCount);
        Assert.Contains(manager.RedCampaignMapEditor.Units, u => u.Brush.UnitIdent.UnitType == UnitType.LandMine);
        Assert.Equal(0, manager.BlueCampaignMapEditor.UnitCount);
        Assert.Equal(6000, manager.BlueCampaignMapEditor.MoneyLimit);
    }

    [Fact]
    public void WinningTheHighestLevelUnlocksTheNextAndSavesTheProgress()
    {
        World.StartIn("Sandbox");
        GameManager.Instance.GoToCampaignMenu();
        World.WaitFor("CampaignMenu");
        Assert.True(World.Find<Button>("Level1").interactable);
        Assert.False(World.Find<Button>("Level2").interactable);
        // The one unlocked level is yellow, and a locked level's label is gray.
        Assert.Equal(Color.yellow, World.Find<RawImage>("Level1").color);
        Assert.Equal(Color.gray, GameObject.Find("Level2").transform.Find("Label").GetComponent<Text>().color);

        Program.Press("Level1");
        World.WaitFor("CampaignEditor");
        Assert.Equal("German campaign: Level 1", World.Find<Text>("CampaignInfo").text);
        Assert.Equal("NO UNIT LIMIT\nMONEY LEFT: 1300", World.Find<Text>("BlueInfo").text);
        // Play stays disabled until a unit is placed.
        Assert.False(World.Find<Button>("Play").interactable);
        Program.ChooseBrush("BlueHeavyTankBrush");
        Program.ClickCell("BlueMap", 24, 30, PointerEventData.InputButton.Left);
        Host.Frame();
        // Placing a heavy tank takes the money from 1300 down to 900, so the tank costs 400.
        Assert.Equal("ADDED UNITS: 1\nMONEY LEFT: 900", World.Find<Text>("BlueInfo").text);

        Program.Press("Play");
        // Level 1 is fought on MainGame2.
        World.WaitFor("MainGame2");
        Host.Frame();
        TrumpManager trump = TrumpManager.Instance;
        GameObject[] red = TargetManager.Instance.ValidTargets.Where(g => g.GetComponent<ITeamAssignment>().Team == GameTeam.TeamRed).ToArray();
        Assert.Equal(3, red.Length);
        foreach (GameObject unit in red)
        {
            unit.GetComponent<IDeathController>().Die();
        }
        Assert.True(Host.RunUntil(() => trump.AlreadyProclaimed, 5));
        // A player win shows Victory and plays the Fanfare clip on the effects source.
        Assert.Equal("Victory!", World.Find<Text>("BannerText").text);
        Assert.Equal("Fanfare", AudioManager.Instance.EffectsAudioSource.clip.name);
        World.WaitFor("GamePlayStats");
        // Winning the highest unlocked level raises MaxLevel from 1 to 2 and writes
        // Progress.progress to the data path. A restart from that path reads back 2.
        Assert.Equal(2, GameManager.Instance.CampaignState.MaxLevel);

        string dataPath = Application.dataPath;
        Assert.True(File.Exists(Path.Combine(dataPath, "Progress.progress")));
        Game.Setup(dataPath, true);
        Game.Load("Init");
        Assert.Equal(2, GameManager.Instance.CampaignState.MaxLevel);
    }

    [Fact]
    public void OnlyLevelsOneToMaxLevelAreUnlocked()
    {
        World.Setup();
        Game.Load("Init");
        GameManager manager = GameManager.Instance;
        manager.CampaignState.MaxLevel = 3;
        // Level 0 and any level above MaxLevel are locked.
        Assert.Equal(new[] { false, true, true, true, false, false, false }, new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(manager.LevelUnlocked));
        Assert.False(manager.LevelUnlocked(-1));
        manager.CampaignState.MaxLevel = 7;
        // Even with MaxLevel 7, level 6 stays locked, so a bound other than MaxLevel also applies.
        Assert.False(manager.LevelUnlocked(6));
    }

    /// <summary>Plays the level with one blue heavy tank and lets the chosen team lose all its units.</summary>
    private static void PlayLevel(int level, int maxLevel, params GameTeam[] losers)
    {
        // The blue heavy tank goes on cell (24, 30), as in the single-level test.
        InCampaignEditor(level, maxLevel);
        Program.ChooseBrush("BlueHeavyTankBrush");
        Program.ClickCell("BlueMap", 24, 30, PointerEventData.InputButton.Left);
        Program.Press("Play");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("MainGame", StringComparison.Ordinal), 10));
        Host.Frame();
        // Only losers that have an IDeathController are killed. The list is copied first, so
        // deaths cannot change it during the loop.
        foreach (GameObject unit in TargetManager.Instance.ValidTargets.Where(g => losers.Contains(g.GetComponent<ITeamAssignment>().Team) && g.GetComponent<IDeathController>() != null).ToArray())
        {
            unit.GetComponent<IDeathController>().Die();
        }
        TrumpManager trump = TrumpManager.Instance;
        Assert.True(Host.RunUntil(() => trump.AlreadyProclaimed, 5));
    }

    /// <summary>
    /// Winning level 2 of 3 leaves MaxLevel at 3 and leads to the campaign menu. Losing level 3
    /// keeps MaxLevel at 3 and returns to the editor. Winning level 5 of 5 shows the completion
    /// banner and leads to the main menu.
    /// </summary>
    [Theory]
    [InlineData(2, 3, GameTeam.TeamRed, 3, "Victory!", "CampaignMenu")]
    [InlineData(3, 3, GameTeam.TeamBlue, 3, "Defeat :(", "CampaignEditor")]
    [InlineData(5, 5, GameTeam.TeamRed, 5, "Congrats! You completed pre-alpha!", "MainMenu")]
    public void AnEndedLevelShowsItsBannerAndLeadsOnAfterTheStats(int level, int maxLevel, GameTeam loser, int newMaxLevel, string banner, string afterStats)
    {
        PlayLevel(level, maxLevel, loser);
        Assert.Equal(banner, World.Find<Text>("BannerText").text);
        // The effects source has a clip only when red lost, which is when the player won.
        Assert.Equal(loser == GameTeam.TeamRed, AudioManager.Instance.EffectsAudioSource.clip != null);
        World.WaitFor("GamePlayStats");
        Assert.Equal(newMaxLevel, GameManager.Instance.CampaignState.MaxLevel);
        Program.Press("Close");
        World.WaitFor(afterStats);
    }

    [Fact]
    public void ADrawLeadsBackToTheEditorWithoutAFanfare()
    {
        // Both teams lose all their units, so the battle is a draw: there is no fanfare, MaxLevel
        // stays at 1 and Close returns to the editor.
        PlayLevel(1, 1, GameTeam.TeamRed, GameTeam.TeamBlue);
        Assert.Equal("Stalemate :(", World.Find<Text>("BannerText").text);
        Assert.Null(AudioManager.Instance.EffectsAudioSource.clip);
        World.WaitFor("GamePlayStats");
        Assert.Equal(1, GameManager.Instance.CampaignState.MaxLevel);
        Program.Press("Close");
        World.WaitFor("CampaignEditor");
    }

    [Fact]
    public void StartingOverGoesBackToLevelOneAndSavesAtOnce()
    {
        World.StartIn("Sandbox");
        GameManager manager = GameManager.Instance;
        manager.CampaignState.MaxLevel = 4;
        // Starting over drops MaxLevel to 1 and writes it to the progress file at once, without
        // any battle.
        manager.CampaignStartOver();
        Assert.Equal(1, manager.CampaignState.MaxLevel);
        Assert.Equal(1, SaveManager.Instance.LoadProgress(Application.dataPath + "/Progress").CampaignState.MaxLevel);
    }
}
