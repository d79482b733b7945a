/*
 * Delegate receiving a Path.
 */
using UnityEngine;
using Pathfinding;

public delegate void OnPathDelegate(Path p); 
