using TaldeVik.Configuration;
using UnityEngine;

public static class AudioPermissionChecker
{
    public enum PermissionState
    {
        Authorized = 0
    }

#if UNITY_ANDROID && !UNITY_EDITOR
    private static bool hasSocial{
        get {
            return ConfigurationManager.BuildConfiguration.Multiplayer;
        }
    }    
#endif

    public static PermissionState GetAudioPermissionState()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        if(!hasSocial){
            return 0;
        }

        AndroidJavaClass cls_people = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        return (PermissionState)cls_people.CallStatic<int>("GetPermissionState", "android.permission.RECORD_AUDIO");
#endif
        return 0;
    }

    public static void OpenAudioSettings()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
		if(!hasSocial){
            return;
        }
        AndroidJavaClass cls_people = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        cls_people.CallStatic("OpenSoundSettings");
#endif
    }

    public static void RequestAudioPermission()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
		if(!hasSocial){
            return;
        }
        AndroidJavaClass cls_people = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        cls_people.CallStatic("RequestPermission", "android.permission.RECORD_AUDIO");
#endif
    }
}
