/*
 * Moves the object each frame from input axes. The smoothed scroll wheel always pushes along the
 * object's own forward direction. The Forward, Up and Horizontal axes move it either in local
 * space or along a level ground plane, depending on RelativeMode.
 */
using UnityEngine;

public class AxisWalkController : MonoBehaviour
{
    public bool RelativeMode = true;

    public float CurrentScrollValue;

    public float ForwardSpeed = 1.0f;
    public float UpSpeed = 1.0f;
    public float HorizontalSpeed = 1.0f;
    public float ScrollSpeed = 100.0f;

    void UpdateRelative(float forwardDelta, float upDelta, float horizontalDelta)
    {
        transform.position += transform.TransformDirection(new Vector3(horizontalDelta, upDelta, forwardDelta));
    }

    void UpdateGlobal(float forwardDelta, float upDelta, float horizontalDelta)
    {
        // Forward and right are flattened to the ground plane and renormalized, so looking up or
        // down does not slow horizontal movement.
        Vector3 forwardOffset = new Vector3(transform.forward.x, 0, transform.forward.z).normalized * forwardDelta;
        Vector3 upOffset = Vector3.up * upDelta;
        Vector3 horizontalOffset = new Vector3(transform.right.x, 0, transform.right.z).normalized * horizontalDelta;

        transform.position += forwardOffset + upOffset + horizontalOffset;
    }

    void UpdateWalk()
    {
        // The deltaTime times 60 factor makes each speed a per-frame step at 60 FPS. At 30 FPS
        // each step is doubled, so the speed per second stays the same.
        var forwardDelta = Input.GetAxis("Forward") * ForwardSpeed * Time.deltaTime * 60;
        var upDelta = Input.GetAxis("Up") * UpSpeed * Time.deltaTime * 60;
        var horizontalDelta = Input.GetAxis("Horizontal") * HorizontalSpeed * Time.deltaTime * 60;

        var ScrollDelta = Mathf.Min(1, Time.deltaTime * 3);
        // Each frame blends the raw wheel axis into the stored value with weight 3 times
        // deltaTime, capped at 1. At 60 FPS that weight is 0.05, so a single notch decays smoothly
        // over many frames.
        CurrentScrollValue = Input.GetAxis("Mouse ScrollWheel") * ScrollDelta + CurrentScrollValue * (1 - ScrollDelta);
        var wheelForwardDelta = CurrentScrollValue * ScrollSpeed * Time.deltaTime * 60;

        UpdateRelative(wheelForwardDelta, 0, 0);
        if (RelativeMode)
        {
            UpdateRelative(forwardDelta, upDelta, horizontalDelta);
        }
        else
        {
            UpdateGlobal(forwardDelta, upDelta, horizontalDelta);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateWalk();
    }
}
