/*
 * The debug web server: an HTTP listener on one address and port that finds each request's route
 * in its Router and answers with the handler's JSON. Handlers that need the game thread are queued
 * and run by Pump, which the owning component calls every frame; the request waits for them (up to
 * RequestTimeout) and is answered 500 when the handler throws and 404 when no route matches.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using cydarel.proto.http;

namespace cydarel.unium
{
    public class UniumServer : IDisposable
    {
        public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        public readonly Router Router = new Router();

        private HttpListener mListener;
        private Thread mThread;
        private readonly Queue<KeyValuePair<Route, RequestAdapter>> mGameThreadQueue = new Queue<KeyValuePair<Route, RequestAdapter>>();

        public string Prefix { get; private set; }

        public void Start(string address, int port)
        {
            Prefix = string.Format("http://{0}:{1}/", address, port);
            mListener = new HttpListener();
            mListener.Prefixes.Add(Prefix);
            mListener.Start();
            mThread = new Thread(Listen) { IsBackground = true, Name = "Unium" };
            mThread.Start();
        }

        /// <summary>Runs the handlers queued for the game thread.</summary>
        public void Pump()
        {
            while (true)
            {
                KeyValuePair<Route, RequestAdapter> item;
                lock (mGameThreadQueue)
                {
                    if (mGameThreadQueue.Count == 0) return;
                    item = mGameThreadQueue.Dequeue();
                }
                Run(item.Key, item.Value);
            }
        }

        public void Dispose()
        {
            if (mListener == null) return;
            mListener.Close();
            mListener = null;
        }

        private void Listen()
        {
            var listener = mListener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var req = new RequestAdapter
            {
                Path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath),
                Query = context.Request.Url.Query.TrimStart('?')
            };
            var route = Router.Find(req.Path);
            if (route == null)
            {
                req.Reject(ResponseCode.NotFound);
            }
            else if (route.DispatchOnGameThread)
            {
                lock (mGameThreadQueue) mGameThreadQueue.Enqueue(new KeyValuePair<Route, RequestAdapter>(route, req));
                if (!req.Completed.WaitOne(RequestTimeout)) req.Reject(ResponseCode.InternalServerError);
            }
            else
            {
                Run(route, req);
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(req.Body ?? "null");
                context.Response.StatusCode = (int)req.Code;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private static void Run(Route route, RequestAdapter req)
        {
            try
            {
                route.Handler(req, req.Path.Substring(Math.Min(route.Path.Length, req.Path.Length)));
                if (!req.Completed.WaitOne(0)) req.Reply("null");
            }
            catch (HttpResponseException e)
            {
                req.Reject(e.Code);
            }
            catch (Exception)
            {
                req.Reject(ResponseCode.InternalServerError);
            }
        }
    }
}
