/*
 * When the bullet-collision callback fires and this object's IDeathController reports it dead,
 * sets the Animator bool "Crashed"; both components are looked up again on every call.
 */
using UnityEngine;

public class CrashOnBulletCollision : MonoBehaviour, IBulletCollisionListener  {

    #region IBulletCollisionListener implementation
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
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
