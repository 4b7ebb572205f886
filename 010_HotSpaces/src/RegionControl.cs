/*
 * Base class for a hot-space region. It draws a subclass's shape as a dashed outline over a faint
 * dark stroke with a hidden blurred glow, and tracks which labels have been dropped in. It
 * animates according to whether those labels match the model. Subclasses must assign the three
 * protected shapes in their constructors, because the Loaded handler adds them and builds the
 * animations. AddLabel and RemoveLabel change the label set and call Update, which decides
 * completeness and switches the glow and outline animations on or off.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Collections.Generic;
using mivaVel.Controls;
using mivaVel.Extensions;

namespace HotSpaces
{
    public abstract class RegionControl : Grid
    {
        /// <summary>
        /// Each subclass tests the label's center against its own geometry.
        /// </summary>
        public abstract Boolean PointInRegion(LabelControl label);

        #region Constants

        /// <summary>
        /// In WPF, dash and offset values are multiples of the stroke thickness. A dash of 3
        /// therefore gives 15-unit dashes and gaps, and the offset animating from 0 to 6 covers
        /// exactly one dash-and-gap period per second, so the loop is seamless.
        /// </summary>
        private const double OUTLINE_STROKE_DASH = 3;
        private const double OUTLINE_STROKE_THICKNESS = 5;
        private const double OUTLINE_BACKGROUND_STROKE_THICKNESS = 5;
        private const double OUTLINE_BACKGROUND_OPACITY = 0.3;

        private const double GLOW_SHAPE_BLUR_RADIUS = 50;

        private const double OUTLINE_FRAME1_VALUE = 0;
        private const double OUTLINE_FRAME1_KEY_TIME = 0;
        private const double OUTLINE_FRAME2_VALUE = 6;
        private const double OUTLINE_FRAME2_KEY_TIME = 1000;
        /// <summary>
        /// Speed ratios: a complete region runs at 2, and a partly filled region adds its fill
        /// fraction to 2.
        /// </summary>
        private const double OUTLINE_COMPLETE_SPEED_RATIO = 2;
        private const double OUTLINE_INCOMPLETE_SPEED_RATIO = 2;

        private const double GLOW_OPACITY_FROM = 0.1;
        private const double GLOW_OPACITY_TO = 0.5;
        private const double GLOW_OPACITY_DURATION = 1000;

        #endregion

        #region Members

        private IRegionModel m_Model;

        /// <summary>
        /// Labels currently inside the region; AddLabel and RemoveLabel keep it free of duplicates.
        /// </summary>
        private List<LabelControl> m_LabelControls;

        private bool m_Complete;

        private bool m_ShowHints;

        protected Shape m_Outline;

        protected Shape m_OutlineBackground;

        protected Shape m_GlowShape;

        private ScaleTransform m_GlowShapeScale;

        private Storyboard m_OutlineStoryboard;
        private Storyboard m_GlowStoryboard;

        private ScaleTransform m_ScaleTransform;

        #endregion

        #region Properties

        public IRegionModel Model
        {
            get
            {
                return m_Model;
            }
        }

        public bool Complete
        {
            get
            {
                return m_Complete;
            }
        }

        public bool ShowHints
        {
            get
            {
                return m_ShowHints;
            }
            set
            {
                m_ShowHints = value;
            }
        }

        public ScaleTransform ScaleTransform
        {
            get
            {
                return m_ScaleTransform;
            }
        }

        #endregion

        #region Constructors

        public RegionControl(IRegionModel model)
        {
            m_Model = model;
            m_LabelControls = new List<LabelControl>();

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.X = m_Model.Position.X;
            translateTransform.Y = m_Model.Position.Y;
            // The whole control is shifted to the model position, so subclass shapes are drawn in
            // local coordinates and the hit tests add Position back.
            this.RenderTransform = translateTransform;

            m_GlowShapeScale = new ScaleTransform();

            m_OutlineStoryboard = new Storyboard();
            m_GlowStoryboard = new Storyboard();

            m_ScaleTransform = new ScaleTransform();

            this.Loaded += new RoutedEventHandler(RegionControl_Loaded);

        }

        #endregion

        #region Initialization

        private void RegionControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subclasses that could not build a shape leave these null. The control then shows
            // nothing and gets no animations.
            if (m_Outline == null || m_OutlineBackground == null || m_GlowShape == null)
            {
                return;
            }

            // The add order puts the glow at the bottom and the dashed outline on top of its dark
            // background.
            this.Children.Add(m_GlowShape);
            this.Children.Add(m_OutlineBackground);
            this.Children.Add(m_Outline);

            m_Outline.Fill = new SolidColorBrush(Colors.Transparent);
            m_Outline.Stroke = new SolidColorBrush(Colors.White);
            m_Outline.StrokeDashArray = new DoubleCollection() { OUTLINE_STROKE_DASH };
            m_Outline.StrokeThickness = OUTLINE_STROKE_THICKNESS;

            m_OutlineBackground.Fill = new SolidColorBrush(Colors.Transparent);
            m_OutlineBackground.Stroke = new SolidColorBrush(Colors.Black);
            m_OutlineBackground.StrokeThickness = OUTLINE_BACKGROUND_STROKE_THICKNESS;
            m_OutlineBackground.Opacity = OUTLINE_BACKGROUND_OPACITY;

            // Of the three shapes, only m_OutlineBackground stays hit-testable.
            m_Outline.IsHitTestVisible = false;
            m_GlowShape.IsHitTestVisible = false;

            m_GlowShape.SizeChanged += new SizeChangedEventHandler(GlowShape_SizeChanged);

            InitializeAnimations();

        }

        /// <summary>
        /// Runs once, on the glow shape's first size change. It fills the shape yellow, blurs it
        /// with radius 50 and passes its actual size, truncated to int, to GetBitmap. It then drops
        /// the effect, uses that image as the fill, and collapses the shape until Update shows it.
        /// </summary>
        private void GlowShape_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_GlowShape.SizeChanged -= new SizeChangedEventHandler(GlowShape_SizeChanged);

            m_GlowShape.Fill = new SolidColorBrush(Colors.Yellow);

            BlurEffect blurEffect = new BlurEffect();
            blurEffect.Radius = GLOW_SHAPE_BLUR_RADIUS;
            m_GlowShape.Effect = blurEffect;

            ImageBrush brush = new ImageBrush();
            brush.ImageSource = m_GlowShape.GetBitmap((int)m_GlowShape.ActualWidth, (int)m_GlowShape.ActualHeight);
            m_GlowShape.Effect = null;
            m_GlowShape.Fill = brush;
            m_GlowShape.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The outline animation is started and paused right away. The glow animation pulses
        /// opacity between 0.1 and 0.5 over a 2-second round trip and is only started by Update.
        /// </summary>
        private void InitializeAnimations()
        {
            DoubleAnimationUsingKeyFrames outlineAnimation = new DoubleAnimationUsingKeyFrames();
            outlineAnimation.BeginTime = TimeSpan.Zero;
            outlineAnimation.RepeatBehavior = RepeatBehavior.Forever;
            outlineAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { Value = OUTLINE_FRAME1_VALUE, KeyTime = TimeSpan.FromMilliseconds(OUTLINE_FRAME1_KEY_TIME) });
            outlineAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { Value = OUTLINE_FRAME2_VALUE, KeyTime = TimeSpan.FromMilliseconds(OUTLINE_FRAME2_KEY_TIME) });
            Storyboard.SetTarget(outlineAnimation, m_Outline);
            Storyboard.SetTargetProperty(outlineAnimation, new PropertyPath(Shape.StrokeDashOffsetProperty));
            m_OutlineStoryboard.Children.Add(outlineAnimation);
            m_OutlineStoryboard.Begin(); // the storyboard must be started and then paused so that the control speed ratio can be adjusted
            m_OutlineStoryboard.Pause();

            DoubleAnimation shapeAnimation = new DoubleAnimation();
            shapeAnimation.From = GLOW_OPACITY_FROM;
            shapeAnimation.To = GLOW_OPACITY_TO;
            shapeAnimation.Duration = TimeSpan.FromMilliseconds(GLOW_OPACITY_DURATION);
            shapeAnimation.AutoReverse = true;
            shapeAnimation.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(shapeAnimation, m_GlowShape);
            Storyboard.SetTargetProperty(shapeAnimation, new PropertyPath(Grid.OpacityProperty));
            m_GlowStoryboard.Children.Add(shapeAnimation);
        }

        #endregion

        #region IRegionControl

        /// <summary>
        /// Adding a label already present, or removing one that is absent, does nothing, so Update
        /// runs only when the set changes.
        /// </summary>
        public void AddLabel(LabelControl label)
        {
            if (!m_LabelControls.Contains(label))
            {
                m_LabelControls.Add(label);
                Update();
            }
        }

        public void RemoveLabel(LabelControl label)
        {
            if (m_LabelControls.Contains(label))
            {
                m_LabelControls.Remove(label);
                Update();
            }
        }

        /// <summary>
        /// A region is complete when every label inside has a model in m_Model.LabelModels and the
        /// counts match, so an empty region whose model lists no labels counts as complete. One
        /// wrong label sends it to the last branch, which hides the glow and pauses the outline
        /// even when hints are on.
        /// </summary>
        private void Update()
        {
            Boolean inRegion = true;

            // if a label control in the region doesn't have a matching label model, the region is not correct or complete
            foreach (LabelControl labelControl in m_LabelControls)
            {
                if (!m_Model.LabelModels.Contains(labelControl.Model))
                {
                    inRegion = false;
                    break;
                }
            }

            // if all of the label controls are in the region and the number of controls that are in the region match the number of labels in the model, the region is complete
            if (inRegion && m_Model.LabelModels.Count == m_LabelControls.Count)
            {
                m_Complete = true;
            }
            else
            {
                m_Complete = false;
            }

            if (m_Complete)
            {
                m_GlowShape.Visibility = Visibility.Visible;
                // Begin restarts the glow pulse from its start on each call.
                m_GlowStoryboard.Begin();

                m_Outline.Stroke = new SolidColorBrush(Colors.Magenta);
                m_OutlineStoryboard.SpeedRatio = OUTLINE_COMPLETE_SPEED_RATIO;
                m_OutlineStoryboard.Resume();
            }
            else if (m_LabelControls.Count > 0 && inRegion && m_ShowHints)
            {
                // Example: with 2 of 3 expected labels placed and hints on, the ratio is 2/3, so
                // the outline runs at about 2.67, faster than the complete speed of 2.
                double completeRatio = 0;
                if (m_Model.LabelModels.Count > 0)
                {
                    completeRatio = (double)m_LabelControls.Count / m_Model.LabelModels.Count;
                }

                m_GlowShape.Visibility = Visibility.Visible;
                m_GlowStoryboard.Begin();

                m_Outline.Stroke = new SolidColorBrush(Colors.White);
                m_OutlineStoryboard.SpeedRatio = OUTLINE_INCOMPLETE_SPEED_RATIO + completeRatio;
                m_OutlineStoryboard.Resume();
            }
            else
            {
                m_GlowShape.Visibility = Visibility.Collapsed;
                m_GlowStoryboard.Stop();

                m_Outline.Stroke = new SolidColorBrush(Colors.White);
                m_OutlineStoryboard.Pause();
            }
        }

        #endregion

        /// <summary>
        /// Sets both axes of the ScaleTransform exposed by the property.
        /// </summary>
        public void SetScaleTransform(double scaleX, double scaleY)
        {
            m_ScaleTransform.ScaleX = scaleX;
            m_ScaleTransform.ScaleY = scaleY;
        }
    }
}
