/*
 * Per-game state shared between the main-menu controller and the card views: display texts, start
 * time, live/active flags, auth requirement, the click action, and download progress. Progress
 * updates raise LoadingAssetBundles so listeners can redraw.
 */
using System;
using UnityEngine;

[Serializable]
public class DataSourceItem
{
    public SolveTor.MainMenuGameCard mainMenuGameCard;
    public string imageURL;
    public float loading;
    public bool isDownloading;
    public float percent;
    public string time;
    public string date;
    public DateTime dateTime;
    public bool isLive;
    public bool isActive;
    public bool requestAuth;
    public Action clickAction;
    public bool preloadedGame;

    public event Action LoadingAssetBundles;

    public bool IsArchived
    {
        // Archived means active but no longer live; coming soon means neither live nor active.
        get { return !isLive && isActive; }
    }
    public bool IsComingSoon
    {
        get { return !isLive && !isActive; }
    }

    internal void RaiseAssetBundleLoadingEvent()
    {
        // Copies the delegate first so a handler removed between the null check and the call
        // cannot cause a null invocation.
        var tempTarget = LoadingAssetBundles;
        if (tempTarget != null)
        {
            tempTarget();
        }
    }
}
