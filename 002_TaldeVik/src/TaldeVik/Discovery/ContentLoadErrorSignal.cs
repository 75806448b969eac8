using Zenject;

namespace TaldeVik.Discovery
{
    /// <summary>
    /// Fired whenever loading the selected content fails
    /// </summary>
    public class ContentLoadErrorSignal : Signal<ContentLoadErrorSignal>
    {
    }
}
