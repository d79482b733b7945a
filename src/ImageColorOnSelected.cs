/*
 * Colors the attached Image with SelectColor while the control is selected, and restores the color
 * saved in Awake when it is unselected. A RawImage is used instead when there is no Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColorOnSelected : OnSelectionBase {
    public Color SelectColor;

    private Color OriginalColor;

    private Image Image {
        get { return gameObject.GetComponent<Image>(); }
    }

    private RawImage RawImage {
        get { return gameObject.GetComponent<RawImage>(); }
    }

    protected override void OnSelectionChanged(bool value) {
        Image im = Image;
        RawImage ri = RawImage;

        // Image takes precedence here exactly as in Awake, so the restored color always comes from
        // the same component that was changed.
        if (im != null) {
            if (value) {
                im.color = SelectColor;
            } else {
                im.color = OriginalColor;
            }
        } else {
            if (value) {
                ri.color = SelectColor;
            } else {
                ri.color = OriginalColor;
            }
        }
    }

    private void Awake() {
        Image im = Image;
        RawImage ri = RawImage;

        if (im != null) {
            OriginalColor = im.color;
        } else {
            OriginalColor = ri.color;
        }
    }
}
