/*
 * Logs the rigidbody's speed and its spin every frame, converting angular speed from radians per
 * second to revolutions per second.
 */
using UnityEngine;

public class BulletDebug : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        var speed = gameObject.GetComponent<Rigidbody>().velocity.magnitude;
        var spin = gameObject.GetComponent<Rigidbody>().angularVelocity.magnitude / (2 * Mathf.PI);

        Debug.Log("Bullet speed: " + speed + " m/s");
        Debug.Log("Bullet spin: " + spin + " rps");
    }
}
