// A local stand-in for the TV providers' sign-in servers: the program that answers on 127.0.0.1:5081
// (or the prefix given as its argument) until it is killed or Ctrl-C. Accounts are given as
// user:password arguments after the prefix.
using System;
using System.Threading;

namespace TaldeVik.Sso
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : SsoServer.DefaultPrefix;
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var server = new SsoServer())
            {
                for (var i = 1; i < args.Length; i++)
                {
                    var parts = args[i].Split(new[] { ':' }, 2);
                    if (parts.Length == 2) server.AddAccount(parts[0], parts[1]);
                }
                server.Start(prefix);
                Console.WriteLine("Sso: answering on {0}", prefix);
                stop.WaitOne();
            }
        }
    }
}
