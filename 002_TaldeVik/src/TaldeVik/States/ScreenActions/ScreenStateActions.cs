/*
 * Redux actions: one sets fullscreen directly; the other asks for a timed transition that the epic
 * expands.
 */
using Redux;
using System;

namespace TaldeVik.States.ScreenActions
{
    public class SetFullScreen : Redux.Action
    {
        public bool IsFullscreen;
    }

    public class SetIsFullscreenWithTimer : Redux.Action
    {
        public bool IsFullscreen;
        public TimeSpan TransitionTime;
    }
}
