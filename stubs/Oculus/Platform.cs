// Stand-in for Oculus.Platform: the entitlement check always refuses. Each request completes,
// on the next Request.RunCallbacks(), with an error message.
using System.Collections.Generic;

namespace Oculus.Platform
{
    public class Message
    {
        public delegate void Callback(Message message);

        public bool IsError { get; private set; }
        public string ErrorMessage { get; private set; }

        internal Message(string errorMessage)
        {
            IsError = errorMessage != null;
            ErrorMessage = errorMessage;
        }
    }

    public class Request
    {
        static readonly List<Request> pending = new List<Request>();

        readonly string errorMessage;
        Message.Callback callback;

        static Request()
        {
            UnityEngine.EngineLoop.ResetHooks += () => pending.Clear();
        }

        internal Request(string errorMessage)
        {
            this.errorMessage = errorMessage;
            pending.Add(this);
        }

        public Request OnComplete(Message.Callback callback)
        {
            this.callback = callback;
            return this;
        }

        /// <summary>Delivers the result of every request that has completed.</summary>
        public static void RunCallbacks()
        {
            var done = pending.ToArray();
            pending.Clear();
            foreach (var request in done)
            {
                if (request.callback != null) request.callback(new Message(request.errorMessage));
            }
        }
    }

    public static class Entitlements
    {
        public static Request IsUserEntitledToApplication()
        {
            return new Request("The user is not entitled to this application.");
        }
    }
}
