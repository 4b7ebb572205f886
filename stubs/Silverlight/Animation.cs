// Plain stand-in for the Silverlight runtime: storyboards on the dispatcher's clock. Each frame moves
// the targets' values over BeginTime and Duration (key frames at their key times, acceleration and
// deceleration), honours SpeedRatio, RepeatBehavior, AutoReverse, Pause and Resume, and raises
// Completed once at the end; Stop and FillBehavior.Stop put the values back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(object parameter) { Parameter = parameter; Path = parameter as string; }
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; private set; }
        internal object Parameter { get; private set; }

        /// <summary>The object and property that the path names from a target: a property, or a string such as "(Canvas.Left)" or "(UIElement.RenderTransform).Angle".</summary>
        internal (DependencyObject, DependencyProperty) Resolve(DependencyObject target)
        {
            if (Parameter is DependencyProperty dp) return (target, dp);
            var segments = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < Path.Length; i++)
            {
                if (Path[i] == '(') depth++;
                else if (Path[i] == ')') depth--;
                else if (Path[i] == '.' && depth == 0) { segments.Add(Path.Substring(start, i - start)); start = i + 1; }
            }
            segments.Add(Path.Substring(start));
            DependencyObject current = target;
            for (int i = 0; i < segments.Count; i++)
            {
                string seg = segments[i];
                int index = -1;
                int bracket = seg.IndexOf('[');
                if (bracket > 0)
                {
                    index = int.Parse(seg.Substring(bracket + 1, seg.IndexOf(']') - bracket - 1));
                    seg = seg.Substring(0, bracket);
                }
                seg = seg.Trim('(', ')');
                DependencyProperty p;
                string name = seg;
                int dot = seg.LastIndexOf('.');
                if (dot > 0)
                {
                    Type owner = XamlReader.ResolveType(System.Xml.Linq.XName.Get(seg.Substring(0, dot), "http://schemas.microsoft.com/winfx/2006/xaml/presentation"), null);
                    name = seg.Substring(dot + 1);
                    p = DependencyProperty.Find(owner, name) ?? DependencyProperty.Find(current.GetType(), name);
                }
                else p = DependencyProperty.Find(current.GetType(), name);
                if (i == segments.Count - 1 && index < 0)
                {
                    if (p == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + Path);
                    return (current, p);
                }
                object next = p != null ? current.GetValue(p) : current.GetType().GetProperty(name).GetValue(current);
                if (index >= 0) next = ((System.Collections.IList)next)[index];
                current = (DependencyObject)next;
            }
            throw new InvalidOperationException("Cannot resolve TargetProperty " + Path);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public enum FillBehavior { HoldEnd, Stop }

    /// <summary>
    /// Holds only a count, and Forever is an infinite count; Silverlight's RepeatBehavior can also
    /// be a TimeSpan duration, which this stub has no form for.
    /// </summary>
    public struct RepeatBehavior
    {
        public RepeatBehavior(double count) { Count = count; }
        public double Count { get; private set; }
        public static RepeatBehavior Forever { get { return new RepeatBehavior { Count = double.PositiveInfinity }; } }
    }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime { TimeSpan = timeSpan }; }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return FromTimeSpan(timeSpan); }
    }

    public abstract class Timeline : DependencyObject
    {
        /// <summary>
        /// Plain properties in this stub; in Silverlight BeginTime, Duration, SpeedRatio and the
        /// others here are dependency properties, so there they can be bound or styled.
        /// </summary>
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public Duration Duration { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public bool AutoReverse { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; } = new RepeatBehavior(1);
        public double SpeedRatio { get; set; } = 1;
        public double AccelerationRatio { get; set; }
        public double DecelerationRatio { get; set; }

        public event EventHandler Completed;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }

        internal DependencyObject Target;
        internal PropertyPath TargetProperty;

        /// <summary>The length of one forward pass when Duration is Automatic.</summary>
        internal virtual TimeSpan NaturalDuration { get { return TimeSpan.FromSeconds(1); } }

        internal TimeSpan OnePass { get { return Duration.HasTimeSpan ? Duration.TimeSpan : NaturalDuration; } }

        /// <summary>Begin to end in parent time: BeginTime plus the repeated (and reversed) passes over SpeedRatio.</summary>
        internal double TotalMs
        {
            get
            {
                double pass = OnePass.TotalMilliseconds * (AutoReverse ? 2 : 1);
                double count = RepeatBehavior.Count;
                return (BeginTime ?? TimeSpan.Zero).TotalMilliseconds + pass * count / SpeedRatio;
            }
        }

        /// <summary>Progress through the current pass (0..1) at a time in parent time, or null before BeginTime.</summary>
        internal double? Progress(double ms)
        {
            if (BeginTime == null) return null;
            double local = (ms - BeginTime.Value.TotalMilliseconds) * SpeedRatio;
            if (local < 0) return null;
            double pass = OnePass.TotalMilliseconds;
            if (pass <= 0) return 1;
            double cycle = pass * (AutoReverse ? 2 : 1);
            double total = cycle * RepeatBehavior.Count;
            if (local >= total) local = total;
            double inCycle = local >= total ? cycle : local % cycle;
            double p = inCycle <= pass ? inCycle / pass : 2 - inCycle / pass;
            if (local >= total) p = AutoReverse ? 0 : 1;
            return Ease(Math.Max(0, Math.Min(1, p)));
        }

        double Ease(double p)
        {
            double acc = AccelerationRatio, dec = DecelerationRatio;
            if (acc == 0 && dec == 0) return p;
            double max = 2 / (2 - acc - dec);
            if (p < acc) return max * p * p / (2 * acc);
            if (p <= 1 - dec) return max * (p - acc / 2);
            double r = 1 - p;
            return 1 - max * r * r / (2 * dec);
        }

        internal virtual object ValueAt(double progress, object baseValue) { return baseValue; }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }

        internal override object ValueAt(double progress, object baseValue)
        {
            double from = From ?? Convert.ToDouble(baseValue);
            double to = To ?? (By.HasValue ? from + By.Value : Convert.ToDouble(baseValue));
            return from + (to - from) * progress;
        }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public double Value { get; set; }
        public KeyTime KeyTime { get; set; }
        internal virtual double Interpolate(double from, double progress) { return from + (Value - from) * progress; }
    }

    /// <summary>
    /// This stub has no KeySpline, so the frame always interpolates along the base class's straight
    /// line; in Silverlight it follows its KeySpline, which is linear only by default.
    /// </summary>
    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame { }

    public sealed class DoubleKeyFrameCollection : List<DoubleKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames() { KeyFrames = new DoubleKeyFrameCollection(); }
        public DoubleKeyFrameCollection KeyFrames { get; set; }

        internal override TimeSpan NaturalDuration
        {
            get { return KeyFrames.Count == 0 ? TimeSpan.Zero : KeyFrames.Max(k => k.KeyTime.TimeSpan); }
        }

        internal override object ValueAt(double progress, object baseValue)
        {
            double ms = progress * OnePass.TotalMilliseconds;
            double from = Convert.ToDouble(baseValue), fromMs = 0;
            foreach (var k in KeyFrames.OrderBy(k => k.KeyTime.TimeSpan))
            {
                double at = k.KeyTime.TimeSpan.TotalMilliseconds;
                if (ms < at) return k.Interpolate(from, at > fromMs ? (ms - fromMs) / (at - fromMs) : 1);
                from = k.Value;
                fromMs = at;
            }
            return from;
        }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public Storyboard() { Children = new List<Timeline>(); }

        public List<Timeline> Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Target = target; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        sealed class Track
        {
            public Timeline Animation;
            public DependencyObject Object;
            public DependencyProperty Property;
            public object BaseValue;
        }

        List<Track> tracks;
        static readonly List<Storyboard> Running = new List<Storyboard>();
        double elapsed;
        long lastFrame;
        bool paused;
        bool running;

        internal override TimeSpan NaturalDuration
        {
            get
            {
                // A child that repeats forever keeps the storyboard running.
                double ms = Children.Select(c => c.TotalMs).DefaultIfEmpty(0).Max();
                return double.IsInfinity(ms) ? TimeSpan.MaxValue : TimeSpan.FromMilliseconds(ms);
            }
        }

        public void Begin()
        {
            if (tracks != null) Restore();
            tracks = new List<Track>();
            foreach (var c in Children)
            {
                // A child without its own Target and TargetProperty throws in this stub; in
                // Silverlight a child can inherit the target and property path set on its parent
                // storyboard.
                if (c.Target == null || c.TargetProperty == null) throw new InvalidOperationException("Cannot resolve the animation's target.");
                var (obj, dp) = c.TargetProperty.Resolve(c.Target);
                tracks.Add(new Track { Animation = c, Object = obj, Property = dp, BaseValue = obj.GetValue(dp) });
            }
            // The newest storyboard takes over a property from the ones still running (snapshot and replace).
            foreach (var other in Running.Where(o => o != this))
                other.tracks.RemoveAll(o => tracks.Any(t => t.Object == o.Object && t.Property == o.Property));
            elapsed = -(BeginTime ?? TimeSpan.Zero).TotalMilliseconds;
            paused = false;
            lastFrame = Dispatcher.Main.Now;
            if (!running)
            {
                running = true;
                Running.Add(this);
                Dispatcher.Main.Frame += OnFrame;
                Dispatcher.Main.StartFrames();
            }
            Apply();
        }

        void OnFrame()
        {
            long now = Dispatcher.Main.Now;
            if (!paused) elapsed += (now - lastFrame) * SpeedRatio;
            lastFrame = now;
            if (paused) return;
            Apply();
            double end = RepeatBehavior.Count * (Duration.HasTimeSpan ? Duration.TimeSpan.TotalMilliseconds : NaturalDuration.TotalMilliseconds) * (AutoReverse ? 2 : 1);
            if (elapsed >= end)
            {
                Detach();
                if (FillBehavior == FillBehavior.Stop) Restore();
                RaiseCompleted();
            }
        }

        void Apply()
        {
            foreach (var t in tracks)
            {
                double? p = t.Animation.Progress(elapsed);
                if (p == null) continue;
                if (elapsed >= t.Animation.TotalMs && t.Animation.FillBehavior == FillBehavior.Stop)
                    t.Object.SetValue(t.Property, t.BaseValue);
                else t.Object.SetValue(t.Property, t.Animation.ValueAt(p.Value, t.BaseValue));
            }
        }

        void Detach()
        {
            if (!running) return;
            running = false;
            Running.Remove(this);
            Dispatcher.Main.Frame -= OnFrame;
        }

        void Restore()
        {
            foreach (var t in tracks) t.Object.SetValue(t.Property, t.BaseValue);
        }

        public void Stop()
        {
            Detach();
            if (tracks != null) Restore();
            tracks = null;
        }

        public void Pause() { paused = true; }

        public void Resume()
        {
            paused = false;
            lastFrame = Dispatcher.Main.Now;
        }
    }
}
