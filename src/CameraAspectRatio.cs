/*
 * Sets the attached camera's aspect to AspectRatio once at Start, in the editor as well as in
 * play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraAspectRatio : MonoBehaviour {
    public float AspectRatio = 1f;

    private void Start() {
        Camera cam = gameObject.GetComponent<Camera>();
        cam.aspect = AspectRatio;
    }
}
