// Plain stand-in for the Silverlight runtime: dialogs are the host's. OpenFileDialog.ShowDialog returns
// the files that the host was told to pick (OpenFileDialog.Pick), and cancels when it was told none;
// MessageBox.Show writes its text to standard error and returns the host's answer (MessageBox.Answer),
// OK where it offers nothing else, else Cancel when the host gave none.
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

namespace System.Windows
{

    public static class MessageBox
    {
        static readonly Queue<MessageBoxResult> answers = new Queue<MessageBoxResult>();

        /// <summary>The host's way in: the answer to the next message box that asks.</summary>
        public static void Answer(bool ok) { lock (answers) answers.Enqueue(ok ? MessageBoxResult.OK : MessageBoxResult.Cancel); }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult result = MessageBoxResult.OK;
            if (button == MessageBoxButton.OKCancel)
                lock (answers) result = answers.Count > 0 ? answers.Dequeue() : MessageBoxResult.Cancel;
            Console.Error.WriteLine("MessageBox: " + caption + ": " + messageBoxText + " -> " + result);
            return result;
        }
    }
}
