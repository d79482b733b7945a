using System;

/// <summary>
/// Names a spawnable unit by team and type; UnitIdent tells apart units of the same team and type
/// and is compared without case.
/// </summary>
[Serializable]
public class SpawnableUnitIdent
{
    public GameTeam TeamIdent;
    public UnitType UnitType;
    public string UnitIdent = "";
}
