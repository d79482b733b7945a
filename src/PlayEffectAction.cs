/*
 * Plays the assigned clip through the shared AudioManager each time Action is called.
 */
using UnityEngine;

public class PlayEffectAction : MonoBehaviour {
    public AudioClip clip;

    public void Action() {
        AudioManager.Instance.PlayClip(clip);
    }
}
