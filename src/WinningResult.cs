/*
 * Results CheckWinning returns: in progress, no win, team won.
 */
using UnityEngine;

public enum WinningResult {
    InProgress,
    NoWin,
    TeamWon,
}
