// Stand-in for Unity's engine (UnityEngine): audio sources, clips and the mixer keep their state so
// that what the scripts set can be read back; nothing is heard. Sources play on the host's clock.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }

        /// <summary>
        /// channels and stream are ignored in this stub, whereas Unity keeps channels on the clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        [System.NonSerialized] private float m_StartedAt = -1;
        [System.NonSerialized] private float m_StartTime;

        [System.NonSerialized] internal readonly List<KeyValuePair<AudioClip, float>> m_OneShots = new List<KeyValuePair<AudioClip, float>>();

        public float time
        {
            get
            {
                if (m_StartedAt < 0 || clip == null)
                {
                    return 0;
                }
                float t = m_StartTime + (Time.realtimeSinceStartup - m_StartedAt) * pitch;
                return loop && clip.length > 0 ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set
            {
                m_StartTime = value;
                m_StartedAt = m_StartedAt < 0 ? -1 : Time.realtimeSinceStartup;
            }
        }

        public bool isPlaying
        {
            get
            {
                return m_StartedAt >= 0 && clip != null && (loop || m_StartTime + (Time.realtimeSinceStartup - m_StartedAt) * pitch < clip.length);
            }
        }

        public void Play()
        {
            m_StartedAt = Time.realtimeSinceStartup;
            m_StartTime = 0;
        }

        public void Stop()
        {
            m_StartedAt = -1;
            m_StartTime = 0;
        }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1); }
        /// <summary>
        /// One-shots are only recorded here, for Host.OneShots to read; Unity plays them.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { m_OneShots.Add(new KeyValuePair<AudioClip, float>(oneShot, volumeScale)); }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer with the exposed parameters the host gave it.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();

        internal void Expose(string parameter) { m_Exposed[parameter] = 0; }

        public bool SetFloat(string name, float value)
        {
            if (!m_Exposed.ContainsKey(name))
            {
                return false;
            }
            m_Exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Exposed.TryGetValue(name, out value);
        }
    }
}
