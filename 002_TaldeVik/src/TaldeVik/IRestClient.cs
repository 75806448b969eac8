/*
 * Declares asynchronous GET, POST, PATCH and DELETE calls that each return an observable of
 * string, except Delete, whose observable carries only UniRx Unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik                                                         
{
    public interface IRestClient
    {
        IObservable<string> Get(string url, Dictionary<string, string> headers);

        IObservable<string> Post(string url, WWWForm form, Dictionary<string, string> headers);

        IObservable<string> Patch(string url, string payload, Dictionary<string, string> headers);

        IObservable<UniRx.Unit> Delete(string url, Dictionary<string, string> headers);
    }
}
