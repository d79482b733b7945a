/*
 * Stores this object's team and compares it with another object's team assignment. A null object,
 * or one without an assignment, counts as neither ally nor enemy.
 */
using UnityEngine;


public class IdentTeamAssignment : MonoBehaviour, ITeamAssignment
{
    public GameTeam _Team;
    public GameTeam Team
    {
        get { return _Team; }
        set { _Team = value; }
    }

    public bool IsAlly(GameObject other)
    {
        var otherTeam = other != null ? other.GetComponent<ITeamAssignment>() : null;
        return other != null && otherTeam != null && Team == otherTeam.Team;
    }

    public bool IsEnemy(GameObject other)
    {
        var otherTeam = other != null ? other.GetComponent<ITeamAssignment>() : null;
        return other != null && otherTeam != null && Team != otherTeam.Team;
    }
}
