/*
 * Builds URIs for the shared image resources, and the aspect ratio chooses between 4x3 and 16x9
 * variants of some images. Each nested class adds its own folder and passes the path to its
 * parent's private GetResourceUri. A request climbs that chain until ImageLibrary adds "Images/"
 * and hands the result to ResourceHelper.GetSharedResourceUri. The base class keeps one static
 * aspect ratio, taken from the screen when the type initializes and replaceable through
 * PreferredAspectRatio. It is read at each access, so a change affects only URIs requested
 * afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using mivaVel.Table;
using mivaVel.Table.Utilities;

namespace mivaVel.Resources
{
    /// <summary>
    /// This class will also initialize resource images, for easy access to non-standard
    /// image types. 
    /// </summary>
    public abstract class ImageLibraryBase
    {

        #region Member Variables

        /// <summary>
        /// Read once from the screen's ratio when the type initializes, and shared by
        /// ImageLibraryBase and every derived library because it is static.
        /// </summary>
        protected static Display.AspectRatio m_aspectRatio = Display.ScreenAspectRatio;

        #endregion

        #region Protected Methods

        protected static bool IsStandardAspectRatio()
        {
            // BuildAspectImage and Backgrounds.Green test only this check, so any ratio other than
            // Standard, Widescreen included, falls through to the 16x9 files.
            return m_aspectRatio == Display.AspectRatio.Standard;
        }

        protected static bool IsWidescreenAspectRatio()
        {
            return m_aspectRatio == Display.AspectRatio.Widescreen;
        }


        #endregion

        #region Public Static Properties

        public static Display.AspectRatio PreferredAspectRatio
        {
            get { return m_aspectRatio; }
            // The setter does not check the value, and URIs already handed out keep the file name
            // chosen when they were built.
            set { m_aspectRatio = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// This will automatically change the specified image to use the preferred aspect ratio.
        /// Before calling this class, override it and implement it as follows:
        /// 
        /// #region Member Variables 
        ///
        /// // I use myImage in this example as the base for the image name String
        /// private const String IMAGE_BASE = "myImage";
        ///
        /// #endregion
        /// 
        /// #region Public Static Properties
        ///
        /// public static Uri BackgroundImage
        /// {
        /// get { return ResourceHelper.GetResourceUri( BuildAspectImage( IMAGE_BASE ) ); }
        /// }
        /// 
        /// #endregion
        /// 
        /// 
        /// If you have alternative base names from the image, append the alternative name as the following:
        /// 
        /// get { return ResourceHelper.GetResourceUri( BuildAspectImage( IMAGE_BASE, "_hundreds" ) ); }
        /// 
        /// This would force the property to check for:
        /// 
        /// myImage_hundreds_4x3.png
        /// myImage_hundreds_16x9.png
        /// 
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        protected static String BuildAspectImage( String image )
        {
            // For "myImage", a Standard ratio gives "myImage_4x3.png" and every other ratio gives
            // "myImage_16x9.png". Only the file name is returned, so the caller still has to turn
            // it into a URI.
            if ( IsStandardAspectRatio() )
                // 4 by 3 format
                return image + "_4x3.png";
            else
                // Default to 16 by 9 format
                return image + "_16x9.png";
        }

        #endregion
    }

    public class ImageLibrary : ImageLibraryBase
    {

        #region Protected Static Methods

        /// <summary>
        /// Every nested class ends its path chain here, so "Blue_Border.png" from Borders arrives
        /// as "Borders/Blue_Border.png" and leaves as "Images/Borders/Blue_Border.png".
        /// </summary>
        private static Uri GetResourceUri( string resourcePath )
        {
            return ResourceHelper.GetSharedResourceUri( "Images/" + resourcePath );
        }

        #endregion

        #region General Images

        public static Uri CornerCloseButton
        {
            // This image has no aspect variant, so the same file serves both ratios.
            get { return GetResourceUri( "corner_close_button.png" ); }
        }

        public static Uri AccessBlocked
        {
            // ResourceHelper.UnsupportedContentImage loads this file once and caches the bitmap.
            get { return GetResourceUri( "access_blocked.png" ); }
        }

        #endregion

        public class Input
        {
            #region Protected Static Methods

            private static Uri GetResourceUri( string resourcePath )
            {
                // This yields "Images/Input/Cursor1.cur" for the single cursor below.
                return ImageLibrary.GetResourceUri( "Input/" + resourcePath );
            }

            #endregion

            #region Cursors

            public static Uri Cursor1
            {
                get { return GetResourceUri( "Cursor1.cur" ); }
            }

            #endregion
        }

        /// <summary>
        /// The Array and Count fields below are static initializers that run in textual order when
        /// the class first initializes. Array reads each named property once, so its eleven URIs
        /// are built a single time and reused, and Count then reads its length of 11.
        /// </summary>
        public class Borders
        {
            #region Protected Static Methods

            private static Uri GetResourceUri( string resourcePath )
            {
                return ImageLibrary.GetResourceUri( "Borders/" + resourcePath );
            }

            #endregion

            #region Random Colour Borders

            // Create an Array of these as well, that we can perform more efficient random lookup on
            public static Uri[] Array = new Uri[] { Blue, Golden, Green, LightBlue, LightGreen, Orange, Brown, Seafoam, Turquoise, Violet, Yellow };

            // Count property for number of resources available
            public static int Count = Array.Length;

            /// <summary>
            /// This is used to return a random colored border
            /// </summary>
            public static Uri Random
            {
                // Next(Count) returns 0 through Count - 1, so with Count at 11 the index stays
                // within the array. The same stored Uri objects are returned on each call rather
                // than new ones.
                get { return Array[TableManager.Random.Next( Count )]; }
            }

            #endregion

            #region Named Colours

            /// <summary>
            /// Each read here builds a new Uri, separate from the instance stored for this color in
            /// Array.
            /// </summary>
            public static Uri Blue
            {
                get { return GetResourceUri( "Blue_Border.png" ); }
            }

            public static Uri Golden
            {
                get { return GetResourceUri( "Goldenrod_Border.png" ); }
            }

            public static Uri Green
            {
                get { return GetResourceUri( "Green_Border.png" ); }
            }

            public static Uri LightBlue
            {
                get { return GetResourceUri( "Light_Blue_Border.png" ); }
            }

            public static Uri LightGreen
            {
                get { return GetResourceUri( "Light_Green_Border.png" ); }
            }

            public static Uri Orange
            {
                get { return GetResourceUri( "Orange_Border.png" ); }
            }

            public static Uri Brown
            {
                // The property name and the file name differ here, as they do for Golden above.
                get { return GetResourceUri( "Sandy_Brown_Border.png" ); }
            }

            public static Uri Seafoam
            {
                get { return GetResourceUri( "Seafoam_Border.png" ); }
            }

            public static Uri Turquoise
            {
                get { return GetResourceUri( "Turquoise_Border.png" ); }
            }

            public static Uri Violet
            {
                get { return GetResourceUri( "Violet_Border.png" ); }
            }

            public static Uri Yellow
            {
                get { return GetResourceUri( "Yellow_Border.png" ); }
            }
            #endregion
        }

        /// <summary>
        /// Adds "Controls/" and serves only as the parent for the two nested control folders; it
        /// has no images of its own.
        /// </summary>
        public class Controls
        {
            #region Protected Static Methods

            private static Uri GetResourceUri( string resourcePath )
            {
                return ImageLibrary.GetResourceUri( "Controls/" + resourcePath );
            }

            #endregion

            public class RoundImageButton
            {
                #region Protected Static Methods

                private static Uri GetResourceUri( string resourcePath )
                {
                    // Two hops turn "colour_mask.png" into
                    // "Images/Controls/RoundImageButton/colour_mask.png".
                    return ImageLibrary.Controls.GetResourceUri( "RoundImageButton/" + resourcePath );
                }

                #endregion

                #region Public Static Properties

                public static Uri Mask
                {
                    get { return GetResourceUri( "colour_mask.png" ); }
                }

                /// <summary>
                /// Each image here has a companion with the same name plus a "_down" suffix.
                /// </summary>
                public static Uri MaskDown
                {
                    get { return GetResourceUri( "colour_mask_down.png" ); }
                }


                public static Uri GlassOverlay
                {
                    get { return GetResourceUri( "glass_overlay.png" ); }
                }

                public static Uri GlassOverlayDown
                {
                    get { return GetResourceUri( "glass_overlay_down.png" ); }
                }


                public static Uri OuterGlow
                {
                    get { return GetResourceUri( "outer_glow.png" ); }
                }

                public static Uri OuterGlowDown
                {
                    get { return GetResourceUri( "outer_glow_down.png" ); }
                }

                #endregion

            }

            public class Toolbar
            {
                #region Protected Static Methods

                private static Uri GetResourceUri( string resourcePath )
                {
                    // Uses the same two-hop chain as RoundImageButton, through the "Toolbar/"
                    // folder.
                    return ImageLibrary.Controls.GetResourceUri( "Toolbar/" + resourcePath );
                }

                #endregion

                #region Public Static Properties

                public static Uri Background
                {
                    get { return GetResourceUri( "toolbar_background.png" ); }
                }

                public static Uri Cap
                {
                    get { return GetResourceUri( "toolbar_cap.png" ); }
                }

                public static Uri FullscreenIcon
                {
                    get { return GetResourceUri( "toolbar_fullscreen.png" ); }
                }

                public static Uri NormalIcon
                {
                    get { return GetResourceUri( "toolbar_normal_screen.png" ); }
                }

                public static Uri LeftArrow
                {
                    get { return GetResourceUri( "toolbar_left_arrow.png" ); }
                }

                public static Uri RightArrow
                {
                    get { return GetResourceUri( "toolbar_right_arrow.png" ); }
                }

                #endregion
            }
        }

        /// <summary>
        /// Holds an image that is stored in both aspect variants.
        /// </summary>
        public class Backgrounds
        {
            #region Protected Static Methods

            private static Uri GetResourceUri( string resourcePath )
            {
                return ImageLibrary.GetResourceUri( "Backgrounds/" + resourcePath );
            }

            #endregion

            public static Uri Green
            {
                get
                {
                    // Makes the same choice as BuildAspectImage, written out with full names: a
                    // Standard ratio picks "green_4x3.png" and anything else picks
                    // "green_16x9.png". The ratio is read at each access.
                    if ( ImageLibraryBase.IsStandardAspectRatio() )
                        return GetResourceUri( "green_4x3.png" );
                    else
                        return GetResourceUri( "green_16x9.png" );
                }
            }
        }

        public class Preview
        {
            #region Protected Static Methods

            private static Uri GetResourceUri( string resourcePath )
            {
                // Adds "Preview/", giving paths such as "Images/Preview/230_stretch_off.png".
                return ImageLibrary.GetResourceUri( "Preview/" + resourcePath );
            }

            #endregion

            #region 230i

            public static Uri StretchIcon230i
            {
                get { return GetResourceUri( "230_stretch_off.png" ); }
            }

            public static Uri ScaleIcon230i
            {
                get { return GetResourceUri( "230_scale_off.png" ); }
            }

            #endregion

            #region 442i

            public static Uri StretchIcon442i
            {
                // Each stretch icon has a scale icon beside it in the same region, and both use
                // the "_off" file names.
                get { return GetResourceUri( "442_stretch_off.png" ); }
            }

            public static Uri ScaleIcon442i
            {
                get { return GetResourceUri( "442_scale_off.png" ); }
            }

            #endregion

        }
    }
}
