/*
 * Plays a looping engine clip on the shared AudioSource. While it owns the source and the engine
 * is alive, it sets the pitch every frame from engine RPM relative to maximum RPM, scaled by
 * PitchAdjust. Death gives the source away for good, and immobilization pins the pitch to a fixed
 * ratio.
 */
using UnityEngine;

public class EngineAudioController : BackgroundAudioControllerBase, IDeathListener, IImmobilizeListener
{
    public AudioClip AudioClip;

    public bool Immobilized = false;

    public bool EngineDead = false;

    public float Pitch;
    public float PitchAdjust = 3f;

    void IDeathListener.OnDeath()
    {
        EngineDead = true;
        GiveAwayAudio();
    }

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        Immobilized = true;
    }

    IEngineController EngineController
    {
        get
        {
            return gameObject.GetComponent<IEngineController>();
        }
    }

    void UpdateAudioPitch()
    {
        if (!OwnsAudioSource)
        {
            return;
        }
        if (EngineDead)
        {
            return;
        }
        if (Immobilized)
        {
            // With the default PitchAdjust of 3, this gives an audio pitch of 0.4.
            Pitch = 90f / 675f;
        }
        else
        {
            // For example, 2000 of 4000 RPM gives 0.5, which is pitch 1.5 at the default
            // adjustment.
            Pitch = EngineController.EngineRPM / EngineController.MaxEngineRPM;
        }
        AudioSource.pitch = Pitch * PitchAdjust;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAudioPitch();
    }

    public override void OnAudioTaken()
    {
        AudioSource.clip = AudioClip;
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
