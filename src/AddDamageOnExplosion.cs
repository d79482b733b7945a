/*
 * Applies area damage when an explosion is reported. Every collider within Radius of the blast
 * point is checked, and units whose type is listed in SkipUnitTypes are ignored. Each damageable
 * is walked up to its topmost parent, so one hierarchy is damaged once per explosion.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddDamageOnExplosion : MonoBehaviour, IExplosionListener
{
    public float Radius;
    public float DamageAmount;
    public UnitType[] SkipUnitTypes;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        AddDamage(position);
    }

    void AddDamage(Vector3 position)
    {
        HashSet<IDamageable> damages = new HashSet<IDamageable>();

        var colliders = Physics.OverlapSphere(position, Radius);
        foreach (var collider in colliders)
        {
            var go = collider.gameObject;
            var unitClass = go.GetComponent<IUnitClass>();
            if (unitClass != null && System.Array.IndexOf(SkipUnitTypes, unitClass.UnitType) > -1)
            {
                continue;
            }
            var comps = go.GetComponents<IDamageable>();
            foreach (var comp in comps)
            {
                var damageable = comp;
                // Climbing to the topmost ParentDamageable lets the parts of one hierarchy share
                // one entry in the set. For example, two child parts whose chains end at the same
                // parent give that parent DamageAmount once, not twice.
                while (damageable.ParentDamageable != null)
                {
                    damageable = damageable.ParentDamageable;
                }
                if (damages.Contains(damageable))
                {
                    continue;
                }
                damages.Add(damageable);
                damageable.AddDamage(DamageAmount);
            }
        }
    }
}
