// Stand-in for the EasyMovieTexture plug-in's MediaPlayerCtrl (the project's modified copy, with
// authToken, IsBuffering and the live/rewind calls): no video is decoded. Load makes it READY at
// once; Play, Pause and Stop set its state; the seek position (ms) is kept as set.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200,
        MEDIA_ERROR_IO = -1004,
        MEDIA_ERROR_MALFORMED = -1007,
        MEDIA_ERROR_TIMED_OUT = -110,
        MEDIA_ERROR_UNSUPPORTED = -1010,
        MEDIA_ERROR_SERVER_DIED = 100,
        MEDIA_ERROR_UNKNOWN = 1
    }

    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public GameObject[] m_TargetMaterial;
    public bool m_bAutoPlay = true;
    public VideoError OnVideoError;
    public string authToken;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    int seekPosition;
    bool looping;

    public bool IsBuffering
    {
        get { return false; }
    }

    public void Load(string strFileName)
    {
        seekPosition = 0;
        state = MEDIAPLAYER_STATE.READY;
        if (m_bAutoPlay) Play();
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public void Play()
    {
        state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        state = MEDIAPLAYER_STATE.STOPPED;
    }

    public void SetLooping(bool bLoop)
    {
        looping = bLoop;
    }

    public int GetDuration()
    {
        return 0;
    }

    public int GetSeekPosition()
    {
        return seekPosition;
    }

    public void SeekTo(int iSeek)
    {
        seekPosition = iSeek < 0 ? 0 : iSeek;
    }

    public Texture2D GetVideoTexture()
    {
        return null;
    }

    public void Call_SetLive()
    {
    }

    public void Call_Rewind(float ms)
    {
        seekPosition = (int)Mathf.Max(0f, seekPosition - ms);
    }
}
