// Stand-in for the Bugsnag Unity notifier: keeps the reports and breadcrumbs in lists instead of
// sending them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Bugsnag
{
    public static GameObject Host { get; private set; }
    public static string ApiKey { get; private set; }

    public static readonly List<Exception> Notified = new List<Exception>();
    public static readonly List<string> Breadcrumbs = new List<string>();

    static Bugsnag()
    {
        EngineLoop.ResetHooks += () =>
        {
            Notified.Clear();
            Breadcrumbs.Clear();
            Host = null;
            ApiKey = null;
        };
    }

    public static void createBugsnagInstance(GameObject gameObject, string apiKey)
    {
        Host = gameObject;
        ApiKey = apiKey;
    }

    public static void Notify(Exception exception)
    {
        Notified.Add(exception);
    }

    public static void LeaveBreadcrumb(string message)
    {
        Breadcrumbs.Add(message);
    }
}
