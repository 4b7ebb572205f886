/*
 * Lays out each child at one of four corners of the panel, either flush in that corner (open) or
 * pushed fully outside the panel's edges (closed), and mirrors the child with a ±1 scale so it
 * faces its corner. Layout passes record the panel size on every child and place it from its
 * attached corner and state. The public setters change the corner or the state either at once or
 * through 500 ms slide animations. Each slide first arranges the child at its end position, then
 * adds a translate that shows it back where it was and animates that translate to zero. The last
 * translate used is kept on the child so the next slide starts from its current offset.
 */
namespace mivaVel.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;


    /// <summary>
    /// Children choose their corner and visibility through the attached CornerDock and
    /// CornerDockState properties. SetCornerDock and SetCornerDockState both store the value and
    /// move the child.
    /// </summary>
    public class CornerDockPanel : Panel
    {
        /// <summary>
        /// Length in milliseconds of each slide. A corner change on an open child runs two slides
        /// back to back, so it takes twice this.
        /// </summary>
        private const double AnimationDuration = 500;

        /// <summary>
        /// Gap kept between a closed child and the panel edge it hides behind. For example, a
        /// 200-wide child closed at the top-left is arranged at X = -200 - 20 = -220.
        /// </summary>
        private const double ClosePositionOffset = 20;

        #region Dependency Properties

        /// <summary>
        /// Defaults to top-left. Plain PropertyMetadata carries no layout flags, so setting this
        /// value alone does not re-arrange the child; the Set methods call ArrangeElement or an
        /// animation themselves.
        /// </summary>
        public static readonly DependencyProperty CornerDockProperty =
            DependencyProperty.RegisterAttached("CornerDock",
                                                typeof(CornerDock),
                                                typeof(CornerDockPanel),
                                                new PropertyMetadata(CornerDock.TopLeftCorner));

        /// <summary>
        /// Defaults to open. As with the corner, storing the value does not move the child by
        /// itself.
        /// </summary>
        public static readonly DependencyProperty CornerDockStateProperty =
            DependencyProperty.RegisterAttached("CornerDockState",
                                                typeof(CornerDockState),
                                                typeof(CornerDockPanel),
                                                new PropertyMetadata(CornerDockState.CornerDockOpen));

        /// <summary>
        /// Holds the panel's final arrange size, copied onto every child in ArrangeOverride.
        /// ArrangeElement also runs outside a layout pass when called from the animations, and it
        /// needs this size to compute bottom and right positions.
        /// </summary>
        private static readonly DependencyProperty PanelSizeProperty =
            DependencyProperty.RegisterAttached("PanelSize",
                                                typeof(Size),
                                                typeof(CornerDockPanel),
                                                new PropertyMetadata(new Size()));

        /// <summary>
        /// Holds the translate transform used by the most recent slide on this child; the next
        /// slide adds its current X and Y to its own start offset. The default is a single
        /// TranslateTransform made once in the metadata, with zero offsets.
        /// </summary>
        private static readonly DependencyProperty TranslateOffsetProperty =
            DependencyProperty.RegisterAttached("TranslateOffset",
                                                typeof(TranslateTransform),
                                                typeof(CornerDockPanel),
                                                new PropertyMetadata(new TranslateTransform()));

        #endregion Dependency Properties

        #region CornerDock Dependency Property Accessors

        /// <summary>
        /// Reads back the attached values. A child that never had them set reports the defaults,
        /// which are top-left and open.
        /// </summary>
        public static CornerDock GetCornerDock(UIElement element)
        {
            return (CornerDock)element.GetValue(CornerDockProperty);
        }

        public static CornerDockState GetCornerDockState(UIElement element)
        {
            return (CornerDockState)element.GetValue(CornerDockStateProperty);
        }

        /// <summary>
        /// Moves the child to another corner only when the corner actually differs; an equal value
        /// leaves everything untouched even if animate is true. Without animation, the child is
        /// placed at the new corner in its current state right away. The property is written last,
        /// so helpers called here still read the old corner.
        /// </summary>
        public static void SetCornerDock(UIElement element, CornerDock newDock, bool animate)
        {
            CornerDock originalDock = GetCornerDock(element);
            CornerDockState originalState = GetCornerDockState(element);

            if (originalDock != newDock)
            {
                if (animate)
                {
                    AnimateCornerDockChange(element, originalDock, newDock);
                }
                else
                {
                    ArrangeElement(element, newDock, originalState);
                }
                // This runs after the animation has only started. As a result, the property
                // already names the new corner while the child is still sliding out of the old
                // one.
                element.SetValue(CornerDockProperty, newDock);
            }
        }

        /// <summary>
        /// Opens or closes the child only when the state actually changes. The animated branch
        /// picks the slide that matches the target state, and the plain branch places the child at
        /// once; either way the state is stored afterwards.
        /// </summary>
        public static void SetCornerDockState(UIElement element, CornerDockState newState, bool animate)
        {
            CornerDock originalDock = GetCornerDock(element);
            CornerDockState originalState = GetCornerDockState(element);

            if (originalState != newState)
            {
                if (animate)
                {
                    switch (newState)
                    {
                        case CornerDockState.CornerDockOpen:
                            AnimateCornerDockOpen(element, originalDock);
                            break;
                        case CornerDockState.CornerDockClosed:
                            AnimateCornerDockClose(element, originalDock);
                            break;
                    }
                }
                else
                {
                    ArrangeElement(element, originalDock, newState);
                }
                // Stored right after the slide starts, since the open and close slides do not
                // write this property themselves.
                element.SetValue(CornerDockStateProperty, newState);
            }
        }

        #endregion CornerDock Dependency Property Accessors

        #region Animations

        /// <summary>
        /// Moves an open child between corners in two stages. First it slides out to the old
        /// corner's hidden spot. When that storyboard completes, the child is arranged at the new
        /// corner and slides in from that corner's hidden spot. A closed child shows nothing to
        /// move, so it is only placed hidden at the new corner.
        /// </summary>
        private static void AnimateCornerDockChange(UIElement element, CornerDock oldDock, CornerDock newDock)
        {
            if (GetCornerDockState(element) == CornerDockState.CornerDockClosed)
            {
                ArrangeElement(element, newDock, CornerDockState.CornerDockClosed);
                return;
            }

            // Layout jumps to the old corner's closed position first. The translate built below
            // cancels that jump visually, so the slide starts from where the child is shown.
            ArrangeElement(element, oldDock, CornerDockState.CornerDockClosed);

            Size panelSize = (Size)element.GetValue(PanelSizeProperty);
            Size desiredSize = element.DesiredSize;

            TranslateTransform oldTranslate = (TranslateTransform)element.GetValue(TranslateOffsetProperty);
            TranslateTransform newTranslate = new TranslateTransform();
            ScaleTransform scale = new ScaleTransform();
            // Centring the mirror on half the desired size flips the child within its own box.
            // With ScaleX = -1 and width 200, x = 0 maps to 200 and x = 200 maps to 0.
            scale.CenterX = desiredSize.Width / 2;
            scale.CenterY = desiredSize.Height / 2;


            DoubleAnimation animateTo = new DoubleAnimation();
            DoubleAnimation animateY = new DoubleAnimation();
            animateTo.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
            animateY.Duration = TimeSpan.FromMilliseconds(AnimationDuration);

            // Both offsets run to zero, which leaves the child exactly at its arranged, closed
            // spot.
            animateTo.To = 0;
            animateY.To = 0;


            switch (oldDock)
            {
                case CornerDock.TopLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = 1;
                    // The start offset puts the child back at the open spot: arranged at -w-20 and
                    // shifted by +w+20, it shows at 0. The current offset of the previously stored
                    // translate is added on top.
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;

                case CornerDock.BottomLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = -1;
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    // Bottom corners flip the sign on Y. With panel height 768 and element height
                    // 100, the closed Y is 788, and the -100-20 offset shows the child at 668, its
                    // open Y.
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;

                case CornerDock.BottomRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = -1;
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;

                case CornerDock.TopRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = 1;
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;
            }

            // The scale comes before the translate, so the mirror happens around the child's own
            // centre and the translate then moves it in panel coordinates.
            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(newTranslate);

            // Replaces the plain scale that ArrangeElement just set. The group repeats the same
            // mirror, so the look does not change.
            element.RenderTransform = group;

            // Stored so the next slide on this child starts from this transform's current offset.
            element.SetValue(TranslateOffsetProperty, newTranslate);

            Storyboard.SetTarget(animateTo, newTranslate);
            Storyboard.SetTarget(animateY, newTranslate);
            Storyboard.SetTargetProperty(animateTo, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(animateY, new PropertyPath(TranslateTransform.YProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animateTo);
            storyboard.Children.Add(animateY);

            // The second stage runs only after the slide-out finishes. It captures element and
            // newDock and repeats the open slide for the new corner.
            storyboard.Completed += (sender, e) =>
                                    {
                                        // Placed at the new corner's open spot. The translate
                                        // below moves it visually back to that corner's hidden
                                        // spot, from which it animates in.
                                        ArrangeElement(element, newDock, CornerDockState.CornerDockOpen);

                                        Size pSize = (Size)element.GetValue(PanelSizeProperty);
                                        Size dSize = element.DesiredSize;

                                        TranslateTransform oTranslate = (TranslateTransform)element.GetValue(TranslateOffsetProperty);
                                        TranslateTransform nTranslate = new TranslateTransform();
                                        ScaleTransform s = new ScaleTransform();
                                        s.CenterX = dSize.Width / 2;
                                        s.CenterY = dSize.Height / 2;


                                        DoubleAnimation animTo = new DoubleAnimation();
                                        DoubleAnimation animY = new DoubleAnimation();
                                        animTo.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
                                        animY.Duration = TimeSpan.FromMilliseconds(AnimationDuration);

                                        animTo.To = 0;
                                        animY.To = 0;

                                        switch (newDock)
                                        {
                                            case CornerDock.TopLeftCorner:
                                                s.ScaleX = 1;
                                                s.ScaleY = 1;
                                                // These are the reverse of the slide-out offsets.
                                                // For a 200x100 child at the top-left, the start
                                                // offset is -220,-120, which is the closed spot.
                                                nTranslate.X = oTranslate.X - dSize.Width - ClosePositionOffset;
                                                nTranslate.Y = oTranslate.Y - dSize.Height - ClosePositionOffset;
                                                break;

                                            case CornerDock.BottomLeftCorner:
                                                s.ScaleX = 1;
                                                s.ScaleY = -1;
                                                nTranslate.X = oTranslate.X - dSize.Width - ClosePositionOffset;
                                                nTranslate.Y = oTranslate.Y + dSize.Height + ClosePositionOffset;
                                                break;

                                            case CornerDock.BottomRightCorner:
                                                s.ScaleX = -1;
                                                s.ScaleY = -1;
                                                nTranslate.X = oTranslate.X + dSize.Width + ClosePositionOffset;
                                                nTranslate.Y = oTranslate.Y + dSize.Height + ClosePositionOffset;
                                                break;

                                            case CornerDock.TopRightCorner:
                                                s.ScaleX = -1;
                                                s.ScaleY = 1;
                                                nTranslate.X = oTranslate.X + dSize.Width + ClosePositionOffset;
                                                nTranslate.Y = oTranslate.Y - dSize.Height - ClosePositionOffset;
                                                break;
                                        }

                                        TransformGroup g = new TransformGroup();
                                        g.Children.Add(s);
                                        g.Children.Add(nTranslate);

                                        element.RenderTransform = g;

                                        element.SetValue(TranslateOffsetProperty, nTranslate);

                                        Storyboard.SetTarget(animTo, nTranslate);
                                        Storyboard.SetTarget(animY, nTranslate);
                                        Storyboard.SetTargetProperty(animTo, new PropertyPath(TranslateTransform.XProperty));
                                        Storyboard.SetTargetProperty(animY, new PropertyPath(TranslateTransform.YProperty));

                                        Storyboard s1 = new Storyboard();
                                        s1.Children.Add(animTo);
                                        s1.Children.Add(animY);

                                        s1.Begin();

                                        // The state becomes open only once the slide-in has
                                        // started, about 500 ms after the original call.
                                        element.SetValue(CornerDockStateProperty, CornerDockState.CornerDockOpen);
                                    };

            storyboard.Begin();

            // Marks the child closed while it slides out. Together with the corner that
            // SetCornerDock writes next, a reader during the first stage sees the new corner in
            // the closed state.
            element.SetValue(CornerDockStateProperty, CornerDockState.CornerDockClosed);
        }

        /// <summary>
        /// Slides a hidden child into its corner. The child is arranged at the open spot and given
        /// a translate equal to the closed spot minus the open spot, and that translate animates to
        /// zero.
        /// </summary>
        private static void AnimateCornerDockOpen(UIElement element, CornerDock dock)
        {
            ArrangeElement(element, dock, CornerDockState.CornerDockOpen);

            Size panelSize = (Size)element.GetValue(PanelSizeProperty);
            Size desiredSize = element.DesiredSize;

            TranslateTransform oldTranslate = (TranslateTransform)element.GetValue(TranslateOffsetProperty);
            TranslateTransform newTranslate = new TranslateTransform();

            ScaleTransform scale = new ScaleTransform();
            scale.CenterX = desiredSize.Width/2;
            scale.CenterY = desiredSize.Height/2;

            DoubleAnimation animateTo = new DoubleAnimation();
            DoubleAnimation animateY = new DoubleAnimation();
            animateTo.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
            animateY.Duration = TimeSpan.FromMilliseconds(AnimationDuration);

            animateTo.To = 0;
            animateY.To = 0;

            switch (dock)
            {
                case CornerDock.TopLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = 1;
                    // At the top-left, open is 0,0 and closed is -w-20,-h-20, so the start offset
                    // is -w-20,-h-20. A 200x100 child therefore starts at -220,-120.
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;

                case CornerDock.BottomLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = -1;
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;

                case CornerDock.BottomRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = -1;
                    // At the bottom-right with a 1024x768 panel and a 200x100 child, open is
                    // 824,668 and closed is 1044,788, so the start offset is +220,+120.
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;

                case CornerDock.TopRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = 1;
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;
            }

            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(newTranslate);

            element.RenderTransform = group;

            element.SetValue(TranslateOffsetProperty, newTranslate);

            Storyboard.SetTarget(animateTo, newTranslate);
            Storyboard.SetTarget(animateY, newTranslate);
            Storyboard.SetTargetProperty(animateTo, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(animateY, new PropertyPath(TranslateTransform.YProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animateTo);
            storyboard.Children.Add(animateY);

            // Returns right away. The slide continues on the animation clock while the caller
            // stores the new state.
            storyboard.Begin();
        }

        /// <summary>
        /// Works as the mirror of AnimateCornerDockOpen. The child is arranged at the hidden spot,
        /// and the translate starts at open minus closed so it still shows in its corner. Animating
        /// that translate to zero slides the child out past the panel edge.
        /// </summary>
        private static void AnimateCornerDockClose(UIElement element, CornerDock dock)
        {
            ArrangeElement(element, dock, CornerDockState.CornerDockClosed);

            Size panelSize = (Size)element.GetValue(PanelSizeProperty);
            Size desiredSize = element.DesiredSize;

            TranslateTransform oldTranslate = (TranslateTransform)element.GetValue(TranslateOffsetProperty);
            TranslateTransform newTranslate = new TranslateTransform();

            ScaleTransform scale = new ScaleTransform();
            scale.CenterX = desiredSize.Width / 2;
            scale.CenterY = desiredSize.Height / 2;


            DoubleAnimation animateTo = new DoubleAnimation();
            DoubleAnimation animateY = new DoubleAnimation();
            animateTo.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
            animateY.Duration = TimeSpan.FromMilliseconds(AnimationDuration);

            animateTo.To = 0;
            animateY.To = 0;

            switch (dock)
            {
                case CornerDock.TopLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = 1;
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;

                case CornerDock.BottomLeftCorner:
                    scale.ScaleX = 1;
                    scale.ScaleY = -1;
                    newTranslate.X = oldTranslate.X + desiredSize.Width + ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;

                case CornerDock.BottomRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = -1;
                    // At the bottom-right, closed is W+20,H+20, so an offset of -w-20,-h-20 shows
                    // the child at W-w,H-h, its open spot.
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y - desiredSize.Height - ClosePositionOffset;
                    break;

                case CornerDock.TopRightCorner:
                    scale.ScaleX = -1;
                    scale.ScaleY = 1;
                    newTranslate.X = oldTranslate.X - desiredSize.Width - ClosePositionOffset;
                    newTranslate.Y = oldTranslate.Y + desiredSize.Height + ClosePositionOffset;
                    break;
            }

            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(newTranslate);

            element.RenderTransform = group;

            element.SetValue(TranslateOffsetProperty, newTranslate);

            Storyboard.SetTarget(animateTo, newTranslate);
            Storyboard.SetTarget(animateY, newTranslate);
            Storyboard.SetTargetProperty(animateTo, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(animateY, new PropertyPath(TranslateTransform.YProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animateTo);
            storyboard.Children.Add(animateY);

            storyboard.Begin();
        }

        #endregion Animations

        #region Helper Functions

        /// <summary>
        /// Places the child at once, without animation, from its desired size, the panel size
        /// stored on it, the corner and the state. Open puts the child's outer corner on the
        /// panel's corner. Closed puts the whole child outside the two edges that meet there, 20
        /// units away. It also resets RenderTransform to a plain mirror, which drops any translate
        /// group an animation left on the child.
        /// </summary>
        private static void ArrangeElement(UIElement element, CornerDock dock, CornerDockState state)
        {
            Size desiredSize = element.DesiredSize;
            Size panelSize = (Size)(element.GetValue(PanelSizeProperty));
            Point newPosition = new Point();

            // This only mirrors: ScaleX is -1 for right corners and ScaleY is -1 for bottom
            // corners, each about the child's centre.
            ScaleTransform rotation = new ScaleTransform();
            rotation.CenterX = desiredSize.Width/2;
            rotation.CenterY = desiredSize.Height/2;

            switch (dock)
            {
                case CornerDock.TopLeftCorner:
                    rotation.ScaleX = 1;
                    rotation.ScaleY = 1;
                    switch (state)
                    {
                        case CornerDockState.CornerDockOpen:
                            newPosition.X = 0;
                            newPosition.Y = 0;
                            break;

                        case CornerDockState.CornerDockClosed:
                            newPosition.X = -desiredSize.Width - ClosePositionOffset;
                            newPosition.Y = -desiredSize.Height - ClosePositionOffset;
                            break;
                    }
                    break;

                case CornerDock.BottomLeftCorner:
                    rotation.ScaleX = 1;
                    rotation.ScaleY = -1;
                    switch (state)
                    {
                        case CornerDockState.CornerDockOpen:
                            newPosition.X = 0;
                            // For an open bottom-left child, a panel height of 768 and a child
                            // height of 100 give Y = 668, so the child's bottom edge meets the
                            // panel bottom.
                            newPosition.Y = panelSize.Height - desiredSize.Height;
                            break;

                        case CornerDockState.CornerDockClosed:
                            newPosition.X = -desiredSize.Width - ClosePositionOffset;
                            // On the far side, the closed position uses the panel size, not the
                            // child size. Y = 768 + 20 = 788 starts the child 20 below the panel.
                            newPosition.Y = panelSize.Height + ClosePositionOffset;
                            break;
                    }
                    break;

                case CornerDock.BottomRightCorner:
                    rotation.ScaleX = -1;
                    rotation.ScaleY = -1;
                    switch (state)
                    {
                        case CornerDockState.CornerDockOpen:
                            newPosition.X = panelSize.Width - desiredSize.Width;
                            newPosition.Y = panelSize.Height - desiredSize.Height;
                            break;

                        case CornerDockState.CornerDockClosed:
                            newPosition.X = panelSize.Width + ClosePositionOffset;
                            newPosition.Y = panelSize.Height + ClosePositionOffset;
                            break;
                    }
                    break;

                case CornerDock.TopRightCorner:
                    rotation.ScaleX = -1;
                    rotation.ScaleY = 1;
                    switch (state)
                    {
                        case CornerDockState.CornerDockOpen:
                            newPosition.X = panelSize.Width - desiredSize.Width;
                            newPosition.Y = 0;
                            break;

                        case CornerDockState.CornerDockClosed:
                            newPosition.X = panelSize.Width + ClosePositionOffset;
                            newPosition.Y = -desiredSize.Height - ClosePositionOffset;
                            break;
                    }
                    break;
            }

            element.RenderTransform = rotation;
            // Arranges the child at its desired size and never stretches it to the panel. Before
            // the first layout pass PanelSize is still empty, so right and bottom positions work
            // out against a zero width and height.
            element.Arrange(new Rect(newPosition, desiredSize));
        }

        #endregion Helper Functions

        #region Panel Overrides

        /// <summary>
        /// Every child is measured with the whole available size so its DesiredSize is ready for
        /// ArrangeElement. The panel's own desired size comes from the base implementation, not
        /// from the children.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement element in Children)
            {
                element.Measure(availableSize);
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Records finalSize on each child before placing it, so later animations use the latest
        /// panel size, and then claims the full size. Each child goes through ArrangeElement, so
        /// every layout pass replaces the transform group of any running slide with the plain
        /// mirror.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement element in Children)
            {
                element.SetValue(PanelSizeProperty, finalSize);

                CornerDock dock = GetCornerDock(element);
                CornerDockState dockState = GetCornerDockState(element);

                ArrangeElement(element, dock, dockState);
            }

            return finalSize;
        }

        #endregion Panel Overrides

        /// <summary>
        /// Scales every CornerButton child by the same factor on both axes: the smaller of width
        /// and height, divided by 768. Other children are left alone. For 1920x1080 the factor is
        /// 1080 / 768 = 1.40625, and for 1024x768 it is 1.
        /// </summary>
        public void Resize(double width, double height)
        {
            double scaleFactor = Math.Min(width,height);
            double currentscalefactor = scaleFactor / 768;
            foreach (UIElement element in Children)
            {
                if (element is CornerButton)
                {
                    var b = element as CornerButton;
                    b.SetScaleTransform(currentscalefactor, currentscalefactor);
                }
            }
        }
    }
}
