// Plain stand-in for the browser plug-in and the table: starts the table server on a content folder,
// creates <App>.App by name as the plug-in does, raises Startup with the init params, and then runs
// the dispatcher while it reads commands from standard input, one a line, until `quit` or the end:
//   down X Y | move X Y | up X Y | tap X Y | drag X1 Y1 X2 Y2   the mouse, in root coordinates
//   finger ID down X Y | finger ID move X Y | finger ID up X Y   one finger of several on the table
//   pick FILE...                                                 the files the next OpenFileDialog returns
//   type NAME TEXT                                               a text box's text, as typed ("focused": the one with the focus)
//   answer ok|cancel                                             the next MessageBox's answer
//   wait MS                                                      let time pass
//   tree                                                         the screen as text
// Usage: Host <App> [--content DIR] [--port N] [--size WxH] [--init k=v,...]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Silverlight.Hosting;

namespace Host
{
    internal static class Program
    {
        /// <summary>The table's touch surface (stand-in), for the `finger` command.</summary>
        static TableTouchDevice s_surface;

        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: Host <App> [--content DIR] [--port N] [--size WxH] [--init k=v,...]");
                return 2;
            }
            string appName = args[0], content = "content";
            int port = 12389;
            double width = 1024, height = 768;
            var initParams = new Dictionary<string, string>();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--content": content = value; break;
                    case "--port": port = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--size":
                        string[] wh = value.Split('x');
                        width = double.Parse(wh[0], CultureInfo.InvariantCulture);
                        height = double.Parse(wh[1], CultureInfo.InvariantCulture);
                        break;
                    case "--init":
                        foreach (string pair in value.Split(','))
                        {
                            int eq = pair.IndexOf('=');
                            if (eq > 0) initParams[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                        }
                        break;
                    default:
                        Console.Error.WriteLine("Unknown option " + args[i]);
                        return 2;
                }
            }

            using (var server = new TableServer.Server(content, port))
            {
                server.Start();
                Type type = Assembly.Load(appName).GetType(appName + ".App", true);
                var app = (Application)Activator.CreateInstance(type);
                PluginHost.Start(app, new Uri("http://localhost:" + port + "/Plugins/" + appName + "/" + appName + ".xap"), initParams, width, height);
                s_surface = TableTouchDevice.Register();
                Run(Deployment.Current.Dispatcher);
                PluginHost.Stop(app);
            }
            return 0;
        }

        /// <summary>Runs the dispatcher, carrying out each command from standard input on it as it comes.</summary>
        static void Run(Dispatcher dispatcher)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            while (true)
            {
                dispatcher.RunUntil(() => lines.Count > 0 || lines.IsCompleted, 100);
                if (!lines.TryTake(out string command))
                {
                    if (lines.IsCompleted) return;
                    continue;
                }
                if (!Execute(dispatcher, command.Trim())) return;
                Console.Out.Flush();
            }
        }

        static bool Execute(Dispatcher dispatcher, string command)
        {
            string[] w = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            double N(int i) { return double.Parse(w[i], CultureInfo.InvariantCulture); }
            switch (w[0])
            {
                case "quit": return false;
                case "down": Mouse.Down(new Point(N(1), N(2))); break;
                case "move": Mouse.Move(new Point(N(1), N(2))); break;
                case "up": Mouse.Up(new Point(N(1), N(2))); break;
                case "tap":
                    Mouse.Down(new Point(N(1), N(2)));
                    dispatcher.Run(50);
                    Mouse.Up(new Point(N(1), N(2)));
                    break;
                case "drag":
                    // A finger's path: a move every 10 ms and at most 8 px apart.
                    Point from = new Point(N(1), N(2)), to = new Point(N(3), N(4));
                    int steps = Math.Max(10, (int)(Math.Sqrt((to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y)) / 8));
                    Mouse.Down(from);
                    for (int i = 1; i <= steps; i++)
                    {
                        dispatcher.Run(10);
                        Mouse.Move(new Point(from.X + (to.X - from.X) * i / steps, from.Y + (to.Y - from.Y) * i / steps));
                    }
                    dispatcher.Run(20);
                    Mouse.Up(to);
                    break;
                case "finger":
                    if (s_surface != null && (w[2] == "down" || w[2] == "move" || w[2] == "up"))
                        s_surface.Finger(int.Parse(w[1], CultureInfo.InvariantCulture), w[2], new Point(N(3), N(4)));
                    else Console.Error.WriteLine("Unknown command: " + command);
                    break;
                case "pick": OpenFileDialog.Pick(command.Substring(4).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                case "type":
                    string[] typed = command.Split(' ', 3);
                    TextBox.Type(typed[1], typed.Length > 2 ? typed[2] : "");
                    break;
                case "answer": MessageBox.Answer(w.Length > 1 && w[1] == "ok"); break;
                case "wait": dispatcher.Run((int)N(1)); break;
                case "tree": Console.Out.Write(PluginHost.Tree()); Console.Out.WriteLine("."); break;
                default: Console.Error.WriteLine("Unknown command: " + command); break;
            }
            dispatcher.Run(0);
            return true;
        }
    }
}
