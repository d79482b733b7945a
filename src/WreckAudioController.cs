/*
 * Takes over the shared AudioSource when the unit dies or becomes immobilized, and loops the wreck
 * clip at normal pitch from a random start. When it loses the source, it stops playback only if
 * its own clip is still loaded.
 */
using UnityEngine;

public class WreckAudioController : BackgroundAudioControllerBase, IDeathListener, IImmobilizeListener
{
    public AudioClip AudioClip;

    void IDeathListener.OnDeath()
    {
        TakeOverAudio();
    }

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        if (value)
        {
            TakeOverAudio();
        }
    }

    public override void OnAudioTaken()
    {
        AudioSource.clip = AudioClip;
        AudioSource.pitch = 1;
        AudioSource.loop = true;
        float clipTime = Random.Range(0, AudioSource.clip.length);
        AudioSource.time = clipTime;
        AudioSource.Play();
    }

    public override void OnAudioGivenAway()
    {
        if (AudioSource.clip == AudioClip)
        {
            AudioSource.Stop();
            AudioSource.clip = null;
        }
    }
}
