// Stand-in for the app's native Android player (com.taldevik.llplayer.player.LLPlayer, an
// ExoPlayer wrapper reached through JNI): made with (activity, format, uri, token), it keeps the
// stream it was given, prepares at once, and keeps a playback position in milliseconds that runs
// with the engine's time while playing; seekTo moves it (not before 0, nor past the stream's length
// when test code gives one). Nothing is decoded. Like the native player it reports its state
// ("playWhenReady|state", ready once prepared, idle once stopped) as the message Exo_OnStateChanged to
// the object "ExoCallbackHandler", delivered after the frame's updates, as UnitySendMessage is.
using System;
using UnityEngine;

namespace LLPlayerStandIn
{
    public class LLPlayer : IJavaObjectStandIn
    {
        public const string ClassName = "com.taldevik.llplayer.player.LLPlayer";

        long position;
        float playingSince;

        public LLPlayer(object[] args)
        {
            Format = args.Length > 1 && args[1] is int ? (int)args[1] : 0;
            Uri = args.Length > 2 ? args[2] as string : null;
            Token = args.Length > 3 ? args[3] as string : null;
        }

        public int Format { get; private set; }
        public string Uri { get; private set; }
        public string Token { get; private set; }
        public bool Prepared { get; private set; }
        public bool Playing { get; private set; }
        public bool Released { get; private set; }

        /// <summary>Not the player's: the stream's length in milliseconds (0 while not known, as for a live
        /// stream), set by test code; getDuration answers it, and the position stays within it.</summary>
        public long Duration { get; set; }

        public long Position
        {
            get { return Within(Playing ? position + (long)((Time.time - playingSince) * 1000f) : position); }
        }

        long Within(long milliseconds)
        {
            milliseconds = Math.Max(0L, milliseconds);
            return Duration > 0 ? Math.Min(milliseconds, Duration) : milliseconds;
        }

        const int Idle = 1, Ready = 4;

        static void SendState(bool playWhenReady, int state)
        {
            Action send = null;
            send = () =>
            {
                EngineLoop.AfterUpdate -= send;
                var handler = GameObject.Find("ExoCallbackHandler");
                if (handler != null) handler.SendMessage("Exo_OnStateChanged", (playWhenReady ? "true|" : "false|") + state);
            };
            EngineLoop.AfterUpdate += send;
        }

        public bool Invoke(string methodName, object[] args, out object result)
        {
            result = null;
            switch (methodName)
            {
                case "prepare":
                    Prepared = true;
                    SendState(false, Ready);
                    return true;
                case "setPlayWhenReady":
                    var play = args.Length > 0 && args[0] is bool && (bool)args[0];
                    if (play && !Playing) playingSince = Time.time;
                    if (!play && Playing) position = Position;
                    Playing = play;
                    SendState(play, Ready);
                    return true;
                case "getCurrentPosition":
                    result = Position;
                    return true;
                case "getDuration":
                    result = Duration;
                    return true;
                case "seekTo":
                    position = Within(Convert.ToInt64(args[0]));
                    playingSince = Time.time;
                    return true;
                case "stop":
                    position = Position;
                    Playing = false;
                    SendState(false, Idle);
                    return true;
                case "release":
                    Released = true;
                    Playing = false;
                    return true;
                default:
                    return false;
            }
        }
    }
}
