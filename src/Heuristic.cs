/*
 * Heuristic choices: Manhattan, diagonal Manhattan, Euclidean, or none.
 */
using UnityEngine;

public enum Heuristic {
    Manhattan,
    DiagonalManhattan,
    Euclidean,
    None,
}
