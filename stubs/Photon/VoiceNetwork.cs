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
