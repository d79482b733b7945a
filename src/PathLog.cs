/*
 * Path log levels, from None to Heavy, plus InGame and OnlyErrors.
 */
using UnityEngine;

public enum PathLog {
    None,
    Normal,
    Heavy,
    InGame,
    OnlyErrors,
}
