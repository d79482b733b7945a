/*
 * Two callbacks: one on cannon loaded, one on cannon shoot.
 */
using UnityEngine;

public interface ICannonListener { 
    void OnCannonLoaded();
    void OnCannonShoot();
}
