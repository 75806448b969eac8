/*
 * Backs the in-game debug options panel, where public properties appear as editable values and
 * public parameterless methods as buttons, grouped by Category. Most actions resolve a service
 * from the Zenject ProjectContext container when pressed, so the container must exist before any
 * of them are used. Other members read and write shared singletons directly: the build
 * configuration, PhotonVoiceSettings, the current Photon room and the scene's voice recorders. The
 * nested attributes carry display metadata such as a value range, step, sort priority and name.
 * One static instance, Current, holds the session state: the reference id, notification choices,
 * the overlay object and the fetched user id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using TaldeVik.Notifications;
using TaldeVik.Parse;
using TaldeVik.PushNotifications;
using TaldeVik.Security;
using TaldeVik.Social;
using SRF;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// SRDebugger options container.
/// <para> <see cref="NumberRangeAttribute" /> - Display range slider </para>
/// <para> <see cref="IncrementAttribute" /> - Decimal increment support for numerics </para>
/// <para> <see cref="SortAttribute" /> - Provide sort priority value </para>
/// <para> <see cref="DisplayNameAttribute" /> - Provide a formalized name value </para>
/// </summary>
public class SROptions
{
    /// <summary>
    /// Sealed attribute for numeric range definition
    /// </summary>
    [AttributeUsageAttribute(
        AttributeTargets.Property,
        AllowMultiple = false)]
    public sealed class NumberRangeAttribute : System.Attribute
    {
        /// <summary>
        /// Maximum value
        /// </summary>
        public readonly double Max;

        /// <summary>
        /// Minimum value
        /// </summary>
        public readonly double Min;

        /// <summary>
        /// Bounds are stored as doubles so one attribute can constrain both int and float
        /// properties; PlayDelay below passes 0 and 200.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Attribute for numeric increment support
    /// </summary>
    [AttributeUsageAttribute(
        AttributeTargets.Property,
        AllowMultiple = false)]
    public sealed class IncrementAttribute : System.Attribute
    {
        /// <summary>
        /// Increment value
        /// </summary>
        public readonly double Increment;

        /// <summary>
        /// Step size for a numeric option.
        /// </summary>
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    /// <summary>
    /// Attribute for defining sort order
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method,
        AllowMultiple = false)]
    public sealed class SortAttribute : System.Attribute
    {
        public readonly int SortPriority;

        /// <summary>
        /// Priority value used when ordering options within their category.
        /// </summary>
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    /// <summary>
    /// Attribute for defining formatted name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method,
        AllowMultiple = false)]
    public sealed class DisplayNameAttribute : System.Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Created once when the type loads, and Current always returns this same instance, so fields
    /// such as referenceId and FPSUI keep their values for the whole session.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    [Category("General")]
    public bool AllGamesActive
    {
        // Reads and writes the shared build configuration in place, so any code that reads
        // AllGamesActive later sees the change; nothing here persists it.
        get { return (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.AllGamesActive); }
        set { TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.AllGamesActive = value; }
    }

    [Category("Auth")]
    public void Authenticate()
    {
        // The service is resolved on each press rather than cached, so the Auth buttons always act
        // on whatever the container currently binds.
        var authenticationService = ProjectContext.Instance.Container.Resolve<IAuthenticationService>();
        authenticationService.Authenticate();
    }

    [Category("Auth")]
    public void AuthorizeAkamai()
    {
        var akamaiAuthorizationService = ProjectContext.Instance.Container.Resolve<IAkamaiAuthorizationService>();
        akamaiAuthorizationService.Authorize();
    }

    [Category("Auth")]
    public void ClearAuthentication()
    {
        var authenticationService = ProjectContext.Instance.Container.Resolve<IAuthenticationService>();
        authenticationService.ClearAuthentication();
    }

    [Category("Auth")]
    public void ClearAkamaiAuthorization()
    {
        var akamaiAuthorizationService = ProjectContext.Instance.Container.Resolve<IAkamaiAuthorizationService>();
        akamaiAuthorizationService.ClearAuthorization();
    }

    /// <summary>
    /// Holds the last value set through ShowUniWebViewLogs; the getter returns this field and never
    /// queries the logger.
    /// </summary>
    private bool showUniWebViewLogs;

    [Category("Auth")]
    public bool ShowUniWebViewLogs
    {
        get { return showUniWebViewLogs; }
        set
        {
            // True maps to Verbose and false to Off, so no intermediate log level can be picked
            // from this panel.
            if (value)
            {
                UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Verbose;
            }
            else
            {
                UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Off;
            }

            showUniWebViewLogs = value;
        }
    }

    public static SROptions Current
    {
        get { return _current; }
    }

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Lets the panel refresh a displayed value after code changes it; does nothing when no handler
    /// is subscribed.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    [Category("Analytics")]
    public void LogReferenceEvent()
    {
        // Logs one event named DebugReference whose GenericStringValue is the current ReferenceId,
        // so the event can be looked up by that id.
        var analyticsEvent = new AnalyticsEvent("DebugReference");
        analyticsEvent.AddData("GenericStringValue", referenceId);
        var analyticsManager = ProjectContext.Instance.Container.Resolve<AnalyticsManager>();
        analyticsManager.LogEvent(analyticsEvent);
    }

    /// <summary>
    /// A fresh GUID on each launch, a 36-character hyphenated string; it can be replaced through
    /// ReferenceId before the event is logged.
    /// </summary>
    private string referenceId = Guid.NewGuid().ToString();

    [Category("Analytics")]
    public string ReferenceId
    {
        get { return referenceId; }
        set { referenceId = value; }
    }

    private bool analyticsLogsEnabled;

    [Category("Analytics")]
    public bool AnalyticsLogsEnabled
    {
        get { return analyticsLogsEnabled; }
        set { analyticsLogsEnabled = value; }
    }

    [Category("Cache Management")]
    public void ClearCache()
    {
        // Clears Unity's cached asset bundles; PlayerPrefs are left untouched.
        Caching.ClearCache();
    }

    [Category("Cache Management")]
    public void CleanPlayerPrefs()
    {
        // Deletes every PlayerPrefs key the app has stored, not only the ones set from this panel.
        PlayerPrefs.DeleteAll();
    }

    [Category("Configuration")]
    public string BackendUrl
    {
        // The string is written into the shared configuration exactly as entered.
        get { return TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ServerUrl; }
        set { TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ServerUrl = value; }
    }

    [Category("Configuration")]
    public string ClientId
    {
        get { return TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ClientId; }
        set { TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ClientId = value; }
    }

    [Category("Configuration")]
    public void SaveAndRestart()
    {
        // Writes pending PlayerPrefs changes to disk before the app quits; without this, unsaved
        // preference edits could be lost on exit.
        PlayerPrefs.Save();
        Application.Quit();
    }

    [Category("Configuration")]
    public string FacebookAppId
    {
        // Has no setter, so the panel shows the value but cannot edit it.
        get { return TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.FacebookAppId; }
    }

    [Category("Configuration")]
    public string AppVersion
    {
        get
        {
            // Version then code, e.g. 1.4.0 and 57 give "1.4.0 / 57"; BundleCode is read from the
            // BuildConfiguration type itself, while BundleVersion comes from the current
            // configuration object.
            return String.Format(
                "{0} / {1}",
                TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.BundleVersion,
                TaldeVik.Configuration.BuildConfiguration.BundleCode);
        }
    }


    [Category("Multiplayer")]
    public void LogRoomProperties()
    {
        if (PhotonNetwork.room != null)
        {
            // Builds one multi-line string so the room and all its custom properties appear as a
            // single console entry; a room with keys score and half gives three lines.
            string roomCustomProperties = string.Empty;
            roomCustomProperties += "Room: " + PhotonNetwork.room + "\n";

            // Keys are typed as object because Photon stores custom properties in a hashtable;
            // each key becomes a line of the form key: value.
            foreach (object key in PhotonNetwork.room.CustomProperties.Keys)
            {
                roomCustomProperties += key;
                roomCustomProperties += ": ";
                roomCustomProperties += PhotonNetwork.room.CustomProperties[key];
                roomCustomProperties += "\n";
            }

            Debug.Log(roomCustomProperties);
        }
        else
        {
            Debug.Log("Not in room");
        }
    }

    [Category("Multiplayer")]
    public string MultiplayerVersion
    {
        // Edits the shared multiplayer version in place; nothing here reconnects or reapplies it.
        get { return TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.MultiplayerVersion; }
        set { TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.MultiplayerVersion = value; }
    }

    #region Notifications

    [Category("Notification")]
    public NotificationViewType TestNotificationType { get; set; }

    [Category("Notification")]
    public bool IncludeImages { get; set; }

    [Category("Notification")]
    public void SendTestNotification()
    {
        // Fixed title and body text, optional images, and two buttons whose callbacks only log the
        // click.
        var testNotification = new Notification(TestNotificationType);
        testNotification.Title = "Test Notification!";
        testNotification.Body =
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua.";
        // Image URLs are added only when IncludeImages is on, so the text-only layout can be
        // checked as well.
        if (IncludeImages)
        {
            testNotification.ImageUrl =
                "https://images.example/team-images/cb1ddb91a3634b5e2daacf404cabac71.png";
            testNotification.BackgroundUrl =
                "https://images.example/team-images/4b64c1bbc1ec8f09fbe7b43b91582279.png";
        }

        testNotification.YesButton = new Notification.Button("Yes", () => { Debug.Log("Yes Clicked"); });
        testNotification.NoButton = new Notification.Button("No", () => { Debug.Log("No Clicked"); });

        // This will expire in 20 seconds
        testNotification.Show(TimeSpan.FromSeconds(20f));
    }

    #endregion

    #region Parse

    [Category("Parse")]
    public void PrintParseInstallation()
    {
        // A new client is created on each press; the installation is logged later, whenever the
        // returned observable emits.
        ParseClient parseClient = new ParseClient();

        parseClient.GetCurrentInstallation().Subscribe(installation =>
        {
            Debug.Log(JsonUtility.ToJson(installation));
        });
    }

    /// <summary>
    /// Passed unchanged to AddSubscriptionsAndCallsigns alongside the team subscriptions.
    /// </summary>
    private readonly string[] callsignsStrings = new string[]
    {
        "BIGTEN",
        "FCSA",
        "FCSC",
        "FCSP",
        "FS1",
        "FS2",
        "FSAZALT",
        "FSCR1",
        "FSCR2",
        "FSCR3",
        "FSCR4",
        "FSD",
        "FSDPLUS",
        "FSM",
        "FSMIA1H",
        "FSMIAP",
        "FSMIN1",
        "FSMIN2",
        "FSMINP",
        "FSMKCP",
        "FSMKS1",
        "FSMKS2",
        "FSMMO1",
        "FSMMO2",
        "FSMMO3",
        "FSMMOP",
        "FSMNE1",
        "FSMOM",
        "FSMSTLP",
        "FSNFL1",
        "FSNFL2",
        "FSNNO",
        "FSNO",
        "FSNO1",
        "FSNO1OM",
        "FSNO1P",
        "FSNO3",
        "FSNO3OM",
        "FSNO3P",
        "FSNOH",
        "FSNOH1",
        "FSNOH10",
        "FSNOH11",
        "FSNOH12",
        "FSNOH13",
        "FSNOH2",
        "FSNOH2A",
        "FSNOH3",
        "FSNOH3A",
        "FSNOH4",
        "FSNOH5",
        "FSNOH6",
        "FSNOH7",
        "FSNOH8",
        "FSNOH9",
        "FSNOHA1",
        "FSP",
        "FSS1",
        "FSS2",
        "FSS3",
        "FSS4",
        "FSS5",
        "FSSAR1",
        "FSSAR2",
        "FSSD",
        "FSSE",
        "FSSEGR",
        "FSSEHN",
        "FSSGRIZ",
        "FSSLA1",
        "FSSLA2",
        "FSSLA3",
        "FSSO",
        "FSSO1G",
        "FSSO4",
        "FSSO5",
        "FSSOK1",
        "FSSOK2",
        "FSSOM",
        "FSSTX1",
        "FSSTX2",
        "FSSTX4",
        "FSSTX5",
        "FSSTX6",
        "FSSTX7",
        "FSSTX8",
        "FSTN",
        "FSW",
        "FSW1",
        "FSWH",
        "FXDEP",
        "STO",
        "SUN",
        "SUNB",
        "SUNOM",
        "YES"
    };

    [Category("Parse")]
    public void SubscribeToAllNBATeams()
    {
        // Covers six leagues, not only the NBA: each pass of the loop adds one entity path per
        // league for ids 0 to 99, so the list ends with 600 subscriptions.
        List<Subscription> subscriptions = new List<Subscription>();

        ParseClient parseClient = new ParseClient();

        for (int i = 0; i < 100; ++i)
        {
            // For i = 7 this first path is basketball/nba/teams/7.
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"basketball/nba/teams/{i}"));
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"soccer/bund/teams/{i}"));
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"basketball/cbk/teams/{i}"));
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"soccer/europa/teams/{i}"));
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"soccer/ucl/teams/{i}"));
            subscriptions.Add(parseClient.CreateSubscriptionFromEntity($"hockey/nhl/teams/{i}"));
        }

        // Subscriptions and callsigns go out in one call; the result is logged each time the
        // returned observable emits a value.
        var addResult = parseClient.AddSubscriptionsAndCallsigns(subscriptions, callsignsStrings);

        addResult.Subscribe(
            b =>
            {
                Debug.Log("Success: " + b);
            });
    }

    #endregion

    #region Profiling

    [Category("Profiling")]
    public bool ShowFPSUI
    {
        // Unity's overloaded null check makes a destroyed overlay compare equal to null, so the
        // getter reports false once the destroy has completed.
        get { return FPSUI != null; }
        set
        {
            // Each assignment flips the overlay: an existing one is destroyed, otherwise a new one
            // is created.
            if (FPSUI != null)
            {
                UnityEngine.Object.Destroy(FPSUI);
            }
            else
            {
                // The prefab is loaded from Resources and then injected through the ProjectContext
                // container so its components receive their dependencies.
                var currentProjectContext = UnityEngine.Object.FindObjectOfType<ProjectContext>();
                FPSUI = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/FPSUI")) as GameObject;
                currentProjectContext.Container.InjectGameObject(FPSUI);
            }
        }
    }

    private GameObject FPSUI;

    #endregion Profiling

    #region Push Notifications

    [Category("Push Notifications")]
    public void SendNotificationTest()
    {
        // Each push button resolves the controller when pressed, so the controller is never held
        // between presses.
        ProjectContext.Instance.Container.Resolve<IPushNotificationsController>().SendTestNotification();
    }

    [Category("Push Notifications")]
    public void Subscribe()
    {
        ProjectContext.Instance.Container.Resolve<IPushNotificationsController>().SubscribeToPushNotification();
    }

    [Category("Push Notifications")]
    public void GetUserId()
    {
        // Stores the result in the public UserId field so the panel can show it.
        UserId = ProjectContext.Instance.Container.Resolve<IPushNotificationsController>().GetUserId();
    }

    /// <summary>
    /// Filled by GetUserId; editing it here does not change the controller's id.
    /// </summary>
    [Category("Push Notifications")]
    public string UserId;

    #endregion

    #region Social

    [Category("Social")]
    public void SaveInviteLinkToClipboard()
    {
        var socialManager = ProjectContext.Instance.Container.Resolve<SocialManager>();
        // Copies the invite URL from SocialManager to the system clipboard.
        UniClipboard.SetText(socialManager.GetInviteURL());
    }

    [Category("Social")]
    public void Share()
    {
        var shareFlowStrategy = ProjectContext.Instance.Container.Resolve<IShareFlowStrategy>();
        var socialManager = ProjectContext.Instance.Container.Resolve<SocialManager>();

        // Uses the same invite URL as the clipboard option, with a fixed message.
        shareFlowStrategy.Execute("Come watch sports with me!", socialManager.GetInviteURL());
    }

    #endregion

    #region Voice

    [Category("Voice")]
    [NumberRange(0f, 200f)]
    public int PlayDelay
    {
        get { return PhotonVoiceSettings.Instance.PlayDelayMs; }
        set { PhotonVoiceSettings.Instance.PlayDelayMs = value; }
    }

    [Category("Voice")]
    [NumberRange(0f, 48000f)]
    public int Bitrate
    {
        get { return PhotonVoiceSettings.Instance.Bitrate; }
        set { PhotonVoiceSettings.Instance.Bitrate = value; }
    }

    [Category("Voice")]
    public POpusCodec.Enums.SamplingRate SamplingRate
    {
        get { return PhotonVoiceSettings.Instance.SamplingRate; }
        set { PhotonVoiceSettings.Instance.SamplingRate = value; }
    }

    [Category("Voice")]
    public void ActivateEcho()
    {
        ToggleEcho(true);
    }

    [Category("Voice")]
    public void DeactivateEcho()
    {
        ToggleEcho(false);
    }

    /// <summary>
    /// FindObjectsOfType returns only active recorders in the scene, and echo mode is changed only
    /// on those whose photonView is owned by the local player, so remote players' recorders are
    /// left unchanged.
    /// </summary>
    private void ToggleEcho(bool echoActive)
    {
        PhotonVoiceRecorder[] recorders = UnityEngine.Object.FindObjectsOfType<PhotonVoiceRecorder>();

        foreach (PhotonVoiceRecorder recorder in recorders)
        {
            if (recorder.photonView.isMine)
            {
                recorder.DebugEchoMode = echoActive;
            }
        }
    }

    #endregion
}
