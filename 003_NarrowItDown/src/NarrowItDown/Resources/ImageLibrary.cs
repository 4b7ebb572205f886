/*
 * Exposes the application's packaged images as static Uri properties, grouped into nested classes
 * by the control they belong to. Every property calls GetResourceUri on each read. That method
 * takes the simple name of the executing assembly and passes it, with the file name under an
 * "Images/" folder, to ResourceHelper.GetAssemblyResourceUri. No field holds a result, so each
 * access asks the helper again. Only the background property chooses between two files, using the
 * aspect ratio test from ImageLibraryBase.
 */
using System;
using System.Reflection;
using mivaVel.Resources;

namespace NarrowItDown.Resources
{
    class ImageLibrary : ImageLibraryBase
    {
        // -----------------------------------------------------------------

        private static Uri GetResourceUri(string resourcePath)
        {
            // Assembly.FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...",
            // so the first comma-separated piece is the simple name; "NarrowItDown, Version=..."
            // yields "NarrowItDown". Using the executing assembly ties the lookup to the assembly
            // containing this class, not to the caller's.
            string assembly = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            // Every file is looked up below "Images/", so "star_lit.png" becomes
            // "Images/star_lit.png" before the helper builds the Uri.
            return ResourceHelper.GetAssemblyResourceUri(assembly, "Images/" + resourcePath);
        }

        // -----------------------------------------------------------------

        public static Uri DropZoneSquare { get { return GetResourceUri("Drop-Zone-Square.png"); } }
        public static Uri DropZoneRounded { get { return GetResourceUri("Drop-Zone-Rounded.png"); } }
        public static Uri DropZone { get { return GetResourceUri("dropzone.png"); } }
        public static Uri CardBlackBlueSmall { get { return GetResourceUri("card_back_blue_small.png"); } }
        public static Uri DefaultIcon { get { return GetResourceUri("icon.png"); } }
        public static Uri DefaultActivityImage { get { return GetResourceUri("DefaultActivityImage.png"); } }
        public static Uri NarrowItDownBG
        {
            get
            {
                // IsStandardAspectRatio comes from ImageLibraryBase; when it returns true the 4x3
                // background is used, otherwise the default background file.
                if (IsStandardAspectRatio())
                    return GetResourceUri("Narrow_it_down_BG_4x3.png");
                return GetResourceUri("Narrow_it_down_BG.png");
            }
        }
        public static Uri AccessBlocked { get { return GetResourceUri("access_blocked.png"); } }
        public static Uri CircleMask { get { return GetResourceUri("CircleMask.png"); } }

        /// <summary>
        /// Nested classes can call the enclosing class's private GetResourceUri, so each group
        /// resolves its files exactly as the top-level properties do.
        /// </summary>
        public class Star
        {
            public static Uri Lit { get { return GetResourceUri("star_lit.png"); } }
            public static Uri Dim { get { return GetResourceUri("star_dim.png"); } }
        }

        public class TrashCan
        {
            public static Uri ClosedEnabled { get { return GetResourceUri("trash_can_normal.png"); } }
            public static Uri OpenEnabled { get { return GetResourceUri("trash_can_open_disabled.png"); } }
            public static Uri OpenDisabled2 { get { return GetResourceUri("trash_can_open_disabled2.png"); } }
            public static Uri ClosedConfirmed { get { return GetResourceUri("trash_can_frozen.png"); } }
        }

        public class Arrow
        {
            public static Uri Left { get { return GetResourceUri("ArrowLeft.png"); } }
            public static Uri Right { get { return GetResourceUri("ArrowRight.png"); } }
            public static Uri LeftDisabled { get { return GetResourceUri("ArrowLeftDisabled.png"); } }
            public static Uri RightDisabled { get { return GetResourceUri("ArrowRightDisabled.png"); } }
        }

        public class Spinner
        {
            public static Uri Background { get { return GetResourceUri("spinner_BG3.png"); } }
            public static Uri Arrow { get { return GetResourceUri("spinner_arrow3.png"); } }
            public static Uri ArrowBlur { get { return GetResourceUri("spinner_arrow3blur.png"); } }
        }

        public class CardParking
        {
            public static Uri EyesClosed { get { return ImageLibrary.GetResourceUri("eyes_closed.png"); } }
            public static Uri TurnAroundRounded { get { return GetResourceUri("Turn-Around-Rounded.png"); } }
            public static Uri TurnAroundSquare { get { return GetResourceUri("Turn-Around-Square.png"); } }
            public static Uri Eyes_Closed { get { return GetResourceUri("eyes_closed.png"); } }
            public static Uri CheckMark { get { return GetResourceUri("check_mark.png"); } }
            public static Uri QuestionMark { get { return GetResourceUri("question_mark.png"); } }
        }
    }
}
