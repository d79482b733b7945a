/*
 * Converts dropdown labels such as "Map 2" to scene names such as "MainGame2" and back, with Map 1
 * standing for the bare "MainGame". It passes the chosen scene name to a GameManagerAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class MapOptionSwitcher : MonoBehaviour {
    public GameManagerAction Action;

    private Dropdown Dropdown {
        get { return gameObject.GetComponent<Dropdown>(); }
    }

    /// <summary>
    /// "Map 12" gives "MainGame12"; a label without the pattern has an empty group and also yields
    /// "MainGame".
    /// </summary>
    private string MapOptionToSceneName(string mapOption) {
        Match match = Regex.Match(mapOption, "Map ([0-9]+)");

        if (match.Groups[1].Value == "1") {
            return "MainGame";
        }

        return "MainGame" + match.Groups[1].Value;
    }

    private string SceneNameToMapOption(string sceneName) {
        // The * lets a bare "MainGame" match with an empty number, which becomes "Map 1".
        Match match = Regex.Match(sceneName, "MainGame([0-9]*)");

        if (match.Groups[1].Value == string.Empty) {
            return "Map 1";
        }

        return "Map " + match.Groups[1].Value;
    }

    public string SceneName { 
        get { return MapOptionToSceneName(Dropdown.options[Dropdown.value].text); }
        set {
            string mapOption = SceneNameToMapOption(value);
            Dropdown.value = Dropdown.options.FindIndex(o => o.text == mapOption);
        }
    }

    public void ActionSceneName() {
        Action.ActionStr(SceneName);
    }
}
