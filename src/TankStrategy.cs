using UnityEngine;

/// <summary>
/// Tank strategy choices: distant hit, follow, charge or random wander.
/// </summary>
public enum TankStrategy {
    DistantHit,
    Follow,
    Charge,
    RandomWander,
}
