/*
 * Rotates the object from mouse movement, starting from the rotation it had at Start. Accumulated
 * yaw and pitch angles are kept and applied each frame on top of that original rotation, and
 * InverseTopDown flips the vertical direction.
 */
using UnityEngine;

public class MouseOrbitController : MonoBehaviour
{
    public bool InverseTopDown;

    public float HorizontalSpeed = 1f;
    public float VerticalSpeed = 1f;

    Quaternion OriginalRotation;
    float HorizontalRotation;
    float VerticalRotation;


    public static float ClampAngle(float angle)
    {
        // A single wrap step keeps accumulated angles within -180 to 180 for small increments; for
        // example, 190 becomes -170.
        if (angle < -180)
            angle += 360F;
        if (angle > 180)
            angle -= 360F;
        return angle;
    }

    void UpdateOrbit()
    {
        // Capping the frame time at 0.05 seconds keeps one long frame from scaling mouse input
        // into a large jump.
        var deltaTime = Mathf.Min(Time.deltaTime, 0.05f);

        var mouseX = HorizontalSpeed * Input.GetAxis("Mouse X") * deltaTime * 60;
        var mouseY = VerticalSpeed * Input.GetAxis("Mouse Y") * deltaTime * 60;

        HorizontalRotation += mouseX;
        VerticalRotation += mouseY;

        // clamp within bounds
        HorizontalRotation = ClampAngle(HorizontalRotation);
        VerticalRotation = ClampAngle(VerticalRotation);

        // prevent massive flings
        mouseX = Mathf.Max(-180, Mathf.Min(180, mouseX)) ;
        mouseY = Mathf.Max(-180, Mathf.Min(180, mouseY));

        Quaternion rotation;
        if(InverseTopDown)
        {
            rotation = Quaternion.Euler(VerticalRotation, HorizontalRotation, 0);
        }
        else
        {
            rotation = Quaternion.Euler(-VerticalRotation, HorizontalRotation, 0);    
        }
        transform.rotation = rotation * OriginalRotation;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateOrbit();
    }

    void StartBackup()
    {
        OriginalRotation = transform.rotation;
    }

    void Start()
    {
        StartBackup();
    }
}
