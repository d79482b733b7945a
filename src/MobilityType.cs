/*
 * Stationary or mobile; TrumpManager never counts stationary units as immobilized.
 */
using UnityEngine;

public enum MobilityType {
    Stationary,
    Mobile
}
