// Plain stand-in for the table's local server: `TableServer [--content DIR] [--port N]` runs it until stdin closes or Ctrl+C.
using System;
using System.Threading;

namespace TableServer
{
    internal static class Program
    {
        public static int Main(string[] args)
        {
            string content = "content";
            int port = 12389;
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--content" && value != null) content = value;
                else if (args[i] == "--port" && int.TryParse(value, out port)) { }
                else { Console.Error.WriteLine("usage: TableServer [--content DIR] [--port N]"); return 2; }
            }
            using (var server = new Server(content, port))
            {
                server.Start();
                Console.WriteLine("TableServer: http://127.0.0.1:" + server.Port + "/ serving " + server.ContentDirectory);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
