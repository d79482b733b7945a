/*
 * Each frame, writes the SpawnMapEditor's placed unit count and total money spent into the
 * attached Text, without regard to any limits.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMapInfo : MonoBehaviour {
    public GameObject EditorObject;

    private SpawnMapEditor Editor {
        get {  return EditorObject.GetComponent<SpawnMapEditor>(); }
    }

    private void UpdateText() {
        SpawnMapEditor editor = Editor;
        Text text = gameObject.GetComponent<Text>();

        // MoneySpent sums every entry's cost again on each frame.
        text.text = "UNITS ADDED: " + editor.UnitCount + "\nMONEY SPENT: " + editor.MoneySpent;
    }

    private void UpdateEditor() {
    }

    private void Update() {
        UpdateEditor();
        UpdateText();
    }
}
