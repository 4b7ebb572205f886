using System;
using System.Windows;

namespace mivaVel.Table.Utilities
{
    /// <summary>
    /// This is the helper class to convert touch surface coordinate system to Smart Display device coordinate system.
    /// 
    /// The principle of this class is to simulate ScaleX, ScaleY TranslateX and TranslateY of WPF interface.
    /// So that both the interface and the touch input area can be scaled in the same way.
    /// </summary>
    public class ScalingHelper
    {
        /// <summary>
        /// Gets the scaling parameters (ScaleX, ScaleY).
        /// </summary>
        /// <value>The scaling point.</value>
        public Point Scaling { get; private set; }

        /// <summary>
        /// Gets the strech recovery parameters (ScaleX Recover, ScaleY Recovery).
        /// </summary>
        /// <value>The strech recover point.</value>
        public Point Recovery { get; private set; }

        /// <summary>
        /// Gets the offset parameters (addictive).
        /// </summary>
        /// <value>The offset point.</value>
        public Point Offset { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalingHelper"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="scaleMode">The scale mode.</param>
        public ScalingHelper(Point source, Point target, TableManager.DisplayType scaleMode)
        {
            // For SD to HD the raw factors are 1.875 and 1.40625.
            Scaling = new Point(target.X / source.X, target.Y / source.Y);
            if (scaleMode == TableManager.DisplayType.Scale)
            {
                // Scale mode uses one factor for both axes, 1.40625 in that example, and keeps the
                // aspect.
                var min = Math.Min(Scaling.X, Scaling.Y);
                Scaling = new Point(min, min);
            }

            var min1 = Math.Min(Scaling.X, Scaling.Y);
            // The recovery is 1 on the smaller axis and below 1 on the larger; in Scale mode both
            // are 1.
            Recovery = new Point(min1/Scaling.X, min1/Scaling.Y);
            var s1 = new Point(source.X*Scaling.X, source.Y*Scaling.Y);
            // The scaled source is centred in the target; in the example 1024*1.40625 is 1440,
            // which gives an X offset of 240.
            Offset = new Point((target.X - s1.X)/2, (target.Y - s1.Y)/2);
        }

        /// <summary>
        /// Map a specific point from source coordinate system to target coordinate system.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The mapped point.</returns>
        public Point MapPoint(Point source)
        {
            return new Point {X = source.X*Scaling.X + Offset.X, Y = source.Y*Scaling.Y + Offset.Y};
        }

        /// <summary>
        /// Inverse map a specific point from source coordinate system to target coordinate system.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The mapped coordinate.</returns>
        public Point InverseMapPoint(Point source)
        {
            // This exactly undoes MapPoint for the same helper.
            return new Point {X = (source.X - Offset.X)/Scaling.X, Y = (source.Y - Offset.Y)/Scaling.Y};
        }
    }

    /// <summary>
    /// Helper to convert a SD coordinate to HD coordinate.
    /// </summary>
    internal class SD2HD : ScalingHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SD2HD"/> class.
        /// </summary>
        /// <param name="scaleMode">The scale mode.</param>
        public SD2HD(TableManager.DisplayType scaleMode)
            : base(Display.SDDimension, Display.HDDimension, scaleMode)
        { }
    }

    /// <summary>
    /// Helper to convert a HD coordinate to SD coordinate.
    /// </summary>
    internal class HD2SD : ScalingHelper
    {   
        /// <summary>
        /// Initializes a new instance of the <see cref="HD2SD"/> class.
        /// </summary>
        /// <param name="scaleMode">The scale mode.</param>
        public HD2SD(TableManager.DisplayType scaleMode)
            : base(Display.HDDimension, Display.SDDimension, scaleMode)
        { }
    }

    /// <summary>
    /// Timer class for measuring the time between constructor and destructor
    /// </summary>
    public class Timer : IDisposable
    {
        DateTime mStart;
        string mAction;
        /// <summary>
        /// Constructor to create a new Timer instance
        /// </summary>
        /// <param name="action">Name of the action performed</param>
        public Timer(string action)
        {
            mAction = action;
            // DateTime.Now has coarse resolution, so very short spans may read as zero.
            mStart = DateTime.Now;
        }

        /// <summary>
        /// Dispose method that measures how long the event took
        /// </summary>
        public void Dispose()
        {
            DateTime end = DateTime.Now;
            TimeSpan dt = end - mStart;
        }
    }
}
