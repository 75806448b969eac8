/*
 * Provides a voice recorder whose local voice carries 16-bit samples, plus an adapter that reads
 * float microphone frames and converts each one into a pooled short frame. Service loops: it
 * acquires a pooled frame, reads floats, scales them into the frame, pushes it asynchronously and
 * acquires the next, until the reader has no more data.
 */
using ExitGames.Client.Photon.Voice;
using UnityEngine;
using UnityEngine.Audio;

// <summary>
// Implements PhotonVoiceRecorder using LocalVoiceShort with float to short samples conversion
// </summary>
class PhotonVoiceRecorderShort : PhotonVoiceRecorder
{
    /// <summary>
    /// The base recorder calls this to build its voice; the adapter below casts that voice to a
    /// short-framed voice, so the two must agree.
    /// </summary>
    protected override LocalVoice createLocalVoice(VoiceInfo voiceInfo, IBufferReader<float> reader)
    {
        return PhotonVoiceNetwork.CreateLocalVoiceShort(voiceInfo, reader);
    }

    // <summary>
    // Implements reading from mic using LocalVoiceShort (float to short adapter)
    // </summary>
    class BufferReaderPushAdapterAsyncPoolFloatToShort : BufferReaderPushAdapterBase<float>
    {
        float[] buffer;

        public BufferReaderPushAdapterAsyncPoolFloatToShort(LocalVoice localVoice, IBufferReader<float> reader)
            : base(reader)
        {
            // One float frame is read per pass, so the scratch buffer is sized to the voice's
            // frame size; the cast throws if the voice is not short-framed.
            this.buffer = new float[((LocalVoiceFramed<short>)localVoice).FrameSize];
        }

        public override void Service(LocalVoice localVoice)
        {
            var lv = (LocalVoiceFramed<short>)localVoice;
            // A frame is taken before the loop so the first successful read has a destination.
            short[] frameBuffer = lv.PushDataBufferPool.AcquireOrCreate();

            while (reader.Read(buffer))
            {
                // copy float to short buffers
                for (int i = 0; i < frameBuffer.Length; i++)
                {
                    // Scales into short range, truncating toward zero: 0.5 becomes 16383.5, which
                    // is stored as 16383.
                    frameBuffer[i] = (short)(buffer[i] * short.MaxValue);
                }
                lv.PushDataAsync(frameBuffer);
                // The pushed frame is handed off, so each read needs a fresh one.
                frameBuffer = lv.PushDataBufferPool.AcquireOrCreate();
            }
            // The loop always ends holding one acquired but unfilled frame, which goes back to the
            // pool here.
            lv.PushDataBufferPool.Release(frameBuffer, frameBuffer.Length);
        }
    }
}
