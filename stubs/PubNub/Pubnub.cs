// Stand-in for the PubNub Unity client (PubNubMessaging.Core.Pubnub): no PubNub network here. A
// subscription is kept per channel and answered with the connect message, unsubscribing answers
// with the disconnect message; no message ever arrives on a channel.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PubNubMessaging.Core
{
    public class LoggingMethod
    {
        public enum Level { Off, Error, Info, Verbose, Warning }
    }

    public class PubnubClientError
    {
        public string Channel { get; set; }
        public string Description { get; set; }
    }

    public class Pubnub
    {
        readonly HashSet<string> channels = new HashSet<string>();
        bool cleanedUp;

        public LoggingMethod.Level PubnubLogLevel { get; set; }

        public Pubnub(string publishKey, string subscribeKey)
        {
        }

        public void Subscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<PubnubClientError> errorCallback)
        {
            if (cleanedUp)
            {
                errorCallback?.Invoke(new PubnubClientError { Channel = channel, Description = "client cleaned up" });
                return;
            }
            channels.Add(channel);
            connectCallback?.Invoke((T)(object)JsonConvert.SerializeObject(new object[] { 1, "Connected", channel }));
        }

        public void Unsubscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<T> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            if (channels.Remove(channel))
                disconnectCallback?.Invoke((T)(object)JsonConvert.SerializeObject(new object[] { 1, "Unsubscribed", channel }));
        }

        public void CleanUp()
        {
            cleanedUp = true;
            channels.Clear();
        }
    }
}
