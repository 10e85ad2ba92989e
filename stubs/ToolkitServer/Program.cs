// Starts the toolkit server stand-in (see Server.cs): ToolkitServer <port> [data file]
using System;
using System.IO;
using System.Threading;

namespace ToolkitServer
{
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            int port;
            if (pArgs.Length < 1 || !int.TryParse(pArgs[0], out port))
            {
                Console.Error.WriteLine("usage: ToolkitServer <port> [data file]");
                return 2;
            }
            string dataFile = pArgs.Length > 1 ? pArgs[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToolkitData.xml");

            using (Server server = new Server(dataFile))
            {
                server.Start(port);
                Console.WriteLine("Toolkit server stand-in listening on http://127.0.0.1:{0}/ (Ctrl+C stops it)", port);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
