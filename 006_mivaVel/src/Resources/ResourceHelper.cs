using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Resources;
using System.Collections;
using System.Globalization;

using mivaVel.Table;
using mivaVel.Extensions;

namespace mivaVel.Resources
{
    /// <summary>
    /// This will create a wrapper class to ensure that the Silverlight version and the WPF version of the
    /// table framework are identical, not requiring other classes to know which framework they are running off,
    /// and not requiring the end developer to know or think about which framework they are using.
    /// </summary>
    public abstract class ResourceFrameworkBase
    {

        #region Public Methods

        public abstract Uri GetSharedResourceUri( String resourcePath );

        public abstract Uri GetLocalResourceUri( String resourcePath );

        public abstract Uri GetAssemblyResourceUri( String assembly, String resourcePath );

        public abstract void LoadImageFromResource( Uri uri, EventHandler handler );

        #endregion

    }

    /// <summary>
    /// Static facade. All Uri and image lookups go through the single m_framework instance, and
    /// compliment sound keys are collected by InitializeResources.
    /// </summary>
    public sealed class ResourceHelper
    {
        #region Compliment Constants

        private const String ComplimentSoundSuffix = "_Compliment";
        private const String IComplimentSoundSuffix = "_ICompliment";

        #endregion

        #region Member Variables

        // Framework to use for our table that will wrap all missing Silverlight functionality missing from WPF
        // This will serve as a layer of abstraction so that you can have WPF-aliased Silverlight objects on the WPF component, 
        // and thus have the majority of your components cross-platform even if they use WPF functionality that does not exist
        // in Silverlight. 
        private static ResourceFrameworkBase m_framework;

        // Canvas to display our sound on top of
        private static Canvas m_soundContainer = new Canvas();

        // In the event that we do not have access to a piece of content, this image will be displayed to the user
        private static BitmapImage m_unsupportedContentImage = null;

        #region Compliment Keys

        // English language compliment keys
        private static List<String> m_enComplimentKeys = new List<String>();

        // "International" language compliment keys
        private static List<String> m_iComplimentKeys = new List<String>();

        // All compliment keys
        private static List<String> m_allComplimentKeys = new List<String>();

        #endregion

        #endregion

        #region Static Constructors

        static ResourceHelper()
        {
            // Set in the static constructor so it is in place before any static method delegates
            // to it.
            m_framework = new ResourceFrameworkSL3();
        }

        #endregion

        #region Public Static Properties

        public static BitmapImage UnsupportedContentImage
        {
            get
            {
                // Created on first access and then reused, so every caller shares the same
                // BitmapImage.
                if ( m_unsupportedContentImage == null )
                    m_unsupportedContentImage = new BitmapImage( ImageLibrary.AccessBlocked );

                return m_unsupportedContentImage;
            }
        }

        #endregion

        #region Public Static Methods

        public static Uri GetSharedResourceUri( String resourcePath )
        {
            return m_framework.GetSharedResourceUri( resourcePath );
        }

        public static Uri GetLocalResourceUri( String resourcePath )
        {
            return m_framework.GetLocalResourceUri( resourcePath );
        }

        /// <summary>
        /// This will return an Assembly resource URI, where the "assembly" parameter will be the <EMBED> name of the specified assembly
        /// which will be compiled into the XAP file. The second section "resourcePath" is the location of the resource within
        /// that assembly
        /// 
        /// Example:
        /// 
        /// http://myserver.example/MyMainApplication.xap#/MyAssembly.dll/MyInnerResources/MyInnerImage.png
        /// 
        /// The assembly would be named "MyAssembly.dll", and the resourcePath is "MyInnerResources/MyInnerImage.png". 
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resourcePath"></param>
        /// <returns></returns>
        public static Uri GetAssemblyResourceUri( String assembly, String resourcePath )
        {
            return m_framework.GetAssemblyResourceUri( assembly, resourcePath );
        }

        /// <summary>
        /// This method should be called after Resources are loaded in App.xaml
        /// This method will initialize sound for usage across the entire assembly
        /// </summary>
        public static void InitializeResources( Panel layoutRoot )
        {
            // Create the Sound Container here
            m_soundContainer.IsHitTestVisible = false;
            // Collapsed and not hit-testable, so the container neither shows nor intercepts touch
            // while still sitting in the visual tree.
            m_soundContainer.Visibility = Visibility.Collapsed;

            // Call InitializeResources once. A second call re-adds a container that already has a
            // parent and appends every key again, which skews random picks. With a null layoutRoot
            // the keys are still collected.
            if ( layoutRoot != null )
                layoutRoot.Children.Add( m_soundContainer );

            // Collect the compliment sound keys from the sound resources
            ResourceSet resourceSet = SoundLibrary.ResourceManager.GetResourceSet( System.Globalization.CultureInfo.InvariantCulture, true, true );

            String strKey;

            foreach ( DictionaryEntry entry in resourceSet )
            {
                strKey = entry.Key.ToString();

                // Matching is by substring, not suffix. "_Compliment" is tested first, so a key
                // holding both strings goes only to the English list.
                if ( strKey.Contains( ComplimentSoundSuffix ) )
                {
                    m_enComplimentKeys.Add( strKey );
                    m_allComplimentKeys.Add( strKey );
                } 
                else if ( strKey.Contains( IComplimentSoundSuffix ) )
                {
                    m_iComplimentKeys.Add( strKey );
                    m_allComplimentKeys.Add( strKey );
                }
            }
        }

        /// <summary>
        /// This will re-register a sound with the app level sound management system
        /// This will add the sound back to the invisible canvas position above to ensure being added to the VisualTree
        /// and streamed audio properly
        /// </summary>
        /// <param name="sound"></param>
        public static void RegisterSound( MediaElement sound )
        {
            // Adds only sounds with no parent that are not already in the container, so repeated
            // calls for the same element add it once.
            if ( sound.Parent == null && m_soundContainer != null )
                if ( !m_soundContainer.Children.Contains( sound ) )
                    m_soundContainer.Children.Add( sound );
        }

        public static MediaElement GetRandomCompliment()
        {
            // Returns null when no "_ICompliment" keys were collected, including before
            // InitializeResources has run. Callers must handle null.
            if ( m_iComplimentKeys.Count <= 0 )
                return null;

            // Picks only from the international keys. Next(Count) keeps the index within 0 to
            // Count-1.
            String strResult = m_iComplimentKeys[TableManager.Random.Next( m_iComplimentKeys.Count )];

            MediaElement result = new MediaElement();
            ExtensionsSL3.SetManualPlayback( result, true );
            // The resource must be a byte array, or this cast throws.
            ExtensionsSL3.SetSource( result, (Byte[])SoundLibrary.ResourceManager.GetObject( strResult, SoundLibrary.Culture ) );

            if ( strResult.Contains( ComplimentSoundSuffix ) )
            {
                String strText = strResult.Remove( strResult.LastIndexOf( ComplimentSoundSuffix ) );
                result.Tag = strText.Replace( '_', ' ' );
            }

            // A new element has no parent, so it always joins the sound container here. Callers
            // must not add the returned element to another panel.
            RegisterSound( result );

            return result;
        }

        public static void LoadImageFromResources( Uri uri, EventHandler handler )
        {
            m_framework.LoadImageFromResource( uri, handler );
        }

        #endregion
    }
}
