/*
 * Each frame, writes two status lines from a SpawnMapEditor into the attached Text. The first
 * covers units left or added, the second money left or spent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMapCampaignInfo : MonoBehaviour {
    public GameObject EditorObject;

    private SpawnMapEditor Editor {
        get {  return EditorObject.GetComponent<SpawnMapEditor>(); }
    }

    private void UpdateText() {
        SpawnMapEditor editor = Editor;
        Text text = gameObject.GetComponent<Text>();
        string str = string.Empty;

        // A positive limit shows what remains. Without a limit, zero usage reads as no limit and
        // otherwise the running total is shown; e.g. no unit limit with 3 units placed gives
        // "ADDED UNITS: 3".
        if (editor.UnitLimit > 0) {
            str += "Units left: " + editor.UnitCountLeft;
        } else if (editor.UnitCount == 0) {
            str += "NO UNIT LIMIT";
        } else {
            str += "ADDED UNITS: " + editor.UnitCount;
        }

        str += "\n";

        if (editor.MoneyLimit > 0) {
            str += "MONEY LEFT: " + editor.MoneyLeft;
        } else if (editor.MoneySpent == 0) {
            str += "NO MONEY LIMIT";
        } else {
            str += "MONEY SPENT: " + editor.MoneySpent;
        }

        text.text = str;
    }

    private void UpdateEditor() {
    }

    private void Update() {
        UpdateEditor();
        UpdateText();
    }
}
