/*
 * Connects one configured Stats entry to an ILiveStatsUI component on the same GameObject. It
 * subscribes to StatsState's StatsList stream, flattens each emitted list and keeps entries whose
 * name, group and group_id equal this component's, passing their value string to the UI.
 * Subscribing happens in Start and again whenever SetGroupId changes the group id. Each new
 * subscription disposes the previous one, and OnDestroy disposes the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.States;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Stats
{
    public class LiveStatsComponent : MonoBehaviour
    {
        [SerializeField]
        private Stats Stats = null;

        private IDisposable disposable;
        private ILiveStatsUI iLiveStatsUi;

        [Inject] private StatsState statsState = null;

        public void SetGroupId(string groupId)
        {
            // Changes the serialized Stats in place, so from the resubscription on, Like compares
            // incoming entries against the new id.
            this.Stats.group_id = groupId;
            SubscribeToILiveStatsUi();
        }

        public Stats GetStats()
        {
            return this.Stats;
        }

        private static bool Like(Stats first, Stats second)
        {
            // Matching ignores value; for example, an entry with the same name and group but
            // another group_id is dropped.
            return first.name == second.name &&
                   first.group == second.group &&
                   first.group_id == second.group_id;
        }

        private void Start()
        {
            SubscribeToILiveStatsUi();
        }

        private void SubscribeToILiveStatsUi()
        {
            // The component is looked up once and cached; if none is found, each later call
            // searches again and logs the error.
            if (iLiveStatsUi == null)
            {
                iLiveStatsUi = gameObject.GetComponent<ILiveStatsUI>();
            }

            if (iLiveStatsUi != null)
            {
                Subscribe(iLiveStatsUi.SetValue);
            }
            else
            {
                Debug.LogError("[LiveStatsComponent] You need to add a UI inheriting from ILiveStatsUI to use the LiveStatsComponent.", this);
            }
        }

        private void Subscribe(System.Action<string> updateStats)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
            

            disposable = statsState.StatsList
                .Where(list => list != null)
                .SelectMany(list =>
                {
                    return list;
                })
                .Where(stats => Like(stats, Stats))
                .Subscribe(stats => {
                    updateStats.Invoke(stats.value);
                });
        }



        private void OnDestroy()
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    [Serializable]
    public class Stats
    {
        [HideInInspector]
        public string value; 
        
        public string name;
        public string group;
        public string group_id;
        
        public override string ToString()
        {
            return $"[Stats] Name: {name}\nGroup: {group}\nGroup_id: {group_id}\nValue: {value}";
        }
    }

    [Serializable]
    public class StatsList
    {
        public List<Stats> stats;
    }

    [Serializable]
    public class StatsVersion
    {
        public string version;
        public string url;
    }
}
