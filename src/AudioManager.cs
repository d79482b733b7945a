/*
 * Provides one audio manager for the whole game. The static accessors find a scene object named
 * "AudioManager", or build one that has a music AudioSource and an effects AudioSource. Music is
 * chosen by theme, and a request for the theme and clip already set is ignored. Volumes are kept
 * as decibels in two exposed mixer parameters and as 0–1 values in an options file that Awake
 * reads back. Each effect clip lowers the music until the last pending restore runs.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class AudioManager : MonoBehaviour 
{
	public AudioMixer AudioMixer;

	public AudioSource MusicAudioSource;

	public AudioSource EffectsAudioSource;

	public AudioClip BattleAudioClip;

	public AudioClip MenuAudioClip;

	static GameObject _Instance;

	/// <summary>
	/// Builds the fallback manager. Awake runs inside AddComponent, before the sources are assigned
	/// and with no AudioMixer set, so the volume setters it calls do nothing here.
	/// </summary>
	static GameObject CreateAudioManager()
	{
		var newGameObject = new GameObject();
		newGameObject.name = "AudioManager";
		var audioManager = newGameObject.AddComponent<AudioManager>();

		audioManager.MusicAudioSource = newGameObject.AddComponent<AudioSource>();
		audioManager.MusicAudioSource.volume = 0.32f;

		audioManager.EffectsAudioSource = newGameObject.AddComponent<AudioSource>();
		audioManager.EffectsAudioSource.volume = 1.0f;

		return newGameObject;
	}

	public static GameObject InstanceObject
	{
		get
		{
			// The result is cached in a static field. Unity's == null is also true for a destroyed
			// object, so a destroyed manager is looked up or built again.
			if (_Instance == null)
			{
				_Instance = GameObject.Find("AudioManager");
				if (_Instance == null)
				{
					_Instance = AudioManager.CreateAudioManager();
				}
			}
			return _Instance;
		}
	}

	public static AudioManager Instance
	{
		get
		{
			// Calls GetComponent on every access. The result is null if a found object named
			// "AudioManager" has no AudioManager component.
			return AudioManager.InstanceObject.GetComponent<AudioManager>();
		}
	}

	public void PlayMusic(AudioClip audioClip)
	{
		// When music is disabled nothing changes, not even the clip.
		if (!this.MusicEnabled)
		{
			return;
		}

		Debug.Log("Playing music!");

		MusicAudioSource.clip = audioClip;
		MusicAudioSource.Play();
	}

	public MusicTheme MusicTheme;

	public bool MusicEnabled = true;

	public void PlayMusicTheme(MusicTheme theme)
	{
		// Any other theme value is ignored.
		if (theme == MusicTheme.NoMusic)
		{
			PlayNoMusic();
		}
		else if (theme == MusicTheme.MainMenu)
		{
			PlayMenuMusic();
		}
		else if (theme == MusicTheme.Battle)
		{
			PlayBattleMusic();
		}
	}

	public void PlayNoMusic()
	{
		// Each Play method does nothing when that theme is already set and its clip loaded, so
		// calling it again never restarts the track.
		if (this.MusicTheme != MusicTheme.NoMusic)
		{
			MusicAudioSource.Stop();
			MusicAudioSource.clip = null;
			this.MusicTheme = MusicTheme.NoMusic;
		}
	}

	public void PlayBattleMusic()
	{
		// Plays again when the theme differs or the source holds a different clip. For example,
		// with MusicEnabled false, PlayMusic returns before setting the clip, but MusicTheme still
		// becomes Battle. The next call sees a mismatched clip and tries again.
		if (this.MusicTheme != MusicTheme.Battle || MusicAudioSource.clip != this.BattleAudioClip)
		{
			PlayMusic(this.BattleAudioClip);
			this.MusicTheme = MusicTheme.Battle;
		}
	}

	public void PlayMenuMusic()
	{
		if (this.MusicTheme != MusicTheme.MainMenu || MusicAudioSource.clip != this.MenuAudioClip)
		{
			PlayMusic(this.MenuAudioClip);
			this.MusicTheme = MusicTheme.MainMenu;
		}
	}

	// https://www.gamedev.net/forums/topic/688831--solved-how-actually-does-sound-volume-change-in-decibels/
	float VolumeToDecibels(float volume)
	{
		// Cube root, then a linear map onto -80..0 dB. For example, 1 gives 0 dB, 0.125 gives 0.5
		// and so -40 dB, and 0 gives -80 dB.
		volume = Mathf.Pow(volume, 0.33333333f);
		return ((volume - 1.0f) * 80.0f);
	}

	float DecibelsToVolume(float decibels)
	{
		// Inverse of VolumeToDecibels. For example, -10 dB gives 0.875 cubed, about 0.67.
		var inner = (decibels / 80.0f) + 1.0f;
		return Mathf.Pow(inner, 3.0f);
	}

	public float MusicVolume
	{
		get
		{
			// Without a mixer it reports full volume 1, so callers still get a usable value.
			if (this.AudioMixer == null)
			{
				Debug.Log("AudioMixer missing");
				return 1.0f;
			}
			float value;
			this.AudioMixer.GetFloat("MusicVolume", out value);
			return this.DecibelsToVolume(value);
		}
		private set
		{
			// Without a mixer the new value is dropped.
			if (this.AudioMixer != null)
			{
				value = this.VolumeToDecibels(value);
				this.AudioMixer.SetFloat("MusicVolume", value);
			}
		}
	}

	public float EffectsVolume
	{
		get
		{
			if (this.AudioMixer == null)
			{
				Debug.Log("AudioMixer missing");
				return 1.0f;
			}
			float value;
			this.AudioMixer.GetFloat("SoundEffectsVolume", out value);
			return this.DecibelsToVolume(value);
		}
		private set
		{
			if (this.AudioMixer != null)
			{
				value = this.VolumeToDecibels(value);
				this.AudioMixer.SetFloat("SoundEffectsVolume", value);
			}
		}
	}

	public void ChangeMusicVolume(float volume)
	{
		// Both saved values are read back from the mixer rather than taken from the argument, so
		// without a mixer both are saved as 1. An existing options file is updated; otherwise a
		// new one is created.
		this.MusicVolume = volume;

		var current = SaveManager.Instance.LoadOptions(Application.dataPath + "/Options");
		if (current == null)
		{
			current = new OptionsSave(
				this.MusicVolume, 
				this.EffectsVolume);
		}
		else
		{
			current.MusicVolume = this.MusicVolume;
			current.EffectsVolume = this.EffectsVolume;
		}

		SaveManager.Instance.SaveOptions(Application.dataPath + "/Options", current);
	}

	public void ChangeEffectsVolume(float volume)
	{
		// Same load, update-or-create and save sequence as ChangeMusicVolume, so both volumes are
		// always written together.
		this.EffectsVolume = volume;

		var current = SaveManager.Instance.LoadOptions(Application.dataPath + "/Options");
		if (current == null)
		{
			current = new OptionsSave(
				this.MusicVolume, 
				this.EffectsVolume);
		}
		else
		{
			current.MusicVolume = this.MusicVolume;
			current.EffectsVolume = this.EffectsVolume;
		}

		SaveManager.Instance.SaveOptions(Application.dataPath + "/Options", current);
	}

	public void ResetVolume()
	{
		// Sets both to -10 dB: the setter turns about 0.67 back into -10 dB. Only the mixer
		// changes; the options file is not rewritten.
		this.MusicVolume = this.DecibelsToVolume(-10f);
		this.EffectsVolume = this.DecibelsToVolume(-10f);
	}

	void StartDontDestroy()
	{
		// DontDestroyOnLoad works only on root objects, so a parented manager stays tied to its
		// scene.
		if (gameObject.transform.parent == null)
		{
			GameObject.DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// The music volume from before the first of overlapping effects, and the restores still due.
	/// </summary>
	float UnduckedVolume;
	int PendingRestores;

	IEnumerator RestoreVolume(float length, float volume)
	{
		yield return new WaitForSeconds(length);

		// Only the last outstanding restore writes the volume. Earlier ones just count down.
		if (--PendingRestores == 0)
		{
			MusicAudioSource.volume = volume;
		}
	}

	public void PlayClip(AudioClip clip)
	{
		// There is one effects source, so a new clip replaces the one still playing.
		EffectsAudioSource.clip = clip;
		EffectsAudioSource.Play();

		// Example: music at 0.32. The first effect saves 0.32 and drops music to 0.08. A second
		// effect before the first restore only raises the count to 2. The first restore lowers it
		// to 1, and the second lowers it to 0 and sets 0.32.
		if (PendingRestores++ == 0)
		{
			UnduckedVolume = MusicAudioSource.volume;
		}
		// Ducks music to a quarter during effects, then restores it after 60% of the length of the
		// last clip still playing.
		MusicAudioSource.volume = UnduckedVolume * 0.25f;

		// Overlapping effects all pass the same saved volume, because it is captured only when the
		// count was 0.
		StartCoroutine(RestoreVolume(clip.length * 0.6f, UnduckedVolume));
	}

	void InitVolume()
	{
		// With no options file, the mixer keeps its own values.
		var save = SaveManager.Instance.LoadOptions(Application.dataPath + "/Options");
		if (save != null)
		{
			this.MusicVolume = save.MusicVolume;
			this.EffectsVolume = save.EffectsVolume;
		}
	}

	/// <summary>
	/// Marks the object persistent, then applies the saved volumes to the mixer.
	/// </summary>
	void Awake()
	{
		StartDontDestroy();
		InitVolume();
	}
}
