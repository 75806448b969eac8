/*
 * Holds a lazily created reducer list, made on the first GetReducers call and returned as the same
 * list afterwards; disposing only writes a log line.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace TaldeVik.ReactiveStores
{
    public class ReactiveState : IDisposable
    {
        private List<IReducer> _reducers;

        public List<IReducer> GetReducers()
        {
            if (_reducers == null)
                _reducers = new List<IReducer>();

            return _reducers;
        }

        public void Dispose()
        {
            Debug.Log("[Reactive State] DISPOSING ALL STATES");
        }
    }
}
