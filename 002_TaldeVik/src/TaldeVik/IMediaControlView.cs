/*
 * A panel of media controls: Activate hands it the player's controls and media info to drive,
 * Disable lets go of them; InteractionStream fires each time the viewer uses a control.
 */
using System;
using RenderHeads.Media.AVProVideo;
using UniRx;

namespace TaldeVik
{
    public interface IMediaControlView
    {
        void Activate(IMediaControl controls, IMediaInfo info);
        void Disable();
        IObservable<Unit> InteractionStream { get; }
    }
}
