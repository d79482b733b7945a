/*
 * Delegate receiving an AstarPath script.
 */
using UnityEngine;
using Pathfinding;

public delegate void OnScanDelegate(AstarPath script); 
