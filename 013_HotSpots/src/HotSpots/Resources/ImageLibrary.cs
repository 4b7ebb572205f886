/*
 * Resolves URIs for images embedded in this assembly. Backgrounds prefixes "Backgrounds/", and the
 * outer helper then prefixes "Images/" before asking ResourceHelper for the assembly resource URI.
 */
using System;
using System.Reflection;
using mivaVel.Resources;

namespace HotSpots.Resources
{
    public class ImageLibrary : ImageLibraryBase
    {
        private static Uri GetResourceUri(string resourcePath)
        {
            // The simple assembly name is the part of FullName before the first comma.
            string assemblyName = Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' })[0];
            return ResourceHelper.GetAssemblyResourceUri(assemblyName, "Images/" + resourcePath);
        }

        public class Backgrounds
        {
            private static Uri GetResourceUri(string resourcePath)
            {
                return ImageLibrary.GetResourceUri("Backgrounds/" + resourcePath);
            }

            public static Uri Purple { get { return GetResourceUri(BuildAspectImage("purple")); } }
            
        }
    }
}
