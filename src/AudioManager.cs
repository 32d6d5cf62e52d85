using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the sound effects and the music. Effects go out on numbered channels (one AudioSource
/// each): the menus use channel 0, the gears 6 and the landing tiles 5, so a new sound on a busy
/// channel either cuts the last one off or plays over it. The SFX and music switches are kept in
/// PlayerPrefs like the other options.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioClip[] sfxClips;
	public AudioSource[] sfxSources;
	public AudioClip[] musicClips;
	// Tracks marked here repeat (menus and levels); the rest are jingles that play once.
	public bool[] musicLoops;
	public AudioSource musicSource;

	[HideInInspector]
	public bool bSFX;
	[HideInInspector]
	public bool bMusic;

	/// <summary>
	/// The switches are read here so that the options menu finds them set in its Start.
	/// </summary>
	void Awake()
	{
		bSFX = bool.Parse(PlayerPrefs.GetString("bSFX", "true"));
		bMusic = bool.Parse(PlayerPrefs.GetString("bMusic", "true"));
		musicSource.mute = !bMusic;
	}

	public void PlaySFX(int clip)
	{
		PlaySFX(clip, false, 0);
	}

	public void PlaySFX(int clip, bool overlap)
	{
		PlaySFX(clip, overlap, 0);
	}

	/// <summary>
	/// With overlap the clip plays over whatever the channel is playing (explosions, drills);
	/// without it the clip replaces the channel's sound (clicks, gears, tiles landing).
	/// </summary>
	public void PlaySFX(int clip, bool overlap, int channel)
	{
		if(!bSFX)
			return;

		AudioSource source = sfxSources[channel];
		if(overlap)
		{
			source.PlayOneShot(sfxClips[clip]);
		}
		else
		{
			source.Stop();
			source.clip = sfxClips[clip];
			source.Play();
		}
	}

	public void PlaySfxDelay(float delay, int clip, bool overlap)
	{
		StartCoroutine(PlaySfxDelayCR(delay, clip, overlap));
	}

	IEnumerator PlaySfxDelayCR(float delay, int clip, bool overlap)
	{
		yield return new WaitForSeconds(delay);
		PlaySFX(clip, overlap);
	}

	/// <summary>
	/// The track starts even while music is off (muted), so turning music on plays the right one.
	/// Asking for the track already playing leaves it running, since every return to a menu asks
	/// for its music again.
	/// </summary>
	public void PlayMusic(int track)
	{
		if(musicSource.clip == musicClips[track] && musicSource.isPlaying)
			return;

		musicSource.Stop();
		musicSource.clip = musicClips[track];
		musicSource.loop = musicLoops[track];
		musicSource.Play();
	}

	public void ToggleSFX(bool result)
	{
		bSFX = result;
		if(!bSFX)
		{
			foreach(AudioSource source in sfxSources)
				source.Stop();
		}
		PlayerPrefs.SetString("bSFX", bSFX.ToString().ToLower());
	}

	public void ToggleMusic(bool result)
	{
		bMusic = result;
		musicSource.mute = !bMusic;
		PlayerPrefs.SetString("bMusic", bMusic.ToString().ToLower());
	}
}
