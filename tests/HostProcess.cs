using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>A program started as a person starts it: stubs/Host on a content folder, commands on its standard input.</summary>
    sealed class HostProcess : IDisposable
    {
        readonly Process process;
        readonly System.Text.StringBuilder errors = new System.Text.StringBuilder();

        static int nextPort = 20000 + Environment.ProcessId % 10000;

        /// <summary>The project's root, the folder of Table.slnx above the tests' output.</summary>
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);

        static string FindRoot(string dir) { return File.Exists(Path.Combine(dir, "Table.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir)); }

        public HostProcess(string app, string content, int port = 0)
        {
            if (port == 0) port = nextPort++;
            string bin = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string framework = Path.GetFileName(bin), configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (string a in new[] { Path.Combine(Root, "stubs", "Host", "bin", configuration, framework, "Host.dll"), app, "--content", content, "--port", port.ToString() })
                start.ArgumentList.Add(a);
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
        }

        /// <summary>What the program has written to standard error so far (unhandled errors are reported there).</summary>
        public string Errors { get { lock (errors) return errors.ToString(); } }

        public void Send(string command) { process.StandardInput.WriteLine(command); }

        /// <summary>The screen as `tree` prints it, a line an element.</summary>
        public List<string> Tree()
        {
            Send("tree");
            var lines = new List<string>();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != ".") lines.Add(line);
            return lines;
        }

        /// <summary>An element's bounds on a `tree` line.</summary>
        public static (int X, int Y, int W, int H) Bounds(string line)
        {
            Match m = Regex.Match(line, @"\((-?\d+),(-?\d+) (\d+)x(\d+)\)");
            return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value));
        }

        public static (int X, int Y) Centre(string line)
        {
            var b = Bounds(line);
            return (b.X + b.W / 2, b.Y + b.H / 2);
        }

        public void Dispose()
        {
            try { Send("quit"); } catch (IOException) { }
            if (!process.WaitForExit(10000)) process.Kill();
            process.Dispose();
        }
    }
}
