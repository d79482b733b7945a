/*
 * Graph debug display choices: areas, G, H, F, penalty, connections, tags.
 */
using UnityEngine;

public enum GraphDebugMode {
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    Tags
}
