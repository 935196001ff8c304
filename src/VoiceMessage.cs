/// <summary>
/// A voice message received from the opponent: 16-bit little-endian mono PCM samples.
/// </summary>
public class VoiceMessage
{
	public byte[]	pcm;
}
