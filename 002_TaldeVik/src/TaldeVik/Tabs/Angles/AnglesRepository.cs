/*
 * Fetches the angles-tab JSON for the current content, parses it into AnglesSet and reports it
 * through two callbacks: the first result goes to the success callback, and later results go to
 * the update callback only when their version differs. The URL is taken from the content's url
 * list each time content changes, and a new fetch-and-poll chain replaces the previous one. The
 * serializable classes mirror the JSON shape read by JsonUtility, so their field names must match
 * the JSON keys.
 */
using UnityEngine;
using UniRx;
using Zenject;
using TaldeVik.Environment;
using System;
using System.Collections.Generic;
using System.Linq;
using LorraRex;

namespace TaldeVik.Tabs.Angles
{
    [Serializable]
    public class AnglesSet
    {
        public string teamLeftImage;
        public string teamRightImage;
        public string teamLeftSmallImage;
        public string teamRightSmallImage;
        public PovTablePositions[] povTablePositions;
        public AreaProperties[] povAngleAreaNames;
        public int version;
        public bool setDisabledText;
        public string backgroundImage;
        /// <summary>
        /// Seconds between re-fetches; -1 means fetch once with no polling.
        /// </summary>
        public int refreshRate;
        public string disabledText;
    }
    [Serializable]
    public class PovTablePositions
    {
        public string id;
        public float positionX;
        public float positionY;
        public AnglePOVPinType povPinType;
        public float rotationDirection;
        public string iconUpURL;
        public string iconDownURL;
        public string iconActiveURL;
        public string haloImageURL;
    }
    [Serializable]
    public class AreaProperties
    {
        public string id;
        public float positionX;
        public float positionY;
        public float fontSize;
    }

    public class AnglesRepository : Coroutiner
    {
        [Inject] EnvironmentProvider environmentProvider;

        private string anglesURL;

        private Action<AnglesSet> success;
        private Action<AnglesSet> onDataUpdated;

        /// <summary>
        /// Copied from the first fetch for each content and compared with DONT_REFRESH (-1) to
        /// choose between a single timer tick and a repeating one.
        /// </summary>
        private float refreshRate;
        private const float DONT_REFRESH = -1f;
        
        public void Init(Action<AnglesSet> success, Action<AnglesSet> onDataUpdated)
        {
            this.success = success;
            this.onDataUpdated = onDataUpdated;

            // For each non-null content the chain stores its angles URL, fetches once to learn
            // refreshRate, and then ticks a timer, either once at 0 s or at 0 s and every
            // refreshRate seconds. Switch drops the previous content's timer, and each tick
            // triggers a new fetch whose result reaches Subscribe. With refreshRate 30 that is two
            // fetches at start, then one every 30 s.
            environmentProvider
                .CurrentContent
                .Where(game => game != null)
                .TakeUntilDestroy(this)
                .Do(game =>
                {
                    anglesURL = game.urls.FirstOrDefault(urlAsset => urlAsset.rel == "angles-tab")?.href;
                })
                .Select(game => HandleDatabaseLoaded()
                .Do(a => {
                    refreshRate = a.refreshRate;
                })
                .SelectMany(anglesSet => refreshRate == DONT_REFRESH ? Observable.Timer(TimeSpan.FromSeconds(0)) : Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(refreshRate)), (t, _) => t))
                .Switch()
                .SelectMany(game => HandleDatabaseLoaded())                
                .Subscribe(anglesSet => {
                    _newAngleSet = anglesSet;
                    // _angleSet is not reset when content changes, so new content whose version
                    // equals the stored one raises no callback.
                    if(_angleSet == null)
                    {
                        _angleSet = _newAngleSet;
                        success(_angleSet);
                    }
                    else if(_angleSet.version != _newAngleSet.version)
                    {
                        _angleSet = _newAngleSet;
                        onDataUpdated(_angleSet);
                    }
                });
        }

        private IObservable<AnglesSet> HandleDatabaseLoaded()
        {
            // anglesURL is read at call time, so the fetch uses whatever URL the latest content's
            // Do step stored.
            return LoadFromWeb(anglesURL, LocUtils.GetLocalizationHeaders())
                .OnErrorRetry((WWWErrorException ex) =>
                {
                    Debug.LogError(ex.Message);
                }, TimeSpan.FromSeconds(1))
                .Select(x => Parse(x));
        }

        AnglesSet _angleSet = null;
        AnglesSet _newAngleSet = null;
        public const int ERROR_WHILE_PARSING = -1;

        private AnglesSet Parse(string data)
        {
            var anglesSet = new AnglesSet();
            try
            {
                // A null body yields a placeholder set flagged with ERROR_WHILE_PARSING, which
                // AnglesTabView shows as the locally translated disabled text.
                if (data == null)
                {
                    anglesSet.version = ERROR_WHILE_PARSING;
                    anglesSet.setDisabledText = true;
                    return anglesSet;
                }
                anglesSet = JsonUtility.FromJson<AnglesSet>(data);
            }
            catch (Exception e)
            {
                anglesSet.version = ERROR_WHILE_PARSING;
                anglesSet.setDisabledText = true;
                Debug.Log("Error while parsing the AnglesTab data: "+ e);
            }

            return anglesSet;
        }

        public static IObservable<string> LoadFromWeb(string url, Dictionary<string, string> headers)
        {
            return ObservableWWW.GetWWW(url, headers, null).Select(x => x.text);
        }
    }
}
