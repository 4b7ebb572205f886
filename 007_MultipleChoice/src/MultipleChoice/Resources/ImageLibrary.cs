/*
 * Builds resource URIs for images embedded in this assembly, with each nested class adding its own
 * folder for an image group; every property builds a new Uri each time it is read.
 */
using System;
using System.Reflection;
using mivaVel.Resources;

namespace MultipleChoice.Resources
{
    public class ImageLibrary : ImageLibraryBase
    {
        private static Uri GetResourceUri(string resourcePath)
        {
            // Keeps only the simple assembly name, the text before the first comma, so "Name,
            // Version=..., Culture=..." becomes "Name".
            string assemblyFullName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];

            return ResourceHelper.GetAssemblyResourceUri(assemblyFullName, "Images/" + resourcePath);
        }

        public class Backgrounds
        {
            private static Uri GetResourceUri(string resourcePath)
            {
                return ImageLibrary.GetResourceUri("Backgrounds/" + resourcePath);
            }

			public static Uri Purple
            {
				get { return GetResourceUri(BuildAspectImage("purple")); }
            }
        }

		public class Gumdrops
		{
			private static Uri GetResourceUri(string resourcePath)
			{
				// Folder prefixes stack, so Drop1 resolves to the path Images/Gumdrops/drop1.png.
				return ImageLibrary.GetResourceUri("Gumdrops/" + resourcePath);
			}

			public static Uri Drop1
			{
				get { return GetResourceUri("drop1.png"); }
			}

			public static Uri Drop2
			{
				get { return GetResourceUri("drop2.png"); }
			}

			public static Uri Drop3
			{
				get { return GetResourceUri("drop3.png"); }
			}

			public static Uri Drop4
			{
				get { return GetResourceUri("drop4.png"); }
			}

			public static Uri Drop5
			{
				get { return GetResourceUri("drop5.png"); }
			}

			public static Uri Drop6
			{
				get { return GetResourceUri("drop6.png"); }
			}
		}
    }
}
