/*
 * Mirrors a SelectableControl's selection state into the Animator boolean parameter named by
 * AnimationName, through the OnSelectionBase subscription.
 */
using UnityEngine;

public class AnimationOnSelected : OnSelectionBase {
    public string AnimationName = "Selected";

    private Animator Animator {
        get { return gameObject.GetComponent<Animator>(); }
    }

    protected override void OnSelectionChanged(bool value) {
        Animator.SetBool(AnimationName, value);
    }
}
