// Stand-in for Photon Voice classic and its Opus codec enums: voice settings kept in memory and a
// recorder component that sends nothing.
using UnityEngine;

namespace POpusCodec.Enums
{
    public enum SamplingRate
    {
        Sampling08000 = 8000,
        Sampling12000 = 12000,
        Sampling16000 = 16000,
        Sampling24000 = 24000,
        Sampling48000 = 48000
    }
}

public class PhotonVoiceSettings
{
    static PhotonVoiceSettings instance;

    public static PhotonVoiceSettings Instance
    {
        get
        {
            if (instance == null) instance = new PhotonVoiceSettings();
            return instance;
        }
    }

    public int PlayDelayMs = 200;
    public int Bitrate = 30000;
    public POpusCodec.Enums.SamplingRate SamplingRate = POpusCodec.Enums.SamplingRate.Sampling24000;
}

[RequireComponent(typeof(PhotonView))]
public partial class PhotonVoiceRecorder : MonoBehaviour
{
    public bool DebugEchoMode { get; set; }

    public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
}
