/*
 * Spins its object every frame about Axis in world space, at Speed degrees per second.
 * Time.deltaTime makes the rate frame-rate independent.
 */
using UnityEngine;

public class RotatePreview : MonoBehaviour
{
	public Vector3 Axis = new Vector3(0, 1, 0);

	public float Speed = 10f;

	void UpdateRotate()
	{
		gameObject.transform.rotation = Quaternion.AngleAxis(Speed * Time.deltaTime, Axis) * gameObject.transform.rotation;
	}

	void Update()
	{
		UpdateRotate();
	}
}
