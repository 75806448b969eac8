// Stand-in for Unity's AudioSettings: the mixer's output rate (no audio device here).
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static int outputSampleRate { get { return 48000; } }
    }
}
