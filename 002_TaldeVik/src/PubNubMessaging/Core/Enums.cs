/*
 * Enums for the PubNub client covering callback kinds, whether a message came from the server or
 * the client, error severity ranked from Critical (1) through Warn (2) to Info (3), and push
 * service choices.
 */
namespace PubNubMessaging.Core
{
    public enum CallbackType
    {
        Success,
        Message,
        Connect,
        Error,
        Disconnect,
        Wildcard
    }

    public enum PubnubMessageSource
    {
        Server,
        Client
    }

    public enum PubnubErrorSeverity
    {
        Critical = 1,
        Warn,
        Info
    }

    public enum PushTypeService {
        None,
        MPNS,		//Windows Phone Push service
        WNS, 		//Windows 8 / Windows 8.1 Metro App Push Service
        GCM,		//Google Cloud Messaging Service
        APNS		//Apple Push Notification Service
    }
}
