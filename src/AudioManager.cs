/*
 * Plays music on one dedicated AudioSource and sound effects on a pool of generic AudioSources
 * that grows on demand, plus stand-alone sources that callers hold until they hand them back. Each
 * source's actual volume is its per-play base volume times the music or sfx level times the master
 * level. Because of this, the volume setters recompute all sources at once and save the new levels
 * to PlayerPrefs. PlaySound and PlaySoundWithSource ignore a clip already started this frame, and
 * LateUpdate clears that record each frame. Start must run before any other call, since it creates
 * the sources and lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : SingletonBehaviour<AudioManager>
{
	private AudioSource       musicSource;
	private List<AudioSource> genericSources;
	private List<AudioSource> standAloneSources;
	public  int               defaultSfxSourceCount;

	/// <summary>
	/// Base volume per source as last requested by the caller, before the category and master
	/// multipliers. The music source and every source in both lists need an entry, because the
	/// volume updates index this map directly.
	/// </summary>
	private Dictionary<AudioSource, float> baseVolumes = new Dictionary<AudioSource, float>();
	public  float masterVolume = 1f;

	private float sfxVolume   = 1f;
	private float musicVolume = 1f;

	/// <summary>
	/// Clips started since the last LateUpdate, which limitOnePerFrame uses to drop a second start
	/// of the same clip within one frame.
	/// </summary>
	private List<AudioClip> clipsStartedThisFrame;
	public bool             isVerbose = false;

	void Start()
	{
		// The saved levels are read into the fields directly, not through the properties, so
		// loading neither writes them back nor updates sources that don't exist yet.
		masterVolume = PlayerPrefs.GetFloat("masterVolume", 1f);

		sfxVolume   = PlayerPrefs.GetFloat("sfxVolume", 1f);
		musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);

		musicSource             = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		baseVolumes.Add(musicSource, 1f);

		standAloneSources = new List<AudioSource>();

		genericSources = new List<AudioSource>();
		// Pre-creates the sfx pool. With defaultSfxSourceCount at 0 the pool starts empty and
		// GetAudioSource grows it on first use.
		for(int i = 0; i < defaultSfxSourceCount; i++)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();

			source.playOnAwake = false;

			genericSources.Add(source);
			baseVolumes.Add(source, 1f);
		}

		clipsStartedThisFrame = new List<AudioClip>();
	}

	public float MasterVolume
	{
		get { return masterVolume; }

		set
		{
			// Clamped to 0..1 before saving, so 1.5 is stored and applied as 1. A master change
			// rescales both the music and the sfx sources.
			masterVolume = Mathf.Clamp01(value);

			PlayerPrefs.SetFloat("masterVolume", masterVolume);

			UpdateSfxVolumes();
			UpdateMusicVolume();
		}
	}

	public float SfxVolume
	{
		get { return sfxVolume; }

		set
		{
			sfxVolume = Mathf.Clamp01(value);

			PlayerPrefs.SetFloat("sfxVolume", sfxVolume);

			UpdateSfxVolumes();
		}
	}

	public float MusicVolume
	{
		get { return musicVolume; }

		set
		{
			musicVolume = Mathf.Clamp01(value);

			PlayerPrefs.SetFloat("musicVolume", musicVolume);

			UpdateMusicVolume();
		}
	}

	public void PlayMusic(AudioClip audioClip, float volume = 1f, bool loop = true)
	{
		musicSource.clip      = audioClip;
		baseVolumes[musicSource] = volume;
		// Example: volume 0.5 with music 0.8 and master 0.5 gives 0.5 × 0.8 × 0.5 = 0.2. The base
		// of 0.5 is kept so that later level changes rescale from it.
		musicSource.volume    = baseVolumes[musicSource] * MusicVolume * masterVolume;
		musicSource.loop      = loop;
		musicSource.Play();
	}

	public void SetManagedAudioSourceVolume(AudioSource audioSource, float volume)
	{
		// Only sources handed out by GetManagedAudioSource are accepted, and they follow the sfx
		// level, not the music level.
		if(standAloneSources.Contains(audioSource))
		{
			baseVolumes[audioSource] = volume;
			audioSource.volume    = baseVolumes[audioSource] * SfxVolume * masterVolume;
		}
		else
		{
			Debug.LogError("AudioSource " + audioSource + " is not managed by AudioManager!");
		}
	}

	public void PlaySound(AudioClip audioClip, float volume = 1f, float pitch = 1f, float delay = 0f, bool loop = false, bool limitOnePerFrame = true)
	{
		// Also checked here, not only in PlaySoundWithSource, so a dropped duplicate never takes
		// or creates a pool source.
		if(limitOnePerFrame && clipsStartedThisFrame.Contains(audioClip))
			return;

		if(isVerbose)
			Debug.Log("PlaySound( " + audioClip + ")");

		PlaySoundWithSource(GetAudioSource(), audioClip, volume, pitch, delay, loop, limitOnePerFrame);
	}

	public void PlaySoundWithSource(AudioSource audioSource, AudioClip audioClip, float volume = 1f, float pitch = 1f, float delay = 0f, bool loop = false, bool limitOnePerFrame = true)
	{
		if(limitOnePerFrame && clipsStartedThisFrame.Contains(audioClip))
			return;

		baseVolumes[audioSource] = volume;
		audioSource.clip      = audioClip;
		audioSource.pitch     = pitch;
		audioSource.volume    = baseVolumes[audioSource] * SfxVolume * masterVolume;

		audioSource.loop      = loop;
		audioSource.playOnAwake = false;

		audioSource.PlayDelayed(delay);

		// Recorded after starting, so any later call for the same clip this frame with
		// limitOnePerFrame set is ignored, even on a different source.
		clipsStartedThisFrame.Add(audioClip);
	}

	public AudioSource GetManagedAudioSource()
	{
		// The caller holds the returned source until RemoveManagedAudioSource. It is kept out of
		// the generic pool so PlaySound never reuses it, yet sfx level changes still reach it.
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		standAloneSources.Add(audioSource);
		baseVolumes.Add(audioSource, 1f);

		return audioSource;
	}

	public void RemoveManagedAudioSource(AudioSource audioSource)
	{
		if(standAloneSources.Contains(audioSource))
		{
			standAloneSources.Remove(audioSource);
			baseVolumes.Remove(audioSource);
			// Destroys only the AudioSource component, not the GameObject it sits on.
			Destroy(audioSource);
		}
		else
		{
			Debug.LogError("AudioSource " + audioSource + " is not managed by AudioManager!");
		}
	}

	void LateUpdate()
	{
		// LateUpdate runs after every Update, so plays made during a frame's updates are all
		// cleared together before the next frame.
		clipsStartedThisFrame.Clear();
	}

	public void StopMusic()
	{
		musicSource.Stop();
	}

	public void StopAllSounds()
	{
		// Stops only pool sources; music and stand-alone sources keep playing.
		foreach(AudioSource source in genericSources)
		{
			if(source.isPlaying)
				source.Stop();
		}	
	}

	private AudioSource GetAudioSource()
	{
		// Returns the first idle pool source. When all are busy, a new one is added and kept, so
		// the pool only grows, up to the largest number of overlapping sounds.
		foreach(AudioSource source in genericSources)
		{
			if(source.isPlaying == false)
				return source;
		}

		AudioSource newSource = gameObject.AddComponent<AudioSource>();
		genericSources.Add(newSource);
		baseVolumes.Add(newSource, 1f);

		if (isVerbose)
			Debug.Log("No unoccupied AudioSources found. Adding a new one:" + newSource);

		return newSource;
	}

	private void UpdateSfxVolumes()
	{
		foreach(AudioSource source in genericSources)
			source.volume = baseVolumes[source] * SfxVolume * masterVolume;

		foreach(AudioSource source in standAloneSources)
			source.volume = baseVolumes[source] * SfxVolume * masterVolume;
	}

	private void UpdateMusicVolume()
	{
		musicSource.volume = baseVolumes[musicSource] * MusicVolume * masterVolume;
	}
}
