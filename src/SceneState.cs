/*
 * Scene states, marked Serializable, from initializing through menus, editor, gameplay and stats.
 */
using System;
using UnityEngine;

[Serializable]
public enum SceneState {
    Initializing,
    MainMenu,
    CampaignMenu,
    InEditor,
    InGamePlay,
    Stats,
    Options,
}
