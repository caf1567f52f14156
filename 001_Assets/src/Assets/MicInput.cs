/*
 * Records the default microphone into a looping 2-second clip and, while recording is set, turns
 * the latest 0.2 seconds into a loudness value read by getDbScale.
 */
using UnityEngine;

public class MicInput : MonoBehaviour {
	private int sampleRate = 44100;
	private int clipLength = 2;
	private float analysisWindow = 0.2f;
	public bool recording = false;
	private AudioClip clip;
	private float[] samples;
	private float dbScale;
	
	void Start () {
		CheckSampleRate();
		clip = Microphone.Start(null, true, clipLength, sampleRate);
		samples = new float[(int)(analysisWindow * sampleRate)];
	}
	
	void Update () {
		if (recording)
		{
			int pos = Microphone.GetPosition(null);
			// Near the start of the buffer, the read position is moved forward by the clip length
			// so the offset stays non-negative and the read wraps.
			if (pos < samples.Length)
				pos += clipLength * sampleRate;
			clip.GetData(samples, pos - samples.Length);
			float rms = 0;
			foreach (float sample in samples)
				rms += sample * sample;
			rms = Mathf.Sqrt(rms/samples.Length);
			// An RMS of 1 gives 1.0 and an RMS of 0.01 gives 0.
			dbScale = 0.5f * (2 + Mathf.Log10(Mathf.Max(rms, float.Epsilon)));
		}
	}
	
	void CheckSampleRate()
	{
		int minSampleRate;
		int maxSampleRate;
		Microphone.GetDeviceCaps("", out minSampleRate, out maxSampleRate);
		if ((minSampleRate > 0) && (maxSampleRate > 0))
			sampleRate = Mathf.Clamp(sampleRate, minSampleRate, maxSampleRate);
	}
	
	public float getDbScale()
	{
		return dbScale;
	}
}
