/*
 * Two teams, red and blue, marked Serializable.
 */
using System;
using UnityEngine;

[Serializable]
public enum GameTeam {
    TeamRed,
    TeamBlue
}
