/*
 * Builds a URL query that reports which video codecs this device can decode, plus its model and
 * platform. GetMediaCapabilities fills the struct from the Android path, which asks a Java class
 * for supported MIME types, then sets deviceModel from SystemInfo. The string form keeps only AVC
 * and HEVC, leaves out any dimension equal to -1, and AddMediaCapabilityQuery appends the result
 * to a URL.
 */
using UnityEngine;

public static class MediaCapabilityUtils {
    public struct MediaCapabilities {
        public int maxWidth;
        public int maxHeight;
        public string[] supportedTypes;
        public string deviceModel;
        public string devicePlatform;
    }

    /// <summary>
    /// Takes the platform fields from the Android variant, then fills in the device model that
    /// Unity reports.
    /// </summary>
    public static MediaCapabilities GetMediaCapabilities() {
        MediaCapabilities mc = GetMediaCapabilitiesAndroid();
        mc.deviceModel = SystemInfo.deviceModel;
        return mc;
    }

    public static string AddMediaCapabilityQuery(string baseUrl) {
        string queryString = GetMediaCapabilityQueryString();
        // The separator depends on whether the URL already has a query: "video" becomes
        // "video?supportedTypes=…", while "video?id=3" becomes "video?id=3&supportedTypes=…".
        return (!baseUrl.Contains("?"))
            ? string.Format("{0}?{1}", baseUrl, queryString)
            : string.Format("{0}&{1}", baseUrl, queryString);
    }

    public static string GetMediaCapabilityQueryString() {
        return GetMediaCapabilityQueryString(GetMediaCapabilities());
    }

    public static string GetMediaCapabilityQueryString(MediaCapabilities mc) {
        System.Collections.Generic.List<string> query = new System.Collections.Generic.List<string>();
        if (mc.supportedTypes != null) {
            // Sort to make query deterministic.
            System.Array.Sort(mc.supportedTypes);
            foreach (string type in mc.supportedTypes) {
                // For now only report AVC and HEVC.
                if (type == "video/avc" || type == "video/hevc") {
                    query.Add("supportedTypes=" + WWW.EscapeURL(type));
                }
            }
        }
        // A value of -1 leaves the key out. Every capability builder here sets both dimensions to
        // -1.
        if (mc.maxHeight != -1) {
            query.Add("maxHeight=" + mc.maxHeight);
        }
        if (mc.maxWidth != -1) {
            query.Add("maxWidth=" + mc.maxWidth);
        }
        // Model and platform are always appended, escaped, after any dimensions. All pairs are
        // then joined with "&".
        query.Add("deviceModel=" + WWW.EscapeURL(mc.deviceModel));
        query.Add("devicePlatform=" + WWW.EscapeURL(mc.devicePlatform));
        return string.Join("&", query.ToArray());
    }

    private static MediaCapabilities GetMediaCapabilitiesIOS() {
        MediaCapabilities mc = default(MediaCapabilities);
        mc.supportedTypes = null;
        mc.maxWidth = -1;
        mc.maxHeight = -1;
        mc.devicePlatform = "iOS";
        return mc;
    }

    private static MediaCapabilities GetMediaCapabilitiesAndroid() {
        MediaCapabilities mc = default(MediaCapabilities);
        using (AndroidJavaClass mediaUtils = new AndroidJavaClass("com.taldevikvr.mediacodecutils.MediaCodecUtils")) {
            // The Java call supplies the raw MIME list. The query builder later filters it down to AVC
            // and HEVC.
            mc.supportedTypes = mediaUtils.CallStatic<string[]>("retrieveSupportedTypes");
        }
        mc.maxWidth = -1;
        mc.maxHeight = -1;
        mc.devicePlatform = "Android";
        return mc;
    }

    private static MediaCapabilities GetMediaCapabilitiesEditor() {
        MediaCapabilities mc = default(MediaCapabilities);
        mc.supportedTypes = new string[] { "video/avc" };
        mc.maxWidth = -1;
        mc.maxHeight = -1;
        mc.devicePlatform = "Editor";
        return mc;
    }
}
