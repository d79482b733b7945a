/*
 * Lists three behaviour modes: at ease, engaged and panic.
 */
using UnityEngine;

public enum BehaviourMode {
    AtEase,
    Engaged,
    Panic,
}
