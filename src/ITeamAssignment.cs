/*
 * Gives a GameTeam and tests other objects as enemy or ally.
 */
using UnityEngine;

public interface ITeamAssignment {
    GameTeam Team { get; }

    bool IsEnemy(GameObject other);
    bool IsAlly(GameObject other);
}
