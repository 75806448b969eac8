// Stand-in for Unity's scene lights, reflection probes and particle systems: components that keep
// their settings; nothing is lit, rendered or emitted here.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class ReflectionProbe : Behaviour
    {
    }
}

namespace UnityEngine
{
    /// <summary>A particle system that keeps whether it is playing; no particles are made.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
    }
}
