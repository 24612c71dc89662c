/*
 * Plays game audio through two shared AudioSources, one for sound effects and one for music, plus
 * temporary 3D sources spawned at world positions. Clips are passed in directly or looked up by
 * name under soundFolder in Resources, loaded synchronously on each call or, on the async path,
 * inside a coroutine. Every play method first checks the matching enable flag, which starts false,
 * so nothing plays until EnableSound(true) or EnableMusic(true) is called. The volume setters
 * clamp the value and push it straight onto the two sources through UpdateVolume. One-shot helpers
 * on the shared sources rely on that source volume, while looping and caller-source helpers write
 * or scale by the stored volumes themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : OverridableMonoBehaviour
{
	/// <summary>
	/// Prefix for every by-name lookup; a name "Hit" resolves to the Resources path "Sound/Hit".
	/// </summary>
	public static string soundFolder = "Sound";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
	/// it is destroyed.
	/// </summary>
	public static SoundManager Instance { get; protected set; }

	/// <summary>
	/// Target of every call made with frontAudio false.
	/// </summary>
	[SerializeField] private AudioSource _music;
	/// <summary>
	/// Target of every call made with frontAudio true, and the only source StopSound(AudioClip)
	/// inspects.
	/// </summary>
	[SerializeField] private AudioSource _sound;

	[Range(0f, 1f)] public float soundVolume = 1f;
	[Range(0f, 1f)] public float musicVolume = 1f;

	[SerializeField] private bool asyncLoadMusic = true;

	public AudioSource GetSound() => _sound;
	public AudioSource GetMusic() => _music;
	/// <summary>
	/// Gate flags for the two channels; they keep their default false until EnableSound or
	/// EnableMusic sets them.
	/// </summary>
	public bool SoundIsEnable { get; protected set; }
	public bool MusicIsEnable { get; protected set; }

	protected override void Awake()
	{
		base.Awake();

		Instance = this;
		// Pushes the serialized inspector volumes onto the sources at startup.
		UpdateVolume();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Instance = null;
	}

	public void SetSoundVolume(float volume)
	{
		// Clamps into 0..1 before storing, so 1.4 becomes 1 and -0.2 becomes 0, then applies the
		// result at once.
		if (volume > 1f)
		{
			volume = 1f;
		}
		else if (volume < 0f)
		{
			volume = 0f;
		}
		soundVolume = volume;
		UpdateVolume();
	}

	public void SetMusicVolume(float volume)
	{
		if (volume > 1f)
		{
			volume = 1f;
		}
		else if (volume < 0f)
		{
			volume = 0f;
		}
		musicVolume = volume;
		UpdateVolume();
	}

	/// <summary>
	/// Copies both stored volumes onto their sources, skipping either source that is unassigned.
	/// </summary>
	public void UpdateVolume()
	{
		if (GetSound() != null)
		{
			GetSound().volume = soundVolume;
		}
		if (GetMusic() != null)
		{
			GetMusic().volume = musicVolume;
		}
	}

	public void EnableSound(bool enable)
	{
		// Disabling the component silences the source, while the flag makes every sound-channel
		// play method return early.
		GetSound().enabled = enable;
		SoundIsEnable = enable;
	}

	public void EnableMusic(bool enable)
	{
		GetMusic().enabled = enable;
		MusicIsEnable = enable;
	}


	#region Sound At Point 3D

	/// <summary>
	/// Play AudioClip at point
	/// </summary>
	/// <param name="name">Sound name</param>
	/// <param name="pos">Position</param>
	/// <param name="dopplerLevel">Doppler Level</param> 
	/// <param name="rollMode">Roll Mode</param>
	public void PlaySoundAtPoint(string name, Vector3 pos, float dopplerLevel = 0, float maxDistance = 1000f, AudioRolloffMode rollMode = AudioRolloffMode.Linear)
	{
		// The name overload loads the clip synchronously on every call and returns silently when
		// the path does not resolve to an AudioClip.
		if (!SoundIsEnable) return;

		string path = soundFolder + "/" + name;

		AudioClip clip = Resources.Load(path) as AudioClip;
		if (clip == null) return;

		// Each call builds its own throwaway object so overlapping sounds at different points do
		// not share a source; the hash code suffix only gives each a distinct name.
		GameObject soundObject = new GameObject();
		soundObject.name = "_audio" + soundObject.GetHashCode();
		soundObject.transform.position = pos;

		var sound = soundObject.AddComponent<AudioSource>();
		sound.dopplerLevel = dopplerLevel;
		// Fully 3D: the clip plays at full level up to 50 units from pos and rolls off toward
		// maxDistance using rollMode.
		sound.spatialBlend = 1f;
		sound.minDistance = 50f;
		sound.maxDistance = maxDistance;
		sound.rolloffMode = rollMode;
		// A new source starts at volume 1, so the soundVolume passed here is the effective
		// loudness.
		sound.PlayOneShot(clip, soundVolume);

		// The object removes itself once the clip's length in seconds has elapsed.
		Destroy(soundObject, clip.length);
	}

	/// <summary>
	/// Play AudioClip at point
	/// </summary>
	/// <param name="pos">Position</param>
	public void PlaySoundAtPoint(AudioClip clip, Vector3 pos, float dopplerLevel = 0, float maxDistance = 1000f, AudioRolloffMode rollMode = AudioRolloffMode.Linear)
	{
		if (!SoundIsEnable) return;

		if (clip == null) return;

		GameObject soundObject = new GameObject();
		soundObject.name = "_audio" + soundObject.GetHashCode();
		soundObject.transform.position = pos;

		AudioSource sound = soundObject.AddComponent<AudioSource>();
		sound.dopplerLevel = dopplerLevel;
		sound.spatialBlend = 1f;
		sound.minDistance = 50f;
		sound.rolloffMode = rollMode;
		sound.maxDistance = maxDistance;
		sound.PlayOneShot(clip, soundVolume);

		Destroy(soundObject, clip.length);
	}

	#endregion

	#region Sound At Point 2D

	/// <summary>
	/// Play sound
	/// </summary>
	/// <param name="clip">Sound clip</param>
	public void PlaySound(AudioClip clip, bool frontAudio = true, float dopplerLevel = 0)
	{
		// Sound-channel calls are gated by SoundIsEnable and music-channel calls by MusicIsEnable.
		if (frontAudio)
		{
			if (!SoundIsEnable)
				return;
		}
		else
		{
			if (!MusicIsEnable)
				return;
		}

		if (clip == null)
			return;

		AudioSource audio = frontAudio ? GetSound() : GetMusic();

		audio.dopplerLevel = dopplerLevel;
		// Forces the shared source to 2D, undoing any spatial blend set elsewhere on it.
		audio.spatialBlend = 0f;
		// PlayOneShot layers over anything already playing and leaves the source's assigned clip
		// untouched. The source's own volume is already the sound or music volume.
		audio.PlayOneShot(clip, 1f);
	}

	/// <summary>
	/// Play sound by name
	/// </summary>
	/// <param name="name">Sound Name</param>
	public void PlaySound(string name, bool frontAudio = true, float dopplerLevel = 0)
	{
		if (frontAudio)
		{
			if (!SoundIsEnable)
				return;
		}
		else
		{
			if (!MusicIsEnable)
				return;
		}

		string path = soundFolder + "/" + name;

		AudioClip clip = Resources.Load(path) as AudioClip;
		if (clip == null)
			return;

		AudioSource audio = frontAudio ? GetSound() : GetMusic();

		audio.dopplerLevel = dopplerLevel;
		audio.spatialBlend = 0f;
		audio.PlayOneShot(clip, 1f);
	}

	/// <summary>
	/// Play sound by name
	/// </summary>
	/// <param name="name">Sound Name</param>
	/// <param name="audio">Sound source</param>
	public void PlaySound(string name, AudioSource audio, float dopplerLevel = 0)
	{
		// Plays on a caller-owned source; only the sound flag is checked, and the one-shot is
		// scaled by soundVolume on top of that source's own volume.
		if (!SoundIsEnable) return;

		string path = soundFolder + "/" + name;
		AudioClip clip = Resources.Load(path) as AudioClip;
		if (clip == null || audio == null) return;

		audio.dopplerLevel = dopplerLevel;
		// Turns off looping on the caller's source as a side effect.
		audio.loop = false;
		audio.PlayOneShot(clip, soundVolume);
	}

	/// <summary>
	/// Play sound
	/// </summary>
	/// <param name="clip">Sound clip</param>
	/// <param name="audio">Sound source</param>
	public void PlaySound(AudioClip clip, AudioSource audio, float dopplerLevel = 0)
	{
		if (!SoundIsEnable)
			return;

		if (clip == null || audio == null)
			return;

		audio.dopplerLevel = dopplerLevel;
		audio.loop = false;
		audio.PlayOneShot(clip, soundVolume);
	}

	#endregion

	#region Loop Sound 2D
	/// <summary>
	/// Play sound loop by name
	/// </summary>
	/// <param name="name">Sound Name</param>
	public void PlayLoopSound(string name, bool frontAudio = true, float dopplerLevel = 0)
	{
		if (frontAudio)
		{
			if (!SoundIsEnable)
				return;
		}
		else
		{
			if (!MusicIsEnable)
				return;
		}

		string path = soundFolder + "/" + name;

		AudioClip clip = Resources.Load(path) as AudioClip;
		if (clip == null)
			return;

		// Unlike the one-shot path, a loop replaces the source's assigned clip, restarts it, and
		// resets the source volume from the stored setting for its channel.
		AudioSource audio = frontAudio ? GetSound() : GetMusic();
		float volume = frontAudio ? soundVolume : musicVolume;

		audio.dopplerLevel = dopplerLevel;
		audio.volume = volume;
		audio.loop = true;
		audio.clip = clip;
		audio.Play();
	}

	/// <summary>
	/// Play sound loop
	/// </summary>
	/// <param name="clip">Sound clip</param>

	public void PlayLoopSound(AudioClip clip, bool frontAudio = true, float dopplerLevel = 0)
	{
		if (frontAudio)
		{
			if (!SoundIsEnable)
				return;
		}
		else
		{
			if (!MusicIsEnable)
				return;
		}

		if (clip == null)
			return;

		AudioSource audio = frontAudio ? GetSound() : GetMusic();
		float volume = frontAudio ? soundVolume : musicVolume;

		audio.dopplerLevel = dopplerLevel;
		audio.volume = volume;
		audio.loop = true;
		audio.clip = clip;
		audio.Play();
	}

	/// <summary>
	/// Play sound loop by name
	/// </summary>
	/// <param name="name">Sound Name</param>
	/// <param name="audio">Sound source</param>
	public void PlayLoopSound(string name, AudioSource audio, float dopplerLevel = 0)
	{
		// Caller-owned source variant: it always uses the sound flag and soundVolume, whatever
		// that source is otherwise used for.
		if (!SoundIsEnable) return;

		string path = soundFolder + "/" + name;
		AudioClip clip = Resources.Load(path) as AudioClip;
		if (clip == null || audio == null) return;

		audio.dopplerLevel = dopplerLevel;
		audio.volume = soundVolume;
		audio.loop = true;
		audio.clip = clip;
		audio.Play();
	}

	/// <summary>
	/// Play sound
	/// </summary>
	/// <param name="clip">Sound clip</param>
	/// <param name="audio">Sound source</param>

	public void PlayLoopSound(AudioClip clip, AudioSource audio, float dopplerLevel = 0)
	{
		if (!SoundIsEnable)
			return;

		if (clip == null || audio == null)
			return;

		audio.dopplerLevel = dopplerLevel;
		audio.volume = soundVolume;
		audio.loop = true;
		audio.clip = clip;
		audio.Play();
	}
	#endregion

	#region Stop Sound

	/// <summary>
	/// Stop sound
	/// </summary>
	/// <param name="audio">Sound source</param>
	public void StopSound(AudioSource audio)
	{
		// audio must not be null; the source is stopped only if it is currently playing.
		if (audio.isPlaying)
		{
			audio.Stop();
		}
	}

	public void StopSound(bool frontAudio = true)
	{
		AudioSource audio = frontAudio ? GetSound() : GetMusic();
		if (audio.isPlaying)
		{
			audio.Stop();
		}
	}

	/// <summary>
	/// Stop sound 
	/// </summary>
	/// <param name="clip">Sound clip</param>
	public void StopSound(AudioClip clip)
	{
		// Matches only the clip assigned to the effects source, that is one started by
		// PlayLoopSound or PlaySoundAsync; one-shots never set clip, so they are not stopped here.
		if (GetSound().isPlaying && GetSound().clip == clip)
		{
			GetSound().Stop();
		}
	}
	#endregion

	#region CHECK
	/// <summary>
	/// Checking that the sound is playing
	/// </summary>
	/// <param name="audio">Sound source</param> 
	public bool IsPlaying(AudioSource audio)
	{
		return audio.isPlaying;
	}
	#endregion

	#region Async load sound
	public void PlaySoundAsync(string name, bool frontAudio = true, bool loop = false, float dopplerLevel = 0)
	{
		// The enable check runs before the coroutine starts, so turning the flag off while the
		// clip loads does not cancel the play.
		if (frontAudio)
		{
			if (!SoundIsEnable)
				return;
		}
		else
		{
			if (!MusicIsEnable)
				return;
		}

		StartCoroutine(LoadSoundAsync(name, frontAudio, loop, dopplerLevel));
	}

	private IEnumerator LoadSoundAsync(string name, bool frontAudio = true, bool loop = false, float dopplerLevel = 0)
	{
		string path = soundFolder + "/" + name;

		AudioSource audio = frontAudio ? GetSound() : GetMusic();
		float volume = frontAudio ? soundVolume : musicVolume;

		// Source settings are applied before the load, so they stay changed even when the path
		// resolves to no AudioClip.
		audio.dopplerLevel = dopplerLevel;
		audio.spatialBlend = 0f;
		audio.loop = loop;
		audio.volume = volume;

		ResourceRequest request = Resources.LoadAsync(path);
		// Yielding the request resumes the coroutine once the asset has loaded; the coroutine runs
		// on this component, so destroying it ends the wait.
		yield return request;
		AudioClip clip = request.asset as AudioClip;
		if (clip == null) yield break;
		// Assigning clip and calling Play replaces whatever was on the source; with loop false the
		// clip plays once.
		audio.clip = clip;
		audio.Play();
	}
	#endregion
}
