/*
 * Colors the attached Text with SelectColor while the watched control is selected. When it is
 * unselected, the color read in Awake, before OnEnable subscribes, is restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextColorOnSelection : OnSelectionBase {
    public Color SelectColor;

    private Color OriginalColor;
    
    private Text Text {
        get { return gameObject.GetComponent<Text>(); }
    }

    protected override void OnSelectionChanged(bool value) {
        if (value) {
            Text.color = SelectColor;
        } else {
            Text.color = OriginalColor;
        }
    }
    
    private void Awake() {
        OriginalColor = Text.color;
    }
}
