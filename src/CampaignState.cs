/*
 * Serializable campaign data: progress records an optional team with max and current level
 * numbers, and a struct pairs a team with one level number.
 */
using System;

[Serializable]
public class CampaignState
{
	public GameTeam? Team;
	
	public int MaxLevel;
	
	public int CurrentLevel;
}

[Serializable]
public struct CampaignLevel
{
	public GameTeam GameTeam;

	public int Level;

	public CampaignLevel(GameTeam gameTeam, int level)
	{
		this.GameTeam = gameTeam;
		this.Level = level;
	}
}
