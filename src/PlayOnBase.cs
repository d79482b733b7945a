/*
 * Provides shared sound playback for event-driven subclasses. DoPlay plays AudioClip once with a
 * random pitch change of up to 20 percent either way, unless the sound is muted or rate-limited.
 * The limit uses a static queue of play times for each clip, shared by all instances. Plays within
 * MinLimitDistance of the camera bypass the limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class PlayOnBase : MonoBehaviour
{
    public AudioSource AudioSource;

    private float RandomPitchAmount = 0.2f;

    public float AudioVolume = 1.0f;

    public bool Mute;

    public AudioClip AudioClip;

    public float MinLimitDistance = 15; // dont limit if within this range

    public int LimitFrequency = 0; // dont play more than this many clips in a second
        
    static Dictionary<AudioClip, Queue<float>> PlayQueue;

    protected void DoPlay()
    {
        if (Mute)
        {
            return;
        }

        if (LimitFrequency > 0)
        {
            var queue = PlayQueue[AudioClip];
            // Drops timestamps older than one second. For example, with LimitFrequency 3 and plays
            // at 0.2, 0.5 and 0.9, a far request at 1.0 is refused, while one at 1.3 is allowed.
            while (queue.Count > 0 && queue.Peek() < Time.time - 1.0f)
            {
                queue.Dequeue();
            }

            if (queue.Count >= LimitFrequency)
            {
                // dont check further if no camera or above a distance
                if (Camera.main == null ||
                    Vector3.Distance(Camera.main.transform.position, transform.position) > MinLimitDistance)
                {
                    return;
                }
            }
            queue.Enqueue(Time.time);
        }
        
        var audioSource = AudioSource;
        audioSource.pitch = 1.0f * Random.Range(1.0f - RandomPitchAmount, 1.0f + RandomPitchAmount);
        audioSource.PlayOneShot(AudioClip, AudioVolume);
    }

    void StartPlayQueue()
    {
        if (PlayQueue == null)
        {
            PlayQueue = new Dictionary<AudioClip, Queue<float>>();
        }
        if (!PlayQueue.ContainsKey(AudioClip))
        {
            PlayQueue[AudioClip] = new Queue<float>();
        }
    }

    void Start()
    {
        StartPlayQueue();
    }
}
