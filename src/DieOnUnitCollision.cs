/*
 * Kills this unit through its death controller when it collides with a unit that its team
 * assignment reports as an enemy. Without a team assignment, collisions are ignored.
 */
using UnityEngine;

public class DieOnUnitCollision : MonoBehaviour, IUnitCollisionListener
{
    void IUnitCollisionListener.OnUnitCollision(GameObject other)
    {
        var team = TeamAssignment;
        if (team != null && team.IsEnemy(other))
        {
            DeathController.Die();
        }
    }

    IDeathController DeathController
    {
        get
        {
            return gameObject.GetComponent<IDeathController>();
        }
    }

    ITeamAssignment TeamAssignment
    {
        get
        {
            return gameObject.GetComponent<ITeamAssignment>();
        }
    }
}
