/*
 * Play states, marked Serializable: initializing, sandbox and campaign.
 */
using System;
using UnityEngine;

[Serializable]
public enum PlayState {
    Initializing,
    Sandbox,
    Campaign,
}
