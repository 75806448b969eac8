/*
 * Zenject signal with no payload, fired after new TV programming arrives.
 */
using Zenject;

public class RefreshIntentSignal : Signal<RefreshIntentSignal>
{
}
