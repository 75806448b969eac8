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
            return PermissionState.Authorized;
        }

        AndroidJavaClass permissionManager = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        return (PermissionState)permissionManager.CallStatic<int>("GetPermissionState", "android.permission.RECORD_AUDIO");
#endif
        return PermissionState.Authorized;
    }

    public static void OpenAudioSettings()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
		if(!hasSocial){
            return;
        }
        AndroidJavaClass permissionManager = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        permissionManager.CallStatic("OpenSoundSettings");
#endif
    }

    public static void RequestAudioPermission()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
		if(!hasSocial){
            return;
        }
        AndroidJavaClass permissionManager = new AndroidJavaClass("com.taldevikvr.permissionmanager.PermissionManager");
        permissionManager.CallStatic("RequestPermission", "android.permission.RECORD_AUDIO");
#endif
    }
}
