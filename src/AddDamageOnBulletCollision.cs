/*
 * Applies DamageAmount once to each IDamageable component on the collision's other object whenever
 * a bullet collision is reported.
 */
using UnityEngine;

public class AddDamageOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    public float DamageAmount = 500.0f;

    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        var damages = collision.gameObject.GetComponents<IDamageable>();
        foreach (var damage in damages)
        {
            damage.AddDamage(DamageAmount);
        }
    }
}
