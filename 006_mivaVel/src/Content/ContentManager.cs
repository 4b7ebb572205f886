using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Threading;

namespace mivaVel.Content
{
    public sealed class ContentManager
    {
        #region ImageArrayLoader (Subclass)

        /// <summary>
        /// Loads a batch of images in parallel and fires Completed once, after every file has
        /// reported back. Images keeps the order of the names passed in.
        /// </summary>
        public class ImageArrayLoader
        {
            private string[] m_FNames;
            private BitmapImage[] m_Images;
            private Dictionary<string, BitmapImage> mLoadedContent;
            public delegate void ImagesLoadedHandler(object sender, EventArgs e);
            public event ImagesLoadedHandler Completed;

            private volatile int m_ImagesToLoad;

            public BitmapImage[] Images
            {
                get
                {
                    return m_Images;
                }
            }

            /// <summary>
            /// The array of results is sized here, so Images is never null but holds nulls until
            /// Completed fires.
            /// </summary>
            public ImageArrayLoader(string[] fnames)
            {
                m_FNames = fnames;
                m_Images = new BitmapImage[m_FNames.Length];
            }

            public void Go()
            {
                // The counter is set before any load starts, so a load that reports back at once
                // cannot push it to zero early. With an empty array it starts at zero and no
                // callback ever runs, so Completed never fires.
                m_ImagesToLoad = m_FNames.Length;

                mLoadedContent = new Dictionary<string, BitmapImage>();

                // Start each of our images on loading
                foreach (string m_FName in m_FNames)
                {
                    // Each file gets its own ContentManager so the Loaded callbacks of different
                    // files stay separate.
                    var cmi = new ContentManager();
                    cmi.Loaded += singleImage_Loaded;
                    cmi.LoadImage(m_FName);
                }
            }

            /// <summary>
            /// Runs once per file. The counter falls on every callback, including ones with an
            /// empty file name or a null image, so a failed image still lets the batch complete.
            /// </summary>
            void singleImage_Loaded(object sender, ContentEventArgs e)
            {
                var imageLoaded = e.Content as BitmapImage;
                int i;

                // lock mLoadedContent
                lock (mLoadedContent)
                {
                    // A repeated file name is stored once. Every slot with that name then gets the
                    // same image object.
                    if (!string.IsNullOrEmpty(e.ContentFileName) && !mLoadedContent.ContainsKey(e.ContentFileName))
                    {
                        mLoadedContent.Add(e.ContentFileName, imageLoaded);
                    }
                }

                // The decrement is atomic and the zero test uses its result, so only one callback
                // sees zero. Only the dictionary is locked.
                int remaining = Interlocked.Decrement(ref m_ImagesToLoad);
                // If nothing is subscribed when the last image arrives, the slots are not filled
                // and the batch never completes later.
                if (remaining == 0 && Completed != null)
                {
                    for (i = 0; i < m_FNames.Length; i++)
                    {
                        // An empty name, or one that never loaded, leaves a null in its slot, so
                        // callers must check each entry.
                        if (!string.IsNullOrEmpty(m_FNames[i]) && mLoadedContent.ContainsKey(m_FNames[i]))
                        {
                            m_Images[i] = mLoadedContent[m_FNames[i]];
                        }
                        else
                        {
                            m_Images[i] = null;
                        }
                    }

                    // Passes on the arguments of the last file to finish, not a summary of the
                    // whole batch.
                    Completed(this, e);
                }
            }

        }
        #endregion

        #region Fields (4) 

        private ContentFrameworkBase m_framework;

        /// <summary>
        /// Occurs when the framework successfully loads content.
        /// </summary>
        public event ContentEventHandler Loaded;


        /// <summary>
        /// Occurs when the framework successfully saves content.
        /// </summary>
        public event ContentEventHandler Saved;


        /// <summary>
        /// Occurs when the framework is loading content.
        /// </summary>
        public event ContentProgressEventHandler LoadingProgressChanged;

        /// <summary>
        /// Occurs when the framework is saving content.
        /// </summary>
        public event ContentProgressEventHandler SavingProgressChanged;

        #endregion Fields 

        #region Methods (14) 


        /// <summary>
        /// Occurs when the framework successfully loads content.
        /// </summary>
        private void OnLoaded(ContentEventArgs e)
        {
            if (Loaded != null)
            {
                Loaded(this, e);
            }
        }

        /// <summary>
        /// Occurs when the framework successfully saves content.
        /// </summary>
        private void OnSaved(ContentEventArgs e)
        {
            if (Saved != null)
            {
                Saved(this, e);
            }
        }

        private void OnLoadingProgressChanged(ContentProgressEventArgs e)
        {
            if (LoadingProgressChanged != null)
            {
                LoadingProgressChanged(this, e);
            }
        }

        private void OnSavingProgressChanged(ContentProgressEventArgs e)
        {
            if (SavingProgressChanged != null)
            {
                SavingProgressChanged(this, e);
            }
        }


        /// <summary>
        /// A ContentManager Object that handles the loading of content and serialization.
        /// </summary>
        public ContentManager()
        {
            // Every manager is tied to the SL3 framework. The four subscriptions below forward its
            // events as this object's own.
            m_framework = new ContentFrameworkSL3();

            m_framework.Loaded += ContentFramework_Loaded;
            m_framework.Saved += ContentFramework_Saved;
            m_framework.LoadingProgressChanged += ContentFramework_LoadingProgressChanged;
            m_framework.SavingProgressChanged += ContentFramework_SavingProgressChanged;
        }

        /// <summary>
        /// Loads an image with a specified filename.
        /// </summary>
        /// <param name="fileName">
        /// The filename can only be for an online URI resource.
        /// </param>
        public bool LoadImage(string fileName)
        {
            return m_framework.LoadImage(fileName);
        }

        /// <summary>
        /// Loads a sound with a specified path and filename.
        /// </summary>
        /// <param name="fileName">
        /// The filename argument can be either a simple filename or a relative uri path.
        /// </param>
        public bool LoadSound(string fileName)
        {
            return m_framework.LoadSound(fileName);
        }

        /// <summary>
        /// Plays the sound specified.
        /// </summary>
        /// <param name="fileName">
        /// A simple filename, or a path relative to the library assembly.
        /// </param>
        /// <param name="callback">
        /// When sound playing is ended.
        /// </param>
        public void PlaySound(string fileName, MediaElement audioPlayer, Action callback)
        {
            m_framework.PlaySound(fileName, audioPlayer, callback);
        }

        /// <summary>
        /// Stops a sound immediately.
        /// </summary>
        public void StopSound(MediaElement audioPlayer)
        {
            m_framework.StopSound(audioPlayer);
        }

        /// <summary>
        /// Loads a video with a specified simple filename.
        /// </summary>
        public bool LoadVideo(string fileName)
        {
            return m_framework.LoadVideo(fileName);
        }

        /// <summary>
        /// Loads an xml document specified by path.
        /// </summary>
        /// <param name="fileName">
        /// Where to find the xml document with path relative to executable assembly.
        /// </param>
        /// <remarks>
        /// If your xml document contains localized resources, it will be down to you to load in appropriate
        /// localization information. If a sub-directory corresponding to an RFC 3066-valid culture specifier
        /// is found, the Language property of the LoadingProgressChanged Event is set, and you can load
        /// that xml configuration to overwrite the default config information.
        /// </remarks>
        public bool LoadXml(string fileName)
        {
            return m_framework.LoadXml(fileName);
        }

        /// <summary>
        /// Loads a text document specified by path.
        /// </summary>
        /// <param name="fileName">
        /// Where to find the text document with path relative to executable assembly.
        /// </param>
        /// <remarks>
        /// If your text document contains localized resources, it will be down to you to load in appropriate
        /// localization information. If a sub-directory corresponding to an RFC 3066-valid culture specifier
        /// is found, the Language property of the LoadingProgressChanged Event is set, and you can load
        /// that text configuration to overwrite the default config information.
        /// </remarks>
        public bool LoadText(string fileName)
        {
            return m_framework.LoadText(fileName);
        }

        /// <summary>
        /// Gets the target folder for the app.
        /// </summary>
        public string GetContentFolderForApp()
        {
            return m_framework.GetContentFolderForApp();
        }

        /// <summary>
        /// Occurs when the framework successfully loads content.
        /// </summary>
        private void ContentFramework_Loaded(object sender, ContentEventArgs e)
        {
            // The null check here and in the other forwarders repeats the one in the On...
            // methods. Without a subscriber the event is simply dropped.
            if (Loaded != null) OnLoaded(e);
        }

        /// <summary>
        /// Occurs when the framework successfully saves content.
        /// </summary>
        private void ContentFramework_Saved(object sender, ContentEventArgs e)
        {
            if (Saved != null) OnSaved(e);
        }

        /// <summary>
        /// Occurs when the loading progress changes.
        /// </summary>
        private void ContentFramework_LoadingProgressChanged(object sender, ContentProgressEventArgs e)
        {
            if (LoadingProgressChanged != null) OnLoadingProgressChanged(e);
        }

        /// <summary>  
        /// Occurs when the saving progress changes.
        /// </summary>
        private void ContentFramework_SavingProgressChanged(object sender, ContentProgressEventArgs e)
        {
            if (SavingProgressChanged != null) OnSavingProgressChanged(e);
        }

        /// <summary>
        /// Deserializes a document parameter to a type parameter
        /// </summary>
        /// <param name="type">The type of document, example (typeof(MyType)).</param>
        /// <param name="fileName">The name of the file to parse into type</param>
        public void Deserialize(Type type, string fileName)
        {
            m_framework.Deserialize(type, fileName);
        }

        /// <summary>
        /// Returns a double object from a string value.
        /// </summary>
        public static double ToDouble(string value)
        {
            // Uses invariant culture, so "1.5" always parses with a dot and never with a locale
            // comma. Bad input throws FormatException and null throws ArgumentNullException;
            // neither is caught.
            return double.Parse(value,
                        NumberStyles.AllowLeadingSign |
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Returns a DateTime object from a string value.
        /// </summary>
        public static DateTime ToDateTime(string value)
        {
            // The format needs the literal "GMT", a two-digit signed hour offset and a literal
            // "00" for the minutes. For example, "Tue Mar 2 14:05:09 GMT+0100 2010" parses with a
            // +01 offset. The day name must match the date, and any other shape throws.
            return DateTime.ParseExact(value, "ddd MMM d HH:mm:ss \"GMT\"zz\"00\" yyyy",
        CultureInfo.InvariantCulture);
        }

        #endregion Methods 
    }

}
