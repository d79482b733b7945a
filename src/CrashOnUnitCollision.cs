/*
 * When the unit-collision callback fires and this object's IDeathController reports it dead, sets
 * the Animator bool "Crashed"; both components are looked up again on every call.
 */
using UnityEngine;

public class CrashOnUnitCollision : MonoBehaviour, IUnitCollisionListener  {

    #region IUnitCollisionListener implementation
    
    void IUnitCollisionListener.OnUnitCollision(GameObject other)
    {
        if (DeathController.IsDead) {
            Animator.SetBool("Crashed", true);
        }
    }

    #endregion
    
    private Animator Animator
    {
        get {
            return gameObject.GetComponent<Animator>();
        }
    }

    private IDeathController DeathController
    {
        get {
            return gameObject.GetComponent<IDeathController>();
        }
    }
}
