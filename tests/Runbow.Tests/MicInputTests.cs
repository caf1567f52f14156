/*
 * A MicInput is added and recording turned on, and its silent level is measured. A 440 Hz sine of
 * amplitude 0.5 is then written over the whole clip, and the level must rise.
 */
using UnityEngine;
using Xunit;

// The microphone level: MicInput records into a looping clip and reports its loudness.
public class MicInputTests
{
	[Fact]
	public void LevelRisesWhenTheMicrophoneHearsATone()
	{
		World.NewStart();
		MicInput mic = new GameObject("Mic").AddComponent<MicInput>();
		Engine.Step();
		mic.recording = true;
		Engine.Step(30);
		float silence = mic.getDbScale();

		AudioClip clip = Microphone.recordingClip;
		float[] tone = new float[clip.samples];
		for (int i = 0; i < tone.Length; i++)
			tone[i] = 0.5f * Mathf.Sin(2 * Mathf.PI * 440 * i / clip.frequency);
		clip.SetData(tone, 0);
		Engine.Step(30);

		Assert.True(mic.getDbScale() > silence);
		// The sine's RMS is 0.5/√2 ≈ 0.354, and log10 of that is ≈ -0.451, giving (2 - 0.451)/2 ≈
		// 0.775 when checked to two decimals.
		Assert.Equal(0.5f * (2 + Mathf.Log10(0.5f / Mathf.Sqrt(2))), mic.getDbScale(), 2);
	}
}
