// Stand-in for Photon Voice classic's core (ExitGames.Client.Photon.Voice): the description of a
// voice stream, the local voice that a recorder feeds (fixed-size frames taken from a buffer pool
// and pushed to be sent while it transmits), the reader a recorder's audio source is read through,
// and the base of the adapters that move a reader's data into a local voice on each service pass.
// Frames pushed while transmitting are counted as sent; no audio leaves this machine. Also the
// recorder component's side of it: it builds its voice (createLocalVoice) and services it each frame.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Voice
{
    /// <summary>A voice stream: sampling rate, channels and frame duration (which give the frame size) and bitrate.</summary>
    public class VoiceInfo
    {
        public VoiceInfo(int samplingRate, int channels, int frameDurationUs, int bitrate)
        {
            SamplingRate = samplingRate;
            Channels = channels;
            FrameDurationUs = frameDurationUs;
            Bitrate = bitrate;
        }

        public int SamplingRate { get; private set; }
        public int Channels { get; private set; }
        public int FrameDurationUs { get; private set; }
        public int Bitrate { get; private set; }

        /// <summary>Samples in one frame, all channels together.</summary>
        public int FrameSize { get { return (int)((long)SamplingRate * FrameDurationUs / 1000000) * Channels; } }
    }

    /// <summary>A source of audio read one buffer at a time: false when it has no more data for now.</summary>
    public interface IBufferReader<T>
    {
        bool Read(T[] buffer);
    }

    /// <summary>Runs once per service pass of a local voice.</summary>
    public interface IServiceable
    {
        void Service(LocalVoice localVoice);
    }

    /// <summary>Moves the reader's data into the local voice on each service pass.</summary>
    public abstract class BufferReaderPushAdapterBase<T> : IServiceable
    {
        protected IBufferReader<T> reader;

        protected BufferReaderPushAdapterBase(IBufferReader<T> reader)
        {
            this.reader = reader;
        }

        public abstract void Service(LocalVoice localVoice);
    }

    /// <summary>Frame buffers of one size, reused once released.</summary>
    public class PrimitiveArrayPool<T>
    {
        readonly Stack<T[]> free = new Stack<T[]>();
        readonly int size;

        public PrimitiveArrayPool(int size)
        {
            this.size = size;
        }

        public T[] AcquireOrCreate()
        {
            lock (free) return free.Count > 0 ? free.Pop() : new T[size];
        }

        /// <summary>Takes back a buffer; one of another size is left to the garbage collector.</summary>
        public void Release(T[] buffer, int bufferSize)
        {
            if (buffer == null || bufferSize != size || buffer.Length != size) return;
            lock (free) free.Push(buffer);
        }
    }

    /// <summary>A voice recorded on this client: its adapter runs on each service pass.</summary>
    public abstract class LocalVoice
    {
        protected LocalVoice(VoiceInfo info)
        {
            Info = info;
        }

        public VoiceInfo Info { get; private set; }

        /// <summary>Whether pushed frames are sent.</summary>
        public bool Transmit { get; set; }

        /// <summary>What moves the source's data into this voice.</summary>
        public IServiceable LocalUserServiceable { get; set; }

        public void Service()
        {
            if (LocalUserServiceable != null) LocalUserServiceable.Service(this);
        }
    }

    /// <summary>A local voice that takes frames of FrameSize samples.</summary>
    public class LocalVoiceFramed<T> : LocalVoice
    {
        public LocalVoiceFramed(VoiceInfo info) : base(info)
        {
            FrameSize = info.FrameSize;
            PushDataBufferPool = new PrimitiveArrayPool<T>(FrameSize);
        }

        public int FrameSize { get; private set; }

        public PrimitiveArrayPool<T> PushDataBufferPool { get; private set; }

        /// <summary>Frames sent so far.</summary>
        public int FramesSent { get; private set; }

        /// <summary>Hands a full frame over to be sent (dropped while not transmitting); its buffer goes back to the pool.</summary>
        public void PushDataAsync(T[] buffer)
        {
            if (Transmit && buffer.Length == FrameSize) FramesSent++;
            PushDataBufferPool.Release(buffer, buffer.Length);
        }
    }

    /// <summary>Reads the source's buffers, converts each sample and pushes the frames into a framed voice.</summary>
    internal sealed class ConvertingPushAdapter<TIn, TOut> : BufferReaderPushAdapterBase<TIn>
    {
        readonly Func<TIn, TOut> convert;
        TIn[] buffer;

        public ConvertingPushAdapter(IBufferReader<TIn> reader, Func<TIn, TOut> convert) : base(reader)
        {
            this.convert = convert;
        }

        public override void Service(LocalVoice localVoice)
        {
            var voice = (LocalVoiceFramed<TOut>)localVoice;
            if (buffer == null) buffer = new TIn[voice.FrameSize];
            while (reader.Read(buffer))
            {
                var frame = voice.PushDataBufferPool.AcquireOrCreate();
                for (int i = 0; i < frame.Length; i++) frame[i] = convert(buffer[i]);
                voice.PushDataAsync(frame);
            }
        }
    }

    /// <summary>The microphone: this machine has none, so it never has data.</summary>
    internal sealed class MicrophoneReader : IBufferReader<float>
    {
        public bool Read(float[] buffer)
        {
            return false;
        }
    }
}

/// <summary>The recorder's voice: made once its view is this client's and the voice network is connected, then
/// serviced every frame, transmitting while Transmit is on.</summary>
public partial class PhotonVoiceRecorder
{
    ExitGames.Client.Photon.Voice.LocalVoice voice;

    /// <summary>The voice built for the recorder's source: float frames unless a subclass builds another.</summary>
    protected virtual ExitGames.Client.Photon.Voice.LocalVoice createLocalVoice(ExitGames.Client.Photon.Voice.VoiceInfo voiceInfo,
        ExitGames.Client.Photon.Voice.IBufferReader<float> reader)
    {
        return PhotonVoiceNetwork.CreateLocalVoice(voiceInfo, reader);
    }

    void Update()
    {
        if (voice == null)
        {
            var view = photonView;
            if (view == null || !view.isMine || !PhotonVoiceNetwork.IsConnected) return;
            var settings = PhotonVoiceSettings.Instance;
            voice = createLocalVoice(new ExitGames.Client.Photon.Voice.VoiceInfo((int)settings.SamplingRate, 1, 20000, settings.Bitrate),
                new ExitGames.Client.Photon.Voice.MicrophoneReader());
        }
        voice.Transmit = Transmit && PhotonVoiceNetwork.IsConnected;
        voice.Service();
    }
}
