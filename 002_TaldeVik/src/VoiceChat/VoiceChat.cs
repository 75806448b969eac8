/*
 * Voice chat codecs stored as one byte each, presets that pair a codec with a rate, and a packet
 * that holds encoded audio along with a NetworkId.
 */
namespace VoiceChat
{
	public enum VoiceChatCompression : byte
	{
		Alaw,
		AlawZlib,
		Speex
	}

	
	public enum VoiceChatPreset
	{
		Speex_8K,
		Speex_16K,
		Alaw_4k,
		Alaw_8k,
		Alaw_16k,
		Alaw_Zlib_4k,
		Alaw_Zlib_8k,
		Alaw_Zlib_16k
	}
	
	public struct VoiceChatPacket
	{
		public VoiceChatCompression Compression;
		public int Length;
		public byte[] Data;
		public int NetworkId;
	}
}
