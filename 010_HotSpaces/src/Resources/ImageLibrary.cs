/*
 * Builds resource URIs for images embedded in this assembly. The outer helper takes the assembly's
 * simple name (the text before the first comma of its full name) and prefixes Images/. Backgrounds
 * adds Backgrounds/ before passing the path to it.
 */
using System;
using System.Reflection;
using mivaVel.Resources;

namespace HotSpaces.Resources
{
    public class ImageLibrary : ImageLibraryBase
    {
        private static Uri GetResourceUri( string resourcePath )
        {
            string assemblyName = Assembly.GetExecutingAssembly().FullName.Split( ',' )[ 0 ];
            return ResourceHelper.GetAssemblyResourceUri( assemblyName, "Images/" + resourcePath );
        }
        
        public class Backgrounds
        {
            private static Uri GetResourceUri( string resourcePath )
            {
                return ImageLibrary.GetResourceUri( "Backgrounds/" + resourcePath );
            }

            public static Uri Purple
            {
                get { return GetResourceUri( BuildAspectImage( "purple" ) ); }
            }
        }
    }
}
