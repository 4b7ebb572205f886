/*
 * Extension methods for Silverlight elements: raising a RoutedEventArgsEx, translating a point
 * between elements, setting a MediaElement source from bytes, and rendering an element into a
 * WriteableBitmap. They also provide approximate overlap tests between sibling elements and checks
 * on a MediaElement's playback state. Intersects builds on TranslatePoint and on hit testing
 * through VisualTreeHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrataLio.Windows.Eventing;
using mivaVel.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;

namespace mivaVel.Extensions
{
    public static class ExtensionsSL3
    {
        /// <summary>
        /// Spacing in pixels between sample points, used by the Intersects overloads that take no
        /// accuracy.
        /// </summary>
        private const int DefaultIntersectPixelAccuracy = 32;

        /// <summary>
        /// Forwards to RaiseEventEx from the eventing library.
        /// </summary>
        public static void RaiseEvent(this UIElement element, RoutedEventArgsEx e)
        {
            element.RaiseEventEx(e);
        }

        /// <summary>
        /// Converts a point in this element's coordinates into relativeTo's coordinates through
        /// TransformToVisual.
        /// </summary>
        public static Point TranslatePoint(this UIElement element, Point point, UIElement relativeTo)
        {
            GeneralTransform transform = element.TransformToVisual(relativeTo);
            return transform.Transform(point);
        }

        /// <summary>
        /// Wraps the bytes in a new MemoryStream, which the player then reads as its source.
        /// </summary>
        public static void SetSource(this MediaElement mediaElement, byte[] streamSource)
        {
            mediaElement.SetSource(new MemoryStream(streamSource));
        }

        public static void SetSource(this MediaElement mediaElement, byte[] streamSource, string fileSuffix)
        {
            // fileSuffix is ignored here
            mediaElement.SetSource(streamSource);
        }

        /// <summary>
        /// Passing true turns AutoPlay off; passing false turns it on.
        /// </summary>
        public static void SetManualPlayback(this MediaElement mediaElement, bool manualPlayback)
        {
            mediaElement.AutoPlay = !manualPlayback;
        }

        /// <summary>
        /// The bitmap is sized from GetProbableWidth and GetProbableHeight, truncated to whole
        /// pixels. An empty TranslateTransform renders the element at the bitmap's origin, and
        /// Invalidate makes the rendered pixels appear in the bitmap.
        /// </summary>
        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement)
        {
            WriteableBitmap RenderedImage = new WriteableBitmap(
                    (int)frameworkElement.GetProbableWidth(), (int)frameworkElement.GetProbableHeight());

            RenderedImage.Render(frameworkElement, new TranslateTransform());

            RenderedImage.Invalidate();
            return RenderedImage;
        }

        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement, int width, int height)
        {
            WriteableBitmap RenderedImage = new WriteableBitmap(width, height);

            RenderedImage.Render(frameworkElement, new TranslateTransform());

            RenderedImage.Invalidate();
            return RenderedImage;
        }

        /// <summary>
        /// The given transform places the element inside a bitmap of the given size; a
        /// TranslateTransform with X = -50, for example, renders starting 50 pixels into the
        /// element.
        /// </summary>
        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement, int width, int height, Transform transform)
        {
            WriteableBitmap RenderedImage = new WriteableBitmap(width, height);

            RenderedImage.Render(frameworkElement, transform);

            RenderedImage.Invalidate();
            return RenderedImage;
        }

        /// <summary>
        /// A zero area ratio means any single shared sample point counts as an overlap.
        /// </summary>
        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement)
        {
            return Intersects(thisFrameworkElement, otherFrameworkElement, 0.0, DefaultIntersectPixelAccuracy);
        }

        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement, double areaRatio)
        {
            return Intersects(thisFrameworkElement, otherFrameworkElement, areaRatio, DefaultIntersectPixelAccuracy);
        }

        /// <summary>
        /// Elements with different or missing parents never intersect. Both bounding rects are
        /// mapped into the shared parent, and if they do not overlap the result is false. Otherwise
        /// a grid of points, pixelAccuracy apart, is hit tested over the smaller rect, and a point
        /// counts when both elements are under it. With a zero areaRatio the first such point
        /// returns true; otherwise each counted point stands for pixelAccuracy squared square
        /// pixels.
        /// </summary>
        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement, double areaRatio, int pixelAccuracy)
        {
            UIElement thisParent = thisFrameworkElement.Parent as UIElement;
            UIElement otherParent = otherFrameworkElement.Parent as UIElement;

            if (thisParent == null || otherParent == null || thisParent != otherParent)
            {
                return false;
            }

            GeneralTransform thisTransform = thisFrameworkElement.TransformToVisual(thisParent);
            GeneralTransform otherTransform = otherFrameworkElement.TransformToVisual(otherParent);

            // NOTE: Probably dangerous to use TransformBounds, could result in inaccurate results
            Rect thisRect = thisTransform.TransformBounds(thisFrameworkElement.GetBoundingRect());
            Rect otherRect = otherTransform.TransformBounds(otherFrameworkElement.GetBoundingRect());
            Rect intersectedRect = thisRect;
            intersectedRect.Intersect(otherRect);

            if (Rect.Empty == intersectedRect)
            {
                // No intersect
                return false;
            }

            Rect smallerRect;

            if (thisRect.Width * thisRect.Height < otherRect.Width * otherRect.Height)
            {
                smallerRect = thisRect;
            }
            else
            {
                smallerRect = otherRect;
            }

            // Counted hits are later compared against this element's area, not the smaller rect's.
            int areaIntersectedTimes = 0;
            Point hitPoint = new Point();
            // Slow! Shouldn't loop it...
            for (int x = (int)smallerRect.X; x < (int)(smallerRect.X + smallerRect.Width); x += pixelAccuracy)
            {
                for (int y = (int)smallerRect.Y; y < (int)(smallerRect.Y + smallerRect.Height); y += pixelAccuracy)
                {
                    hitPoint.X = x;
                    hitPoint.Y = y;
                    // FindElementsInHostCoordinates expects host coordinates, so each sample point
                    // is first mapped from the parent to the root visual.
                    hitPoint = TranslatePoint(thisParent, hitPoint, Application.Current.RootVisual);
                    List<UIElement> hitElements = 
                                VisualTreeHelper.FindElementsInHostCoordinates(hitPoint, thisParent) as List<UIElement>;
                    if (hitElements.Contains(thisFrameworkElement) && hitElements.Contains(otherFrameworkElement))
                    {
                        if (areaRatio == 0.0)
                        {
                            // Don't need to track the exactly area
                            return true;
                        }
                        else
                        {
                            areaIntersectedTimes++;
                        }
                    }
                }
            }

            if (areaRatio != 0.0)
            {
                double sourceArea = thisFrameworkElement.GetProbableWidth() * thisFrameworkElement.GetProbableHeight();

                // Example: 3 hits at accuracy 32 give 3 × 32 × 32 = 3072 square pixels. For a 100
                // × 100 element that is a ratio of 0.3072, which meets an areaRatio of 0.3 but not
                // 0.35.
                double ratio = (areaIntersectedTimes * pixelAccuracy * pixelAccuracy) / sourceArea;

                if (ratio >= areaRatio)
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// True when any element in this element's subtree lies under point, which is given in host
        /// coordinates.
        /// </summary>
        public static bool IntersectsPoint(this FrameworkElement thisFrameworkElement, FrameworkElement root, Point point)
        {
            List<UIElement> hits = new List<UIElement>(VisualTreeHelper.FindElementsInHostCoordinates(point, thisFrameworkElement));
            return hits.Count > 0;
        }

        #region MediaElement
        /// <summary>
        /// These compare CurrentState only, so states such as Buffering or Opening make all three
        /// return false.
        /// </summary>
        public static bool IsPlaying(this MediaElement mediaElement)
        {
            return mediaElement.CurrentState == MediaElementState.Playing;
        }

        public static bool IsStopped(this MediaElement mediaElement)
        {
            return mediaElement.CurrentState == MediaElementState.Stopped;    
        }

        public static bool IsPaused(this MediaElement mediaElement)
        {
            return mediaElement.CurrentState == MediaElementState.Paused;
        }
        #endregion
    }
}
