/*
 * Fires projectiles from a cannon. A Reload fraction rises toward 1 over ReloadTime. CannonFire
 * empties it and queues a shot FireDelay seconds later, and each tick fires every queued shot that
 * is due. A shot spawns BulletPrefab at the barrel with a randomised direction, launch impulse,
 * spin and recoil, then notifies each ICannonListener on the object, which also hears when
 * reloading completes. All updating stops once the unit is dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CannonFireController : MonoBehaviour, ICannonFireController {
	public GameObject Cannon;
	public GameObject BulletPrefab;
	public float ReloadTime = 3;
	public float _MuzzleSpeed = 700;
	public float _MuzzleSlowDown = 1.0f;
	public float MuzzleSlowDown {
		get {
			return _MuzzleSlowDown;
		}
		set {
			_MuzzleSlowDown = value;
		}
	}
	public Vector3 _BarrelPosition = new Vector3(0, 0, 0); // Local to Cannon
	public Vector3 _BarrelRotation = new Vector3(0, 0, 0); // Local to BarrelPosition
	public float BarrelInaccuracy = 3.0f;
	public float BarrelCaliber = 0.07f; // meters
	public float RiflingTwist = 20.0f; // revolutions / caliber
	public float RecoilForce = 100f;
	public float FireDelay = 0.75f;

	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}
	/// <summary>
	/// Matches the loop that is running, so reload progress per second is the same in both modes.
	/// </summary>
	private float TimeDelta {
		get {
			return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
		}
	}

	public float MuzzleSpeed {
		get {
			return _MuzzleSpeed;
		}
	}

	private IDeathController DeathController {
		get {
			return this.gameObject.GetComponent<IDeathController>();
		}
	}

	private bool IsDead {
		get {
			return DeathController.IsDead;
		}
	}

	/// <summary>
	/// Editor gizmo: a 5-unit line along the barrel, with an arrowhead made of two 1.2-unit strokes
	/// rotated ±150°.
	/// </summary>
	private void OnDrawGizmosSelected() {
		Vector3 dirvec = BarrelDirection;
		Vector3 barrelPos = BarrelPosition;
		Vector3 lineEnd = barrelPos + dirvec * 5.0f;
		Gizmos.DrawLine (barrelPos, lineEnd);
		Gizmos.DrawLine (lineEnd, lineEnd + (BarrelRotation * Quaternion.Euler (new Vector3 (0.0f, 150.0f, 0.0f))) * Vector3.forward * 1.2f);
		Gizmos.DrawLine (lineEnd, lineEnd + (BarrelRotation * Quaternion.Euler (new Vector3 (0.0f, -150.0f, 0.0f))) * Vector3.forward * 1.2f);
	}

	/// <summary>
	/// Reload progress, where 0 means just fired and 0.99 or above means ready. Start randomises
	/// it.
	/// </summary>
	private float Reload;

	/// <summary>
	/// With ReloadTime 3 at about 60 fps, each tick adds about 0.0056, so readiness comes after
	/// roughly 2.97 s. The loaded event fires only on the tick that crosses 0.99; after that Reload
	/// is pinned at 1.
	/// </summary>
	private void UpdateReload() {
		if (Reload < 0.99f) {
			bool cannonReady = CannonReady;
			Reload = Mathf.Max (Reload, (Reload + TimeDelta / ReloadTime));
			if (!cannonReady && CannonReady) {
				// Fire Cannon Loaded Event
				ICannonListener[] listeners = this.gameObject.GetComponents<ICannonListener>();
				foreach (ICannonListener listener in listeners) {
					listener.OnCannonLoaded();
				}
			}
		} else {
			Reload = 1;
		}
	}

	public bool CannonReady {
		get {
			return Reload >= 0.99f;
		}
	}

	public Vector3 BarrelPosition {
		get {
			return Cannon.transform.TransformPoint(_BarrelPosition);
		}
	}
	private Quaternion BarrelRotation {
		get {
			return Cannon.transform.rotation * Quaternion.Euler(_BarrelRotation);
		}
	}
	public Vector3 BarrelDirection {
		get {
			return BarrelRotation * Vector3.forward;
		}
	}

	/// <summary>
	/// Applied as an impulse, so the spawned bullet's speed is MuzzleSpeed * MuzzleSlowDown
	/// regardless of its mass. For example, 700 * 0.665 ≈ 465.5 m/s.
	/// </summary>
	private float GetBulletForce(GameObject bullet) {
		Rigidbody bulletBody = bullet.GetComponent<Rigidbody> ();
		return MuzzleSpeed * MuzzleSlowDown * bulletBody.mass;
	}

	private float GetBulletTorque(GameObject bullet) {
		// http://www.precisionshooting.com/articles/bullet_weight_twist.htm
		// d = twist_time * rifling_twist
		// twist_time = MV / d
		// delta_theta = d * TimeDelta

		Rigidbody bulletBody = bullet.GetComponent<Rigidbody> ();
		// With the defaults, 700 / (20 * 0.07) = 500 before slow-down.
		float twistTime = MuzzleSpeed * MuzzleSlowDown / (RiflingTwist * BarrelCaliber);
		float radius = bullet.GetComponent<CapsuleCollider> ().radius;
		float deltaTheta = twistTime * Mathf.PI * bulletBody.mass * radius * radius * (Time.fixedDeltaTime / 2.0f);
		return deltaTheta;
	}

	private void DoCannonFire() {
		// Abort if dead
		if (this.gameObject == null || IsDead) {
			return;
		}

		// Instantiate new bullet
		GameObject bullet = (GameObject)Instantiate(BulletPrefab, BarrelPosition, BarrelRotation * BulletPrefab.transform.rotation);
		
		// Projectile Movement
		Rigidbody bulletBody = bullet.GetComponent<Rigidbody> ();
		Vector3 dirvec = BarrelDirection;
		// Random pitch within ±BarrelInaccuracy/4 and yaw within ±BarrelInaccuracy/2. The default
		// of 3 gives ±0.75° and ±1.5°.
		Quaternion inaccuracy = Quaternion.Euler(UnityEngine.Random.Range (-BarrelInaccuracy / 4.0f, BarrelInaccuracy / 4.0f), UnityEngine.Random.Range (-BarrelInaccuracy / 2.0f, BarrelInaccuracy / 2.0f), 0.0f);
		dirvec = (inaccuracy * dirvec).normalized;
		float force = GetBulletForce(bullet);
		float torque = GetBulletTorque(bullet);
		// Raised so that the spin impulse is not cut down by the body's angular velocity limit.
		bulletBody.maxAngularVelocity = Mathf.PI * 4000;
		bulletBody.AddForce (dirvec * force, ForceMode.Impulse);
		bulletBody.AddTorque(dirvec * torque, ForceMode.Impulse);

		// Recoil
		Cannon.GetComponent<Rigidbody>().AddForce(dirvec * -RecoilForce, ForceMode.Impulse);

		// Fire cannon shoot event
		ICannonListener[] listeners = this.gameObject.GetComponents<ICannonListener>();
		foreach (ICannonListener listener in listeners) {
			listener.OnCannonShoot();
		}
	}

	/// <summary>
	/// Reload is zeroed at once, so repeated calls during FireDelay cannot queue extra shots.
	/// </summary>
	public void CannonFire () {
		if (CannonReady && !IsDead) {
			Reload = 0;
			FireQueue.Enqueue(Time.time + FireDelay);
		}
	}

	/// <summary>
	/// Holds the times at which queued shots become due. It is created in Start, and every entry
	/// that is due is fired in a single tick.
	/// </summary>
	private Queue<float> FireQueue;
	private void UpdateFireQueue() {
		while (FireQueue.Count > 0 && FireQueue.Peek() <= Time.time) {
			FireQueue.Dequeue();
			DoCannonFire();
		}
	}

	private void DoUpdate() {
		if (IsDead) {
			return;
		}
		UpdateReload ();
		UpdateFireQueue();
	}

	private void FixedUpdate() {
		if (UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Update() {
		if (!UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Start() {
		// A random starting load keeps units spawned together from firing in unison.
		Reload = UnityEngine.Random.Range (0.0f, 1.0f);
		FireQueue = new Queue<float> ();
	}
}
