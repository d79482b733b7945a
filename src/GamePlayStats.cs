/*
 * Plain result records for played games: per-team counts of units by type and outcome, plus armour
 * and damage totals, and for each game its duration, result and winner, which may be absent.
 */
using System.Collections.Generic;

public class GamePlayTeamStats
{
	public Dictionary<UnitType, int> UnitsOkay;
	
	public Dictionary<UnitType, int> UnitsImmobilized;
	
	public Dictionary<UnitType, int> UnitsKilled;
	
	public Dictionary<UnitType, int> UnitsUsed;
	
	public float TotalArmour;
	
	public float TotalDamage;
}

public class GamePlayStats
{
	public float TotalTime;
	
	public WinningResult Result;
	
	public GameTeam? Winner;
	
	public Dictionary<GameTeam, GamePlayTeamStats> TeamStats;
}
