/*
 * Three values IUpdatableGraph.CanUpdateAsync returns for where updates run.
 */
using UnityEngine;

public enum GraphUpdateThreading {
    UnityThread,
    SeparateThread,
    SeparateAndUnityInit,
}
