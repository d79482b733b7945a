/*
 * Runs the whole program through Program.Main and checks that it ends on the GamePlayStats scene
 * after one sandbox round won by a team.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The start: the example plays one sandbox round to the stats screen.</summary>
public class ExampleTests
{
    [Fact]
    public void TheStartPlaysARoundToAStatsScreenNamingTheWinner()
    {
        Assert.Equal(0, Program.Main(new string[0]));

        Assert.Equal("GamePlayStats", SceneManager.GetActiveScene().name);
        GamePlayStats stats = GameManager.Instance.LastGamePlayStats;
        Assert.Equal(WinningResult.TeamWon, stats.Result);
        // The summary texts are chosen by winner: the winner's ends in ": 1" and the loser's in ":
        // 0", the loser has no units left okay, and its stats text contains "killed".
        string winner = stats.Winner == GameTeam.TeamRed ? "SummaryRed" : "SummaryBlue";
        string loser = stats.Winner == GameTeam.TeamRed ? "SummaryBlue" : "SummaryRed";
        Assert.EndsWith(": 1", World.Find<Text>(winner).text);
        Assert.EndsWith(": 0", World.Find<Text>(loser).text);
        GameTeam losingTeam = stats.Winner == GameTeam.TeamRed ? GameTeam.TeamBlue : GameTeam.TeamRed;
        Assert.Equal(0, stats.TeamStats[losingTeam].UnitsOkay.Values.Sum());
        Assert.Contains("killed", World.Find<Text>(losingTeam == GameTeam.TeamRed ? "StatsRed" : "StatsBlue").text);
    }
}
