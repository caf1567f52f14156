/*
 * Plays one song at a time through a single audio source, created on first use and kept across
 * scene loads, and keeps volume and pitch so each later song starts with them.
 */
using UnityEngine;

public static class MusicManager
{
	//the music plays through one audio source that survives scene loads
	private static AudioSource source;
	private static string playing = string.Empty;
	private static float volume = 1f;
	private static float pitch = 1f;

	/// <summary>
	/// Plays the song Resources/Sound/Music/<song>; asking for the song already playing does not restart it
	/// </summary>
	public static void Play(string song, bool loop, float fade = 0f, bool resume = false)
	{
		// Checked before the empty test: with nothing playing, an empty song counts as already
		// playing and returns at once; otherwise it stops the music.
		if (GetIsPlaying(song))
		{
			return;
		}
		if (string.IsNullOrEmpty(song))
		{
			Stop();
			return;
		}
		if (!source)
		{
			GameObject musicObject = new GameObject("Music");
			Object.DontDestroyOnLoad(musicObject);
			source = musicObject.AddComponent<AudioSource>();
		}
		source.Stop();
		source.clip = Resources.Load<AudioClip>("Sound/Music/" + song);
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		playing = song;
	}

	public static void Stop()
	{
		if (source)
		{
			source.Stop();
		}
		playing = string.Empty;
	}

	public static bool GetIsPlaying(string song)
	{
		return GetWhatIsPlaying() == song;
	}

	public static string GetWhatIsPlaying()
	{
		// A non-looping song that has ended counts as not playing, so asking for it again restarts
		// it.
		return source && source.isPlaying ? playing : string.Empty;
	}

	public static float GetVolume()
	{
		return volume;
	}

	public static void SetVolume(float newVolume)
	{
		// Clamped to 0..1, so 1.4 becomes 1; pitch is stored unclamped.
		volume = Mathf.Clamp01(newVolume);
		if (source)
		{
			source.volume = volume;
		}
	}

	public static float GetPitch()
	{
		return pitch;
	}

	public static void SetPitch(float newPitch)
	{
		pitch = newPitch;
		if (source)
		{
			source.pitch = pitch;
		}
	}
}
