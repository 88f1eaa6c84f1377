/*
 * Plays sound effects and background music through three AudioSources made in Awake: one-shot
 * sounds, looped sounds and music. Before playing, it checks PlayerData's sound or music flags,
 * and OnOffSound and OnOffMusic change those flags and raise the change events.
 */
using UnityEngine;
using System;

public class AudioController : Singleton<AudioController> 
{
	#region Public Properties
	/// <summary>
	/// Do not erase
	/// </summary>
	public event Action OnSoundsStateChanged;
	/// <summary>
	/// Do not erase
	/// </summary>
	public event Action OnMusicStateChanged;


	#endregion

	#region Fields

	/// <summary>
	/// Indexed by (int)SoundType, so the array order must match the enum order.
	/// </summary>
	public AudioClip[] sounds;

	public AudioClip[] music;

	AudioSource musicSource;
	AudioSource soundSource;
	AudioSource loopedSource;

	public float soundPower = 1f;
	public float musicPower = 0.2f;

	#endregion

	#region Engine Methods

	/// <summary>
	/// The sources are created in Awake so they exist before Start sets their volumes.
	/// </summary>
	private void Awake()
	{
		soundSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		loopedSource = gameObject.AddComponent<AudioSource>();
	}

	public void Start()
	{
		soundSource.volume = soundPower;
		musicSource.volume = musicPower;
		loopedSource.volume = soundPower;
		StartMusic ();
	}

	#endregion

	#region Public Methods

	public void PlayLooped(SoundType sound)
	{
		PlaySound (sound, true);
	}

	public void PlaySound(SoundType sound, bool looped = false)
	{
		PlaySound (sound, looped, false);
	}
	public void PlaySound(SoundType sound, bool looped, bool forced)
	{
		Debug.Log ("Sound:" + sound.ToString ());

		// Passing forced as true plays the sound even when sounds are turned off.
		if (GetOn(false) == false && forced == false)
			return;

		// An empty slot in the array leads to an error log instead of playback.
		AudioClip clip = sounds[(int)sound];

		if (clip) {
			if (looped) {
				loopedSource.clip = clip;
				loopedSource.loop = true;
				loopedSource.Play ();
			}
			else {
				soundSource.PlayOneShot (clip);
			}

		} else {
			Debug.LogError ("GEMS, Audio clip not found " + name);
		}
	}


	/// <summary>
	/// Stops only if the looped source currently holds this sound's clip.
	/// </summary>
	public void StopLooped(SoundType sound)
	{
		AudioClip clip = sounds[(int)sound];
		if (loopedSource.clip == clip) {
			loopedSource.Stop ();
		}
	}

	public void StartMusic()
	{
		if (GetOn(true) == false)
			return;
		// Always plays the first music clip, on a loop.
		musicSource.clip = music [0];
		musicSource.loop = true;
		musicSource.Play ();
	}

	public void ResumeMusic()
	{
		if (GetOn(true) == false)
			return;
		
		musicSource.UnPause ();
	}

	public void PauseMusic()
	{
		if (musicSource.isPlaying) 
			musicSource.Pause ();
	}

	public void StopMusic()
	{
		if (musicSource.isPlaying) 
			musicSource.Stop ();
	}

	public bool GetOn(bool isMusic)
	{
		return isMusic ? PlayerData.Instance.MusicActive : PlayerData.Instance.SoundActive;
	}

	/// <summary>
	/// Changes the saved flag and raises the event only when the new value differs from the current
	/// one.
	/// </summary>
	public void OnOffSound(bool on)
	{
		if (GetOn(false) != on) {
			PlayerData.Instance.SoundActive = on;
			if (OnSoundsStateChanged != null)
				OnSoundsStateChanged ();
		}
	}

	public void OnOffMusic(bool on)
	{
		if (GetOn(true) != on) {
			PlayerData.Instance.MusicActive = on;
			if (OnMusicStateChanged != null)
				OnMusicStateChanged ();
			// Unlike sounds, turning music on or off also starts or stops playback at once.
			if (on) 
				StartMusic ();
			else
				StopMusic ();
		}
	}

	#endregion
}
