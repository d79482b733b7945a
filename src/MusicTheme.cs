/*
 * Music themes: none, main menu and battle.
 */
using UnityEngine;

public enum MusicTheme {
    NoMusic,
    MainMenu,
    Battle,
}
