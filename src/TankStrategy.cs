using UnityEngine;

/// <summary>
/// Tank strategy choices: far follow, follow, charge or random wander.
/// </summary>
public enum TankStrategy {
    FarFollow,
    Follow,
    Charge,
    RandomWander,
}
