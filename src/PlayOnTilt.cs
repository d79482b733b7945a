/*
 * Plays the sound once, the first time the object's up axis tilts more than MinAngle degrees away
 * from world up.
 */
using UnityEngine;

public class PlayOnTilt : PlayOnBase
{
    public float MinAngle = 10;

    public bool AlreadyPlayed;

    void UpdateTilt()
    {
        var angle = Vector3.Angle(Vector3.up, gameObject.transform.up);
        if (!AlreadyPlayed && angle > MinAngle)
        {
            AlreadyPlayed = true;
            DoPlay();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTilt();
    }
}
