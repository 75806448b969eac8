/*
 * Contracts the PubNub client relies on: an enum of request kinds, a pluggable JSON library, and
 * switches for running stubbed unit tests.
 */
using System.Collections.Generic;


namespace PubNubMessaging.Core
{
    // Enums
    public enum CurrentRequestType
    {
        Heartbeat,
        PresenceHeartbeat,
        Subscribe,
        NonSubscribe
    }


    public interface IJsonPluggableLibrary
    {
        /// <summary>
        /// Lets a caller test the shape of the text before choosing DeserializeToListOfObject or
        /// DeserializeToDictionaryOfObject.
        /// </summary>
        bool IsArrayCompatible(string jsonString);

        bool IsDictionaryCompatible(string jsonString);

        string SerializeToJsonString(object objectToSerialize);


        List<object> DeserializeToListOfObject(string jsonString);

        object DeserializeToObject(string jsonString);

        Dictionary<string, object> DeserializeToDictionaryOfObject(string jsonString);
    }

    public interface IPubnubUnitTest
    {
        bool EnableStubTest { get; set; }

        string TestClassName { get; set; }

        string TestCaseName { get; set; }
    }
}
