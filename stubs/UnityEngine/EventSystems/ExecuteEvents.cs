// Stand-in for UnityEngine.EventSystems.ExecuteEvents: the delegate type through which an event is
// handed to a handler, and the check that the event data is of the kind the handler takes.
using System;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var valid = data as T;
            if (valid == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            return valid;
        }
    }
}
