// Stand-in for the cloud file server (RestFS) and its sign-in services, for runs and tests on this
// machine; the real servers can't be had here. Not part of the product.
namespace CloudServer
{
    using System;
    using System.Threading;

    public static class Program
    {
        /// <summary>
        /// CloudServer.exe port dataFolder [userName password]: serves http://127.0.0.1:port/ from
        /// dataFolder until Ctrl+C; a user name and password given are added as an account first.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: CloudServer.exe port dataFolder [userName password]");
                return 1;
            }

            using (var server = new StandInServer(port, args[1]))
            {
                if (args.Length >= 4)
                {
                    server.AddAccount(args[2], args[3], StandInServer.DefaultQuota);
                }

                server.Start();
                Console.WriteLine("Stand-in cloud server on " + server.BaseUri + ", data in " + args[1]);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }

            return 0;
        }
    }
}
