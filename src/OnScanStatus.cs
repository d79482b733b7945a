/*
 * Delegate receiving a scan Progress value.
 */
using System;
using UnityEngine;
using Pathfinding;

public delegate void OnScanStatus(Progress progress); 
