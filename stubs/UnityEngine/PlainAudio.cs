// Stand-in for Unity 4's audio (AudioSource, AudioClip, AudioHighPassFilter, Microphone): state only, no sound.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data;
		float clipLength;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// Seconds; settable so that the host and tests can give a placeholder clip a duration.
		public float length { get { return clipLength; } set { clipLength = value; } }

		/// <summary>
		/// _3D and stream are ignored in this stub, whereas Unity uses them to set up the clip.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip
			{
				name = name,
				samples = lengthSamples,
				channels = channels,
				frequency = frequency,
				data = new float[lengthSamples * channels],
				clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0f
			};
		}

		// Reads data.Length values from sample offsetSamples on, wrapping at the end as Unity does.
		public bool GetData(float[] data, int offsetSamples)
		{
			if (this.data == null || this.data.Length == 0)
			{
				Array.Clear(data, 0, data.Length);
				return false;
			}
			int n = this.data.Length, start = offsetSamples * channels % n;
			if (start < 0) start += n;
			for (int i = 0; i < data.Length; i++)
				data[i] = this.data[(start + i) % n];
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			if (this.data == null || this.data.Length == 0) return false;
			int n = this.data.Length, start = offsetSamples * channels % n;
			if (start < 0) start += n;
			for (int i = 0; i < data.Length; i++)
				this.data[(start + i) % n] = data[i];
			return true;
		}
	}

	// Plays on the unscaled clock: playing until clip.length / pitch has passed, or while looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		bool playing;
		float playEnd, oneShotEnd = -1f;

		static float Now { get { return Time.realtimeSinceStartup; } }

		static float Duration(AudioClip c, float pitch)
		{
			return c.length / Math.Max(Math.Abs(pitch), 0.0001f);
		}

		public bool isPlaying
		{
			get { return enabled && ((playing && (loop || Now < playEnd)) || Now < oneShotEnd); }
		}

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			playEnd = Now + Duration(clip, pitch);
		}

		public void Stop()
		{
			playing = false;
			oneShotEnd = -1f;
		}

		/// <summary>
		/// volumeScale is ignored here; Unity scales the one shot's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				oneShotEnd = Math.Max(oneShotEnd, Now + Duration(clip, pitch));
		}

		// As Unity: a "One shot audio" object with its own source, destroyed when the clip ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * Math.Max(Time.timeScale, 0.01f));
		}
	}

	/// <summary>
	/// An empty body in this stub; Unity's filter has a cutoffFrequency setting.
	/// </summary>
	public class AudioHighPassFilter : Behaviour { }

	// One device, whatever its name. The clip stays silent unless a test writes samples into it with SetData.
	public static class Microphone
	{
		static AudioClip clip;
		static bool looping;
		static float startTime;

		static int Elapsed()
		{
			return (int)((Time.realtimeSinceStartup - startTime) * clip.frequency);
		}

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			looping = loop;
			startTime = Time.realtimeSinceStartup;
			return clip;
		}

		public static void End(string deviceName) { clip = null; }

		// Driver: the clip the device records into, for a test to write sound into with SetData.
		public static AudioClip recordingClip { get { return clip; } }

		public static bool IsRecording(string deviceName)
		{
			return clip != null && (looping || Elapsed() < clip.samples);
		}

		public static int GetPosition(string deviceName)
		{
			if (clip == null || clip.samples == 0) return 0;
			int elapsed = Elapsed();
			return looping ? elapsed % clip.samples : Math.Min(elapsed, clip.samples);
		}

		// Zero for both: any frequency is supported.
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = 0;
			maxFreq = 0;
		}
	}
}
