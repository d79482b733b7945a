/*
 * On death, sets the configured Animator bool to true, fetching the Animator on this object at
 * each call.
 */
using UnityEngine;

public class AnimationOnDeath : MonoBehaviour, IDeathListener
{
    public string AnimatorFlag = "Death";

    void IDeathListener.OnDeath()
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
