/*
 * Rebuilds a text column every frame from the GameManager's list of games. With Header set it
 * writes row labels; otherwise it writes Team's figures. Two such objects placed side by side
 * therefore form aligned label and value columns. A unit type gets a row only if either team used
 * it, so both columns skip the same rows.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class StatGameInfoController : MonoBehaviour
{
	public bool Header;
	
	public GameTeam Team;
	
	Text Text
	{
		get
		{
			return gameObject.GetComponent<Text>();
		}
	}

	/// <summary>
	/// Indexes every UnitType, so each team's UnitsUsed must hold a key for all of them. This is
	/// Team's total only, so a header object's Team field matters too.
	/// </summary>
	int GetTotalUnitCount(GamePlayStats stats)
	{
		int count = 0;
		foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
		{
			count += stats.TeamStats[Team].UnitsUsed[type];
		}
		return count;
	}

	string GetTextForUnitType(GamePlayStats stats, UnitType unitType, string label)
	{
		string txt = string.Empty;

		if (stats.TeamStats[GameTeam.TeamRed].UnitsUsed[unitType] > 0 || stats.TeamStats[GameTeam.TeamBlue].UnitsUsed[unitType] > 0)
		{
			if (this.Header)
			{
				txt += label + ":\n";
			}
			else
			{
				if (stats.TeamStats[Team].UnitsUsed[unitType] > 0)
				{
					if (unitType == UnitType.LandMine)
					{
						// For mines, killed counts as exploded and okay counts as not exploded.
						txt += stats.TeamStats[Team].UnitsKilled[unitType] + " exploded / ";
						txt += stats.TeamStats[Team].UnitsOkay[unitType] + " not exploded\n";
					}
					else 
					{
						// Example: 3 okay, 1 immobilized and 2 killed light tanks give "3 okay / 1
						// imm / 2 killed \n". Stationary types omit the imm part.
						txt += stats.TeamStats[Team].UnitsOkay[unitType] + " okay / ";

						if (unitType != UnitType.LandMine && unitType != UnitType.Artillery && unitType != UnitType.AntiTank)
						{
							txt += stats.TeamStats[Team].UnitsImmobilized[unitType] + " imm / ";
						}
						txt += stats.TeamStats[Team].UnitsKilled[unitType] + " killed \n";
					}
				}
				else
				{
					// A dash keeps the row aligned when only the other team used this type.
					txt += "- \n";
				}
			}
		}
		return txt;
	}

	string GetGameText()
	{
		var manager = GameManager.Instance;
		if (manager.CurrentGamePlayStats.Count == 0)
		{
			if (this.Header)
			{
				return "NO GAMES :(\n\n";
			}
			return "\n\n";
		}

		var txt = string.Empty;

		int gameCount = 0;
		foreach (var stats in manager.CurrentGamePlayStats)
		{
			gameCount++;

			// Game headings appear only when there is more than one game; the value column gets a
			// blank line to match.
			if (manager.CurrentGamePlayStats.Count > 1)
			{
				if (this.Header)
				{
					txt += "GAME " + gameCount + ":\n";
				}
				else
				{
					txt += "\n";
				}
			}

			var totalUnitCount = this.GetTotalUnitCount(stats);
			if (totalUnitCount == 0)
			{
				if (this.Header)
				{
					txt += "No units :(\n";
				}
				else
				{
					txt += "\n";
				}
			}
			else
			{
				txt += GetTextForUnitType(stats, UnitType.LightTank, "Light tanks");
				txt += GetTextForUnitType(stats, UnitType.MediumTank, "Medium tanks");
				txt += GetTextForUnitType(stats, UnitType.HeavyTank, "Heavy tanks");
				txt += GetTextForUnitType(stats, UnitType.AntiTank, "Anti-tanks");
				txt += GetTextForUnitType(stats, UnitType.Artillery, "Artillery");
				txt += GetTextForUnitType(stats, UnitType.LandMine, "Land mines");
				txt += "\n";
			}
		}

		return txt;
	}

	void UpdateGameText()
	{
		Text.text = GetGameText();
	}

	void Update()
	{
		UpdateGameText();
	}
}
