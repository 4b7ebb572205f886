/*
 * Builds resource URIs for images embedded in this assembly under its Images folder.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Resources;
using mivaVel.Resources;
using System.Reflection;

namespace Media.Resources
{
    public class ImageLibrary : ImageLibraryBase
    {
        static Uri GetResourceUri(string resourcePath)
        {
            // Takes the part of the full assembly name before its first comma, which is the short
            // name.
            string assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            return ResourceHelper.GetAssemblyResourceUri(assemblyName, "Images/" + resourcePath);
        }

        public static Uri VideoIcon
        {
            get { return GetResourceUri("video_icon.png"); }
        }
    }
}
