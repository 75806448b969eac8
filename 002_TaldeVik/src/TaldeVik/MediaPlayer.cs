/*
 * Declares Zenject signals. The activate signal carries the media control and info that the
 * controller views pass to Activate. The disable signal has no payload. The two set-parent signals
 * each carry a Transform.
 */
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik
{
    public class ActivateMediaControlSignal : Signal<ActivateMediaControlSignal, IMediaControl, IMediaInfo> { }
    public class DisableMediaControlSignal : Signal<DisableMediaControlSignal> { }

    public class VideoUISetParentSignal : Signal<VideoUISetParentSignal, Transform> { }
    public class ScreenTriggerSetParentSignal : Signal<ScreenTriggerSetParentSignal, Transform> { }
}
