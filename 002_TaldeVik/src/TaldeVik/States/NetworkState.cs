/*
 * Tracks internet reachability as a store-managed state. Initialize dispatches the current value.
 * Tick, which Zenject calls every frame for an ITickable, dispatches again only when the platform
 * value differs from the stored one. The reducer writes the value into the Reachability
 * ReactiveProperty, which other code can observe.
 */
using System;
using System.Collections.Generic;
using Redux;
using Zenject;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaldeVik.States
{
    public class NetworkState : State<NetworkState>, ITickable
    {
        #region Actions
        public class SetNetworkState : Redux.Action
        {
            public NetworkReachability Reachability;
        }
        #endregion

        #region State Properties
        /// <summary>
        /// Holds LAN reachability until Initialize replaces it with the real value.
        /// </summary>
        public ReactiveProperty<NetworkReachability> Reachability = new ReactiveProperty<NetworkReachability>(NetworkReachability.ReachableViaLocalAreaNetwork);
        #endregion

        #region Initialization
        public override void Initialize()
        {
            base.Initialize();
            store.Dispatch(new SetNetworkState()
            {
                Reachability = Application.internetReachability,
            }, this);
        }
        #endregion

        public void Tick()
        {
            // Comparing first avoids dispatching an action every frame while nothing changes.
            if(Reachability.Value != Application.internetReachability)
            {
                store.Dispatch(new SetNetworkState()
                {
                    Reachability = Application.internetReachability,
                }, this);
            }
        }

        #region Reducers
        protected override List<IReducer<NetworkState>> GetReducers()
        {
            List<IReducer<NetworkState>> reducers = new List<IReducer<NetworkState>>();
            reducers.Add(ReducerUtils<NetworkState>.GenerateReducer<SetNetworkState>(SetNetworkStateReducer));

            return reducers;
        }

        public override void Dispose()
        {
            Reachability.Dispose();
            base.Dispose();
        }

        public static NetworkState SetNetworkStateReducer(NetworkState state, SetNetworkState action)
        {
            // The reducer changes and returns the same instance instead of making a copy.
            state.Reachability.Value = action.Reachability;
            return state;
        }
        #endregion
    }
}
