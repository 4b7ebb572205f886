// Plain stand-in for the Silverlight runtime: dialogs are the host's. OpenFileDialog.ShowDialog returns
// the files that the host was told to pick (OpenFileDialog.Pick), and cancels when it was told none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Windows.Controls
{
    public sealed class OpenFileDialog
    {
        static readonly Queue<string[]> picks = new Queue<string[]>();

        /// <summary>The host's way in: the files that the next dialog returns.</summary>
        public static void Pick(params string[] paths) { lock (picks) picks.Enqueue(paths); }

        public string Filter { get; set; }
        public bool Multiselect { get; set; }
        public IEnumerable<FileInfo> Files { get; private set; }
        public FileInfo File { get { return Files?.FirstOrDefault(); } }

        public bool? ShowDialog()
        {
            string[] paths;
            lock (picks) paths = picks.Count > 0 ? picks.Dequeue() : new string[0];
            if (!Multiselect) paths = paths.Take(1).ToArray();
            Files = paths.Select(p => new FileInfo(p)).ToList();
            return paths.Length > 0;
        }
    }
}
