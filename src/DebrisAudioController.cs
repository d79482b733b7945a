/*
 * On explosion, takes over the shared AudioSource and loops the debris clip at normal pitch from a
 * random start point. When it gives the source away, it stops playback only if its own clip is
 * still loaded.
 */
using UnityEngine;

public class DebrisAudioController : BackgroundAudioControllerBase, IExplosionListener
{
    public AudioClip AudioClip;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        TakeOverAudio();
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
