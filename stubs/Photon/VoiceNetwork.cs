// Stand-in for Photon Voice classic's network side: PhotonVoiceNetwork (connected or not), the
// recorder's Transmit switch, the speaker that plays a remote voice (with the newVoiceSample event
// this project's copy of the plug-in raises for each block of samples it plays) and PUN's
// PhotonTransformView. No audio is captured or sent.
using System;
using UnityEngine;

public static class PhotonVoiceNetwork
{
    static PhotonVoiceNetwork()
    {
        EngineLoop.ResetHooks += () => connected = false;
    }

    static bool connected;

    public static bool IsConnected { get { return connected; } }

    public static bool Connect()
    {
        connected = true;
        return true;
    }

    public static void Disconnect()
    {
        connected = false;
    }

    /// <summary>A voice of float frames, read from the reader as they are.</summary>
    public static ExitGames.Client.Photon.Voice.LocalVoice CreateLocalVoice(ExitGames.Client.Photon.Voice.VoiceInfo voiceInfo,
        ExitGames.Client.Photon.Voice.IBufferReader<float> reader)
    {
        var voice = new ExitGames.Client.Photon.Voice.LocalVoiceFramed<float>(voiceInfo);
        voice.LocalUserServiceable = new ExitGames.Client.Photon.Voice.ConvertingPushAdapter<float, float>(reader, f => f);
        return voice;
    }

    /// <summary>A voice of 16-bit frames: the reader's float samples scaled into the short range.</summary>
    public static ExitGames.Client.Photon.Voice.LocalVoice CreateLocalVoiceShort(ExitGames.Client.Photon.Voice.VoiceInfo voiceInfo,
        ExitGames.Client.Photon.Voice.IBufferReader<float> reader)
    {
        var voice = new ExitGames.Client.Photon.Voice.LocalVoiceFramed<short>(voiceInfo);
        voice.LocalUserServiceable = new ExitGames.Client.Photon.Voice.ConvertingPushAdapter<float, short>(reader, f => (short)(f * short.MaxValue));
        return voice;
    }
}

public partial class PhotonVoiceRecorder
{
    /// <summary>Whether this recorder sends the microphone's voice.</summary>
    public bool Transmit { get; set; }
}

[RequireComponent(typeof(AudioSource))]
public class PhotonVoiceSpeaker : MonoBehaviour
{
    public event Action<float[]> newVoiceSample;

    /// <summary>Plays a block of received voice samples.</summary>
    public void OnAudioFrame(float[] samples)
    {
        var handler = newVoiceSample;
        if (handler != null) handler(samples);
    }
}

public class PhotonTransformView : MonoBehaviour
{
}
