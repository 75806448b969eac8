using Zenject;

namespace TaldeVik.Discovery
{
    /// <summary>
    /// Fired whenever user presses 'watch now' button on spotlight
    /// </summary>
    public class ContentSelectedSignal : Signal<ContentSelectedSignal>
    {
    }
}
