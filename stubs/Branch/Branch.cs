// Stand-in for the Branch SDK's Unity session: initSession keeps the callback and answers it with
// the link the app was opened by (none unless one was opened); a link opened later while the app
// runs (OpenLink) is handed to the same callback, as the SDK does on resume.
using System.Collections.Generic;
using Newtonsoft.Json;

public delegate void BranchCallbackWithBranchUniversalObject(BranchUniversalObject universalObject,
    BranchLinkProperties linkProperties, string error);

public static class Branch
{
    static BranchCallbackWithBranchUniversalObject sessionCallback;
    static BranchUniversalObject launchObject;
    static BranchLinkProperties launchProperties;

    static Branch()
    {
        UnityEngine.EngineLoop.ResetHooks += () =>
        {
            sessionCallback = null;
            launchObject = null;
            launchProperties = null;
        };
    }

    public static void initSession(BranchCallbackWithBranchUniversalObject callback)
    {
        sessionCallback = callback;
        callback(launchObject, launchProperties, null);
    }

    /// <summary>Opens the app by a link: delivered at once to a running session, else at initSession.</summary>
    public static void OpenLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties)
    {
        launchObject = universalObject;
        launchProperties = linkProperties;
        if (sessionCallback != null) sessionCallback(universalObject, linkProperties, null);
    }
}

public class BranchUniversalObject
{
    public BranchContentMetadata metadata = new BranchContentMetadata();
}

public class BranchContentMetadata
{
    readonly Dictionary<string, string> customMetadata = new Dictionary<string, string>();

    public void AddCustomMetadata(string key, string value)
    {
        customMetadata[key] = value;
    }

    public Dictionary<string, string> GetCustomMetadata()
    {
        return customMetadata;
    }
}

public class BranchLinkProperties
{
    public string feature;
    public string channel;
    public string campaign;

    public string ToJsonString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
