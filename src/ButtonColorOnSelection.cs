/*
 * Swaps a Button's normal and highlighted colors to the selection colors while its
 * SelectableControl is selected. When it is unselected, the colors captured in Awake are restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColorOnSelection : OnSelectionBase {
    public Color SelectHighlightedColor;
    public Color SelectNormalColor;

    private Color OriginalHighlightedColor;
    private Color OriginalNormalColor;

    private Button Button {
        get { return gameObject.GetComponent<Button>(); }
    }

    protected override void OnSelectionChanged(bool value) {
        Button btn = Button;

        // ColorBlock is a struct, so the edited copy must be assigned back to btn.colors; changing
        // the copy alone leaves the button unchanged.
        ColorBlock colorBlock = btn.colors;

        if (value) {
            colorBlock.normalColor = SelectNormalColor;
            colorBlock.highlightedColor = SelectHighlightedColor;
        } else {
            colorBlock.normalColor = OriginalNormalColor;
            colorBlock.highlightedColor = OriginalHighlightedColor;
        }

        btn.colors = colorBlock;
    }

    private void Awake() {
        Button btn = Button;
        ColorBlock colorBlock = btn.colors;
        OriginalNormalColor = colorBlock.normalColor;
        OriginalHighlightedColor = colorBlock.highlightedColor;
    }
}
