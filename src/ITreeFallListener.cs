/*
 * Receives a callback through OnTreeFall.
 */
using UnityEngine;

public interface ITreeFallListener {
    void OnTreeFall();
}
