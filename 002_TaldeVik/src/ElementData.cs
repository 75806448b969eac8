/*
 * Serializable payload fetched by DataRoom, which copies its results array into the state.
 */
using System;

[Serializable]
public class ElementData
{
    public string name;
    public string latestMatchURL;
    public Results[] results;
}
