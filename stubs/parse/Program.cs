// A local stand-in for the Parse server of the tune-in alerts: the program that answers on
// 127.0.0.1:5082/parse/ (or the prefix given as its first argument, the application id as its
// second) until it is killed or Ctrl-C.
using System;
using System.Threading;

namespace TaldeVik.Parse.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : ParseServer.DefaultPrefix;
            var applicationId = args.Length > 1 ? args[1] : ParseServer.DefaultApplicationId;
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var server = new ParseServer(applicationId))
            {
                server.Start(prefix);
                Console.WriteLine("Parse: answering for {0} on {1}", applicationId, prefix);
                stop.WaitOne();
            }
        }
    }
}
