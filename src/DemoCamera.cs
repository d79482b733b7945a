using UnityEngine;

/// <summary>
/// Moves by a fixed offset every frame in local space, so speed depends on frame rate.
/// </summary>
public class DemoCamera : MonoBehaviour
{
    public Vector3 move = Vector3.zero;


    // Update is called once per frame
    void Update()
    {
        transform.Translate(move);
    }
}
