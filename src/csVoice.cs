using UnityEngine;

/// <summary>
/// Plays one received voice message on its own AudioSource and removes itself when done.
/// </summary>
public class csVoice : MonoBehaviour
{
	public const int FREQUENCY = 8000;

	public static csVoice Create(byte[] pcm) {
		float[] samples = new float[pcm.Length / 2];
		for (int i = 0; i < samples.Length; i++)
			samples[i] = (short)(pcm[i * 2] | (pcm[i * 2 + 1] << 8)) / 32768f;

		GameObject go = new GameObject("Voice");
		AudioSource src = go.AddComponent<AudioSource>();
		AudioClip clip = AudioClip.Create("Voice", Mathf.Max(1, samples.Length), 1, FREQUENCY, false, false);
		clip.SetData(samples, 0);
		src.clip = clip;
		src.Play();
		Destroy(go, clip.length + 0.5f);
		return go.AddComponent<csVoice>();
	}
}
