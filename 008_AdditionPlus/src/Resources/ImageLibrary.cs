/*
 * Builds pack URIs for images embedded in this assembly under Images/, with nested classes adding
 * their own subfolder.
 */
using System;
using System.Reflection;

using mivaVel.Resources;
using mivaVel.Denominations.Resources;

namespace AdditionPlus.Resources
{
    public class ImageLibrary : ImageLibraryBase
    {
        private static Uri GetResourceUri(string resourcePath)
        {
            // The short assembly name is the text before the first comma of the full name, e.g.
            // "Name, Version=…, Culture=…" gives "Name".
            string applicationName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            return ResourceHelper.GetAssemblyResourceUri(applicationName, "Images/" + resourcePath);
        }

        public class Backgrounds
        {
            private static Uri GetResourceUri(string resourcePath)
            {
                return ImageLibrary.GetResourceUri("Backgrounds/" + resourcePath);
            }

            public static Uri Black
            {
                get
                {
                    // Resolves under Images/Backgrounds/ in this assembly.
                    return GetResourceUri(BuildAspectImage("black"));
                }
            }
        }
    }
}
