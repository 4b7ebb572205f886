// Plain stand-in for the Silverlight runtime: the one UI thread's Dispatcher on a real clock, with a
// SynchronizationContext (so WebClient events come back on it), DispatcherTimer and a frame tick for
// storyboards. After each piece of work it runs the layout pass.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation
    {
        internal Action Work;
        internal long Due;
        internal long Sequence;
        internal bool Cancelled;
        internal void Cancel() { Cancelled = true; }
    }

    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();

        readonly object gate = new object();
        readonly List<DispatcherOperation> queue = new List<DispatcherOperation>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        readonly Stopwatch clock = Stopwatch.StartNew();
        long sequence;
        Thread owner;
        DispatcherOperation frame;

        /// <summary>Raised every frame (about 60 a second) while anything listens: the storyboards' clock.</summary>
        internal event Action Frame;

        internal long Now { get { return clock.ElapsedMilliseconds; } }

        /// <summary>
        /// With no thread attached yet, every thread counts as the owner and this gives true;
        /// Silverlight's Dispatcher gives true only on its UI thread.
        /// </summary>
        public bool CheckAccess() { return owner == null || owner == Thread.CurrentThread; }

        public DispatcherOperation BeginInvoke(Action a) { return Schedule(0, a); }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return Schedule(0, () => d.DynamicInvoke(args));
        }

        internal DispatcherOperation Schedule(long delayMs, Action a)
        {
            var op = new DispatcherOperation { Work = a };
            lock (gate)
            {
                op.Due = Now + Math.Max(0, delayMs);
                op.Sequence = sequence++;
                int i = queue.Count;
                while (i > 0 && (queue[i - 1].Due > op.Due)) i--;
                queue.Insert(i, op);
            }
            signal.Set();
            return op;
        }

        internal void StartFrames()
        {
            if (frame == null || frame.Cancelled) frame = Schedule(16, OnFrame);
        }

        void OnFrame()
        {
            frame = null;
            var f = Frame;
            if (f == null) return;
            f();
            if (Frame != null) frame = Schedule(16, OnFrame);
        }

        /// <summary>Makes the calling thread the UI thread and installs the dispatcher's SynchronizationContext on it.</summary>
        public void Attach()
        {
            owner = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
        }

        /// <summary>Runs the work that falls due for the given time.</summary>
        public void Run(int milliseconds)
        {
            long end = Now + milliseconds;
            RunUntil(() => Now >= end, milliseconds + 1000);
        }

        /// <summary>Runs the work that falls due until the condition holds or the timeout passes; true when it held.</summary>
        public bool RunUntil(Func<bool> done, int timeoutMs)
        {
            long end = Now + timeoutMs;
            while (true)
            {
                RunDue();
                LayoutManager.UpdateLayout();
                if (done()) return true;
                long wait;
                lock (gate) wait = queue.Count > 0 ? queue[0].Due - Now : 20;
                if (Now >= end) return false;
                wait = Math.Min(Math.Min(wait, 20), end - Now);
                if (wait > 0) signal.WaitOne((int)wait);
            }
        }

        void RunDue()
        {
            long limit = Now;
            while (true)
            {
                DispatcherOperation op = null;
                lock (gate)
                {
                    if (queue.Count > 0 && queue[0].Due <= limit)
                    {
                        op = queue[0];
                        queue.RemoveAt(0);
                    }
                }
                if (op == null) break;
                if (op.Cancelled) continue;
                try
                {
                    op.Work();
                    LayoutManager.UpdateLayout();
                }
                catch (Exception e)
                {
                    Application.ReportUnhandled(e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                }
            }
        }
    }

    sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher d) { dispatcher = d; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (dispatcher.CheckAccess()) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                dispatcher.BeginInvoke(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    public class DispatcherTimer
    {
        DispatcherOperation pending;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get { return pending != null; } }
        public event EventHandler Tick;

        public void Start()
        {
            if (pending != null) return;
            Arm();
        }

        void Arm()
        {
            pending = Dispatcher.Main.Schedule(Math.Max(1, (long)Interval.TotalMilliseconds), () =>
            {
                pending = null;
                Arm();
                Tick?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Stop()
        {
            pending?.Cancel();
            pending = null;
        }
    }
}
