/*
 * Keeps voice mute state in two places: the local user's status, shared with the room through a
 * property controller, and a local list of remote users this client has muted. Init must run
 * before any other call, since the other methods read controller. A remote user counts as muted
 * when either their own status or the local list says so.
 */
using System.Collections.Generic;

public static class VoiceManager
{
    public static UserPropertyBroadcaster<VoiceStatus> voiceStatusBroadcaster { get; private set; }
    public static UserPropertyBroadcaster<VoiceStatus> userMutedLocallyBroadcaster { get; private set; }

    private const string VoiceStatusKey = "voiceStatus";
    static RoomP2PPropertyController<VoiceStatus> controller;
    static LocalPropertyController<VoiceStatus> userMutedLocallyController;
    static VoiceStatus DefaultVoiceStatus = new VoiceStatus(false);
    static List<string> mutedUsers = new List<string>();

    public static void Init()
    {
        controller = new RoomP2PPropertyController<VoiceStatus>(false, VoiceStatusKey, DefaultVoiceStatus);
        voiceStatusBroadcaster = new UserPropertyBroadcaster<VoiceStatus>(controller);
        userMutedLocallyController = new LocalPropertyController<VoiceStatus>();
        userMutedLocallyBroadcaster = new UserPropertyBroadcaster<VoiceStatus>(userMutedLocallyController);
    }

    public static bool GetMutedMy()
    {
        return controller.MyValue.isMuted ? true : false;
    }

    public static void SetMuteMy(bool amMuted)
    {
        var updatedStatus = controller.MyValue;
        // VoiceStatus is a class, so this edits the object that MyValue returned before it is
        // passed back to SetMyValue.
        updatedStatus.isMuted = amMuted;
        controller.SetMyValue(updatedStatus);
    }

    public static bool GetOtherUserMuted(string userID)
    {
        VoiceStatus status;
        if (controller.TryGetOtherValue(userID, out status))
        {
            // Example: a user whose isMuted is false but who is in mutedUsers still reads as
            // muted.
            return status.isMuted || mutedUsers.Contains(userID) ? true : false;
        }
        else
        {
            return mutedUsers.Contains(userID);
        }
    }

    public static void MuteOtherUser(string userID)
    {
        if (!mutedUsers.Contains(userID))
            mutedUsers.Add(userID);
        VoiceStatus status;
        if (controller.TryGetOtherValue(userID, out status))
        {
            // After each mute or unmute, the local controller receives that user's current status.
            // Nothing is set if the room holds no status for the user.
            userMutedLocallyController.SetMyValue(status);
        }
    }

    public static void UnmuteOtherUser(string userID)
    {
        mutedUsers.Remove(userID);
        VoiceStatus status;
        if (controller.TryGetOtherValue(userID, out status))
        {
            userMutedLocallyController.SetMyValue(status);
        }
    }
}
