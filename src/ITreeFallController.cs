/*
 * Fallen flag, with TreeFall to make the tree fall.
 */
using UnityEngine;

public interface ITreeFallController {
    bool AlreadyFallen { get; }

    void TreeFall();
}
