/*
 * Each frame, also in the editor, fits the attached camera's viewport to the on-screen area of a
 * UI panel, and enables the camera only while that panel is active in the hierarchy. GetScreenRect
 * measures the panel in pixels from the top-left; Update turns that into the camera's normalized,
 * bottom-left-based rect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraRectFitter : MonoBehaviour {
    public Canvas Canvas;
    public GameObject Panel;

    private void Update() {
        Camera cam = gameObject.GetComponent<Camera>();
        if (cam == null || Canvas == null) return;

        RectTransform r = (RectTransform)Panel.transform;
        Rect rect = GetScreenRect(r, Canvas);

        // Example: on a 1000x500 screen, a panel at x 100, 50 px from the top, sized 200x100,
        // gives (0.1, (500-50-100)/500 = 0.7, 0.2, 0.2).
        Rect newRect = new Rect(
            rect.x / Screen.width,
            (Screen.height - rect.y - rect.height) / Screen.height,
            rect.width / Screen.width,
            rect.height / Screen.height);

        cam.rect = newRect;
        cam.enabled = Panel.activeInHierarchy;
    }

    public static Rect GetScreenRect(RectTransform rectTransform, Canvas canvas) {
        Vector3[] corners = new Vector3[4];
        Vector3[] screenCorners = new Vector3[2];

        rectTransform.GetWorldCorners(corners);

        // Camera and world-space canvases project through the canvas camera; overlay canvases pass
        // null, which RectTransformUtility treats as screen space.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera ||
            canvas.renderMode == RenderMode.WorldSpace) {
            screenCorners[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
            screenCorners[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
        } else {
            screenCorners[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
            screenCorners[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
        }

        // Flips y to a top-left origin; corners[1] is the top-left and corners[3] the bottom-right
        // corner, so the resulting size is positive.
        screenCorners[0].y = Screen.height - screenCorners[0].y;
        screenCorners[1].y = Screen.height - screenCorners[1].y;

        return new Rect(screenCorners[0], screenCorners[1] - screenCorners[0]);
    }
}
