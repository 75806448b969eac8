/*
 * Starts the debug web server (cydarel.unium) with the address and port of its settings and keeps
 * it for the whole run. Routes: "/about" (the app and the engine), "/q/scene/<object>/<child>...
 * [.<Component or member>[.<member>...]]" (an object of the loaded scenes, or one of its
 * components or values, as JSON). Queries read the scene, so they run on the game thread, in
 * Update.
 */
using System.Collections.Generic;
using System.Linq;
using cydarel.gql;
using cydarel.proto.http;
using cydarel.proto.utils;
using cydarel.unium;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UniumComponent : MonoBehaviour
{
    // One server per run: a new component (a reloaded first scene) takes over the address.
    private static UniumServer running;
    private UniumServer server;

    public string Prefix { get { return server != null ? server.Prefix : null; } }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        var settings = Resources.Load<UniumSettings>("UniumSettings") ?? ScriptableObject.CreateInstance<UniumSettings>();
        Interpreters.Add(typeof(GameObject), new GameObjectInterpreter());
        if (running != null) running.Dispose();
        server = running = new UniumServer();
        server.Router.Add("/about", About);
        server.Router.Add("/q", Query);
        server.Start(settings.Address, settings.Port);
        Debug.Log("Unium listening on " + server.Prefix);
    }

    private void Update()
    {
        server.Pump();
    }

    private void OnDestroy()
    {
        server.Dispose();
    }

    private static void About(RequestAdapter req, string path)
    {
        req.Reply(JsonReflector.Reflect(new Dictionary<string, object>
        {
            { "Platform", Application.platform },
            { "IsEditor", Application.isEditor },
            { "Scene", SceneManager.GetActiveScene().name },
            { "RunningTime", Time.realtimeSinceStartup }
        }));
    }

    private static void Query(RequestAdapter req, string path)
    {
        var segments = path.Trim('/').Split('/');
        if (segments[0] != "scene") throw new HttpResponseException(ResponseCode.NotFound);

        object current = null;
        var roots = FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .Select(t => new Interpreter.Child(t.gameObject.name, t.gameObject)).ToArray();
        var children = roots;
        for (int i = 1; i < segments.Length; i++)
        {
            var parts = segments[i].Split('.');
            var child = children != null ? children.FirstOrDefault(c => c.Name == parts[0]) : null;
            if (child == null) throw new HttpResponseException(ResponseCode.NotFound);
            current = child.Value;
            foreach (var attr in parts.Skip(1))
            {
                current = current != null ? Interpreters.Get(current.GetType()).Attr(current, attr) : null;
            }
            children = current != null ? Interpreters.Get(current.GetType()).Children(current) : null;
        }
        req.Reply(current == null && segments.Length == 1 ? JsonReflector.Reflect(roots.Select(c => c.Name).ToList()) : JsonReflector.Reflect(current));
    }
}
