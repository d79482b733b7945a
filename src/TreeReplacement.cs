/*
 * Serializable pair of Source and Dest GameObjects.
 */
using System;
using UnityEngine;

[Serializable]
public struct TreeReplacement {
    public GameObject Source;
    public GameObject Dest;
}
