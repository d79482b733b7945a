/*
 * Each frame, tints the attached RawImage with UnlockedColor while the game manager reports Level
 * unlocked, and otherwise restores the color read at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorOnLevel : MonoBehaviour {
    public int Level;
    public Color UnlockedColor;

    private Color OriginalColor;

    private RawImage RawImage {
        get { return gameObject.GetComponent<RawImage>(); }
    }

    private void UpdateColor() {
        bool unlocked = GameManager.Instance.LevelUnlocked(Level);

        if (unlocked) {
            RawImage.color = UnlockedColor;
        } else {
            RawImage.color = OriginalColor;
        }
    }

    private void Update() {
        UpdateColor();
    }

    /// <summary>
    /// Start runs before the first Update, so the untinted color is stored before any tint is
    /// applied.
    /// </summary>
    private void Start() {
        OriginalColor = RawImage.color;
    }
}
