using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System;
using VoiceChat;

/// <summary>
/// Integrates the VoiceChatPlayer with the network and Photon.
/// </summary>
public class LivatarVOIPController : Photon.MonoBehaviour
{
	[SerializeField]
	private VoiceChatPlayer voiceChatPlayer;
	[SerializeField]
	private bool broadcastToSelf;
	[SerializeField]
	private AudioMixerGroup voipGroup;
	[SerializeField]
	private AudioSource audioSource;

	List<VoiceChatPacket> voicePacketsToSend = new List<VoiceChatPacket>();
	List<VoiceChatPacket> voicePacketsReceived = new List<VoiceChatPacket>();

	static bool useStream = false;

	float[] audioBuffer = new float[10];

	public static event Action<PhotonPlayer, float> newAudioSample;

	// This method gets called when we instantiate
	void Awake()
	{
		// AudioSource comes from a game object in the local player, this
		// references the same one for global access.
		if (!photonView.isMine)
		{
			// Remote copies play through the shared AudioSource routed to the VOIP mixer group;
			// linear rolloff to 5000 keeps distant voices audible.
			VoiceChatPlayer getVCRef = GetComponentInChildren<VoiceChatPlayer>();
			getVCRef.audioSource = this.audioSource;
			getVCRef.audioSource.outputAudioMixerGroup = this.voipGroup;

			this.audioSource.rolloffMode = AudioRolloffMode.Linear;
			this.audioSource.maxDistance = 5000;
		}
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// If we are offline, init immediately, else wait until we're
		// are in a Photon room
		while ( !NetworkUtils.inRoom )
		{
			yield return null;
		}

		InitializeVOIP();
	}

	// Manage the packets recieved
	void Update()
	{
		if ( voicePacketsReceived.Count > 0 )
		{
			// We want to load the packets in to groups of three
			if ( useStream )
			{
				// At most three queued packets are played per frame and the rest are cleared, so
				// surplus stream packets are dropped, not carried over.
				int getLoopValue = Mathf.Min( 3, voicePacketsReceived.Count );

				for (int i = 0; i < getLoopValue; i++)
				{
					VoiceChatPacket packet = voicePacketsReceived[i];
					voiceChatPlayer.OnNewSample( packet );
				}
			}
			voicePacketsReceived.Clear();

			/**** Do VOIP sample calculations here ****/
			if (newAudioSample != null && audioSource != null) {
				/* 
				 * Shift back amount of samples to bring in line with current output, the audioBuffer size should
				 * be double the number of samples playing back in a singe audio frame per sounddesigner.
				 */
				int samplePos = audioSource.timeSamples - 10;
				// stay within bounds of clip
				samplePos = Mathf.Clamp(samplePos, 0, int.MaxValue); 
				audioSource.clip.GetData(audioBuffer, samplePos);

				// report value back
				float averageBuffer = 0.0f;
				foreach (float sample in audioBuffer) {
					averageBuffer += sample;
				}
				// Averaging signed samples lets positive and negative halves cancel, so this is a
				// mean level, not peak loudness; e.g. ten samples summing to 0.05 give 0.005,
				// reported as 0.5.
				averageBuffer /= audioBuffer.Length;
				averageBuffer = Mathf.Abs (averageBuffer) * 100;

				// our callback to send client VOIP info over to material instance manipulator
				newAudioSample(photonView.owner, averageBuffer);
			}
		}
	}

	void InitializeVOIP()
	{
		// Only the owning client records and sends; remote copies just play what arrives.
		if ( photonView.isMine )
		{
			VoiceChatRecorder.Instance.NewSample += this.HandleNewSample;
			VoiceChatRecorder.Instance.NetworkId = PhotonNetwork.player.ID;

			VoiceChatRecorder.Instance.StartRecording();
		}
	}

	void OnDestroy()
	{
		if ( photonView.isMine )
		{
			VoiceChatRecorder.Instance.NewSample -= this.HandleNewSample;
		}
	}

	void HandleNewSample( VoiceChatPacket voiceChatPacket )
	{
		if ( useStream )
		{
			voicePacketsToSend.Add( voiceChatPacket );
		}
		else
		{
			byte[] data = SerializeVoiceChatPacket( voiceChatPacket );

			// With broadcastToSelf the sender also receives its own packets, which is handy for
			// hearing the loopback locally.
			PhotonTargets target = broadcastToSelf ? PhotonTargets.All : PhotonTargets.Others;

			this.photonView.RPC("ReceiveData", target, new object[] { data });
		}
	}

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
		if ( !useStream )
		{
			return;
		}
	}

	// Receives data as an RPC
	[PunRPC]
	void ReceiveData( byte[] data )
	{
		if ( useStream )
		{
			return;
		}

		VoiceChatPacket packet = DeserializerVoiceChatPacket( data );
		if ( packet == null )
		{
			return;
		}
		// Queued packets only drive the loudness level in Update; playback already happened on the
		// line below.
		voicePacketsReceived.Add( packet );
		voiceChatPlayer.OnNewSample( packet );
	}

	byte[] SerializeVoiceChatPacket( VoiceChatPacket voiceChatPacket )
	{
		byte[] serializedPacket = new byte[0];

		using ( System.IO.MemoryStream memoryStream = new System.IO.MemoryStream() )
		{
			using ( System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter( memoryStream ) )
			{
				// The header is three 4-byte ints (compression, Length, data length), then the
				// data bytes, then the network id, so DeserializerVoiceChatPacket reads each int
				// at a 4-byte step.
				binaryWriter.Write( (int)(byte) voiceChatPacket.Compression );
				binaryWriter.Write( voiceChatPacket.Length );
				binaryWriter.Write( voiceChatPacket.Data.Length );
				binaryWriter.Write( voiceChatPacket.Data );
				binaryWriter.Write( voiceChatPacket.NetworkId );

				serializedPacket = memoryStream.ToArray();
			}
		}

		return serializedPacket;
	}

	VoiceChatPacket DeserializerVoiceChatPacket( byte[] data )
	{
		// Three 4-byte header ints take 12 bytes, so anything shorter cannot hold a header and is
		// dropped.
		if ( data == null || data.Length < 12 )
		{
			return null;
		}

		VoiceChatPacket voiceChatPacket;
		voiceChatPacket = new VoiceChatPacket();

		int position = 0;
		// Only the low 2 bytes of each 4-byte header int are read, so values above the Int16 range
		// come back wrong or negative.
		voiceChatPacket.Compression = (VoiceChatCompression) ((byte) BitConverter.ToInt16( data, position ) );
		position += 4;
		voiceChatPacket.Length = BitConverter.ToInt16( data, position );
		position += 4;
		int dataLength = BitConverter.ToInt16( data, position );
		position += 4;
		// The bounds check keeps 2 bytes after the data for the trailing ToInt16 read of the
		// network id, so a short or negative length returns null instead of throwing.
		if ( voiceChatPacket.Length < 0 || dataLength < 0 || dataLength > data.Length - position - 2 )
		{
			return null;
		}
		byte[] packetData = new byte[ dataLength ];
		for ( int i = 0; i < dataLength; i++ )
		{
			packetData[i] = data[position];
			position += 1;
		}
		voiceChatPacket.Data = packetData;
		voiceChatPacket.NetworkId = BitConverter.ToInt16( data, position );
		position += 4;

		return voiceChatPacket;
	}
}
