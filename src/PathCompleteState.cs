/*
 * Path result states: not calculated, error, complete, or partial.
 */
using UnityEngine;

public enum PathCompleteState {
    NotCalculated,
    Error,
    Complete,
    Partial,
}
