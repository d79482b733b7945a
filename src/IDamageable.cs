/*
 * Takes damage amounts and exposes a parent IDamageable.
 */
using UnityEngine;

public interface IDamageable {
    IDamageable ParentDamageable { get; }

    void AddDamage(float amount);
}
