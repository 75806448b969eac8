// A local stand-in for the app's own backend: the program that serves stubs/backend/data on
// 127.0.0.1:5080 (or the prefix and data folder given as arguments) until it is killed or Ctrl-C.
using System;
using System.IO;
using System.Threading;

namespace TaldeVik.Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : BackendServer.DefaultPrefix;
            var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var server = new BackendServer())
            {
                server.Start(prefix, dataDir);
                Console.WriteLine("Backend: serving {0} on {1}", dataDir, prefix);
                stop.WaitOne();
            }
        }
    }
}
