/*
 * Forwards end-of-gameplay stats to GameManager after a delay, running the wait as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTransitionOnWinning : MonoBehaviour, ITrumpListener
{
    public float Delay;

    void ITrumpListener.OnGamePlayEnded(GamePlayStats stats)
    {
        StartCoroutine(DelayedTransition(stats));
    }

    IEnumerator DelayedTransition(GamePlayStats stats)
    {
        // A realtime wait ignores Time.timeScale, so the delay still elapses while gameplay time
        // is paused or slowed.
        yield return new WaitForSecondsRealtime(Delay);
        GameManager.Instance.GamePlayEnded(stats);
    }
}
