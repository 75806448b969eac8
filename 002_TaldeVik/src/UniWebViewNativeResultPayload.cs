/*
 * Serializable string fields carrying a native result's identifier, code and data.
 */
using UnityEngine;

[System.Serializable]
public class UniWebViewNativeResultPayload
{
    public string identifier;
    public string resultCode;
    public string data;
}
