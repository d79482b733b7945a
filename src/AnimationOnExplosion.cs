/*
 * On an explosion, sets the configured bool on this object's Animator to true; the blast position
 * is not used.
 */
using UnityEngine;

public class AnimationOnExplosion : MonoBehaviour, IExplosionListener
{
    public string AnimatorFlag = "Explosion";

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        Animator.SetBool(AnimatorFlag, true);
    }

    Animator Animator
    {
        get
        {
            return gameObject.GetComponent<Animator>();
        }
    }
}
