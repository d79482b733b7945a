/*
 * Lets several controllers on one object share an AudioSource with one owner at a time among them.
 * TakeOverAudio first makes any other controller on this object that owns the same source give it
 * away, then claims the source and calls the subclass hook OnAudioTaken. GiveAwayAudio reverses
 * this through OnAudioGivenAway.
 */
using UnityEngine;

public abstract class BackgroundAudioControllerBase : MonoBehaviour
{
    public bool OwnOnStart = false;

    public AudioSource _AudioSource;

    bool _OwnsAudioSource;

    public AudioSource AudioSource
    {
        get { return _AudioSource; }
    }

    public bool OwnsAudioSource
    {
        get { return _OwnsAudioSource; }
        private set { _OwnsAudioSource = value; }
    }

    public abstract void OnAudioTaken();

    public abstract void OnAudioGivenAway();

    public void TakeOverAudio()
    {
        if (OwnsAudioSource)
        {
            return;
        }

        // The list includes this component, but it does not own the source at this point, so it is
        // not told to give it away.
        var controllers = gameObject.GetComponents<BackgroundAudioControllerBase>();
        foreach (var controller in controllers)
        {
            if (controller.AudioSource == AudioSource && controller.OwnsAudioSource)
            {
                controller.GiveAwayAudio();
            }
        }

        OwnsAudioSource = true;
        OnAudioTaken();
    }

    public void GiveAwayAudio()
    {
        if (!OwnsAudioSource)
        {
            return;
        }

        OwnsAudioSource = false;
        OnAudioGivenAway();
    }

    void Start()
    {
        if (OwnOnStart)
        {
            TakeOverAudio();
        }
    }
}
