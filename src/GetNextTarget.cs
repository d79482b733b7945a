/*
 * Delegate taking a Path and current position, returning Vector3 points.
 */
using UnityEngine;
using Pathfinding;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition); 
