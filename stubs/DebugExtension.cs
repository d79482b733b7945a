// Stand-in for the DebugExtension gizmo helper: it draws debug shapes in the editor, and there is no
// renderer here, so it draws nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawCircle(Vector3 position, float radius) { }

    public static void DrawPoint(Vector3 position, float scale) { }
}
