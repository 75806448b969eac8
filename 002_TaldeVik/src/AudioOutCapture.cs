/*
 * Passes each audio block that moves through this object's filter chain to subscribers with its
 * channel count, and records the output sample rate at start.
 */
using System;
using UnityEngine;

internal class AudioOutCapture : MonoBehaviour
{
    public event Action<float[], int> OnAudioFrame;
    public double SampleRate { get { return sampleRate; } }
    private double sampleRate;

    void Start()
    {
        this.sampleRate = AudioSettings.outputSampleRate;
    }

    /// <summary>
    /// Unity calls this on the audio thread, so handlers also run there.
    /// </summary>
    void OnAudioFilterRead(float[] data, int channels)
    {
        if (OnAudioFrame != null)
        {
            OnAudioFrame(data, channels);
        }
    }
}
