/*
 * Table services for a Silverlight host, where content is served over HTTP from a localhost plugin
 * folder. The folder URI is built once from the host port and the application's type name, then
 * cached. Localized files are found by LocateLocalizedFile. It first checks a cache of earlier
 * results; if the file is not cached, a PathSearch probes the full, short and default locale paths
 * in turn with WebClient, records the result and calls back. Localized audio and strings reuse
 * this lookup, then download the file again to play or parse it. Wave audio is wrapped in
 * WaveMediaStreamSource, and its streams are disposed when playback ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using System.Threading;
using System.Windows.Controls;

using System.Net;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using System.Globalization;

namespace mivaVel.Table
{
    internal sealed class TableFrameworkSL3 : TableFrameworkBase
    {
        /// <summary>
        /// Used when the host URI reports no port, which is -1.
        /// </summary>
        public static int DefaultPort { get { return 12389; } }

        /// <summary>
        /// Built on the first call to GetExecutableFolder and reused on every later call.
        /// </summary>
        private string m_loadURI;

        /// <summary>
        /// The application's folder on the table server, ending in a separator.
        /// </summary>
        public override string ContentDirectory
        {
            get { return GetExecutableFolder() + "/"; }
        }
        public override double TapRadius
        {
            get
            {
                // Standard aspect screens use a radius of 10, and every other ratio uses 15.
                if (mivaVel.Table.Utilities.Display.ScreenAspectRatio == mivaVel.Table.Utilities.Display.AspectRatio.Standard )
                {
                    return 10;
                }

                return 15;
            }
        }

        /// <summary>
        /// Defaults to 3.
        /// </summary>
        private int m_iTotalLearners = 3;
        public override int TotalLearners  
        { 
            get { return m_iTotalLearners; }  
            set { m_iTotalLearners = value; } 
        }

        private TableManager.DisplayType m_displayType = TableManager.DisplayType.Scale;

        public override TableManager.DisplayType StretchOrScale
        {
            get { return m_displayType; }
            set { m_displayType = value;  }
        }

        public override string TableLocale
        {
            get
            {
                // Reading returns the name of the thread's current culture, while writing changes
                // only the thread's UI culture; an unknown culture name makes the CultureInfo
                // constructor throw.
                return Thread.CurrentThread.CurrentCulture.Name;
            }

            set
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(value);
            }
        }

        public override bool IsFullScreen
        {
            get
            {
                return Application.Current.Host.Content.IsFullScreen;
            }
            set
            {
                Application.Current.Host.Content.IsFullScreen = value;
            }
        }

        /// <summary>
        /// Handlers are added to and removed from the host content's own event, so removal needs
        /// the same delegate instance that was added.
        /// </summary>
        public override event EventHandler FullScreenChanged
        {
            add
            {
                Application.Current.Host.Content.FullScreenChanged += value;
            }
            remove
            {
                Application.Current.Host.Content.FullScreenChanged -= value;
            }
        }


        public override void Close()
        {
        }
        
        protected override string GetExecutableFolder()
        {
            if (m_loadURI == null)
            {
                int port = Application.Current.Host.Source.Port;
                if (port == -1)
                {
                    port = DefaultPort;
                }
                string hostURI = "http://localhost:" + port.ToString() + "/Plugins";

                string currentAssemblyAsString = Application.Current.ToString();
                // The application's type name must contain a dot; without one, LastIndexOf returns
                // -1 and Substring throws.
                string currentAssembly = currentAssemblyAsString.Substring(0, currentAssemblyAsString.LastIndexOf('.'));
                string assemblyDir = null;
                // A Preview suffix is stripped, so an AbcPreview application loads from the Abc
                // folder.
                if (currentAssembly.EndsWith("Preview"))
                {
                    assemblyDir = currentAssembly.Substring(0, currentAssembly.Length - "Preview".Length);
                }
                else
                {
                    assemblyDir = currentAssembly;
                }
                m_loadURI = hostURI + "/" + assemblyDir;
            }

            return m_loadURI;
        }


        public override void PlayLocalizedAudio(MediaElement mediaElement, string filename)
        {
            // Playback starts asynchronously once a locale path holding the file is found, and
            // never starts if none has it.
            LocateLocalizedFile(filename, LoadLocalizedAudio, mediaElement);
        }

        /// <summary>
        /// Bundles the player and the resolved path so both reach PlayLoadedAudio through the
        /// WebClient user state.
        /// </summary>
        private class PlayLocalizedAudioData
        {
            public MediaElement mediaElement;
            public string Filename;
        }

        private void LoadLocalizedAudio(string filename, object UserData)
        {
            PlayLocalizedAudioData PlayLocalizedAudioUserData = new PlayLocalizedAudioData();
            PlayLocalizedAudioUserData.mediaElement = UserData as MediaElement;
            PlayLocalizedAudioUserData.Filename = filename;
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(PlayLoadedAudio);
            // The ticks query string makes each request URI distinct, so a cached copy is not
            // returned in place of the server's file.
            webClient.OpenReadAsync(new Uri(filename + "?t=" + DateTime.Now.Ticks.ToString()), PlayLocalizedAudioUserData);
        }

        private void PlayLoadedAudio(object sender, OpenReadCompletedEventArgs e)
        {
            PlayLocalizedAudioData UserData = (PlayLocalizedAudioData)e.UserState;
            // A failed or cancelled download is dropped without playing anything.
            if (!e.Cancelled && e.Error == null)
            {
                StreamsCleanupData cleanUp = new StreamsCleanupData();
                Stream stream = e.Result;
                // Add inserts at the front, so Cleanup disposes items in reverse order: the wave
                // source first, then the stream under it.
                cleanUp.Add(stream);
                
                string filename = UserData.Filename;
                MediaElement soundPlayer = UserData.mediaElement;
                // clip.WAV matches .wav without regard to case and is wrapped in a wave source;
                // clip.mp3, or a name without a dot, goes straight to SetSource.
                if (filename.Contains("."))
                {
                    String extension = filename.Substring(filename.LastIndexOf('.'));
                    if (String.Compare(extension, ".wav", StringComparison.OrdinalIgnoreCase ) == 0)
                    {
                        WaveMSS.WaveMediaStreamSource mss = new WaveMSS.WaveMediaStreamSource(stream);
                        soundPlayer.SetSource(mss);
                        cleanUp.Add(mss);
                    }
                    else
                    {
                        soundPlayer.SetSource(stream);
                    }
                }
                else
                {
                    soundPlayer.SetSource(stream);
                }
                // The stream is disposed only when playback ends; the handler removes itself, so a
                // reused player does not gather one handler per play.
                RoutedEventHandler ended = null;
                ended = delegate(object obj, RoutedEventArgs eargs) { soundPlayer.MediaEnded -= ended; cleanUp.Cleanup(); };
                soundPlayer.MediaEnded += ended;
            }
        }

        private delegate void LocalizedFileFoundHandler(string filename, object UserData);

        /// <summary>
        /// A cache hit calls back at once, while a cached empty string marks the file as missing
        /// and no callback follows. A miss starts an asynchronous search, so the callback comes
        /// later, or never if every path fails.
        /// </summary>
        private void LocateLocalizedFile(string filename, LocalizedFileFoundHandler localizedFileFound, object UserData)
        {
            string fullPath = null;
            if (m_LocalizedFilesHints.TryGetValue(filename, out fullPath))
            {
                if (fullPath != String.Empty)
                {
                    localizedFileFound(fullPath, UserData);
                }
            }
            else
            {
                // BuildLocalePaths runs before each uncached search, ahead of reading the three
                // locale path properties.
                BuildLocalePaths();

                // The paths are tried in this order, from the full locale to the default.
                PathSearch search = new PathSearch()
                {
                    Path = new string[] { FullLocalePath, ShortLocalePath, DefaultLocalePath },
                    FileDictionary = m_LocalizedFilesHints,
                    localizedFileFound = localizedFileFound,
                    UserData = UserData,
                };
                search.Search(filename);
            }
        }

        /// <summary>
        /// Collects disposables so they can all be released together when playback ends.
        /// </summary>
        internal class StreamsCleanupData
        {
            List<IDisposable> list;
            public StreamsCleanupData() { list = new List<IDisposable>(); }
            public void Add(IDisposable item) { list.Insert(0, item); }
            public void Cleanup() {
                foreach (IDisposable item in list)
                {
                    item.Dispose();
                }
                // Clearing the list makes a second Cleanup call do nothing.
                list.Clear();
            }
        }

        /// <summary>
        /// Performs one lookup with a single WebClient. Each probe starts from the completion
        /// handler of the one before, so only one request is in flight at a time.
        /// </summary>
        private class PathSearch
        {
            private String[] mPath;
            public String[] Path { set { mPath = value; } }

            private Dictionary<string, string> mFileDictionary;
            public Dictionary<string, string>FileDictionary { set { mFileDictionary = value; } }

            public LocalizedFileFoundHandler localizedFileFound;
            private object mUserData;
            public object UserData { set { mUserData = value; } }

            private string mFilename;
            private string mFullPath;
            /// <summary>
            /// Index in mPath of the path being probed.
            /// </summary>
            private int mCurrentPath;

            private WebClient mWebClient;

            public void Search(string filename)
            {
                mFilename = filename;
                mCurrentPath = 0;
                mWebClient = new WebClient();
                mWebClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
                SearchPath();
            }

            private void SearchPath()
            {
                // Every search starts at the first, most specific path.
                mCurrentPath = 0;
                mFullPath = mPath[mCurrentPath] + mFilename;
                mWebClient.OpenReadAsync(new Uri(mFullPath + "?t=" + DateTime.Now.Ticks.ToString()));
            }

            private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
            {
                if (!e.Cancelled && e.Error == null)
                {
                    // File exists
                    if (e.Result != null)
                    {
                        // Only the file's existence matters, so the response stream is closed
                        // without being read.
                        e.Result.Close();
                    }
                    
                    // The entry is overwritten if the filename is already present, which can happen
                    // when two searches for one file overlap.
                    mFileDictionary[mFilename] = mFullPath;
                    localizedFileFound(mFullPath, mUserData);
                }
                else
                {
                    // try the next path
                    if (mCurrentPath < mPath.Length - 1)
                    {
                        mCurrentPath++;
                        mFullPath = mPath[mCurrentPath] + mFilename;
                        mWebClient.OpenReadAsync(new Uri(mFullPath + "?t=" + DateTime.Now.Ticks.ToString()));
                    }
                    else
                    {
                        // The empty string lets later lookups skip the network, and no callback is
                        // made.
                        mFileDictionary[mFilename] = String.Empty;
                    }
                }
            }
        }

        public override void BuildLocalizedStrings()
        {
            // The strings file comes from the first locale path that holds StringsFilename; no
            // user data is needed.
            LocateLocalizedFile(StringsFilename, LoadLocalizedStrings, null);
        }

        private void LoadLocalizedStrings(string filename, object UserData)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(ReadLocalizedStrings);
            // The search only checked that the file exists, so the file is downloaded again here
            // to be parsed.
            webClient.OpenReadAsync(new Uri(filename + "?t=" + DateTime.Now.Ticks.ToString()));
        }

        private void ReadLocalizedStrings(object sender, OpenReadCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                // The response stream is disposed as soon as the dictionary is built.
                using (Stream stream = e.Result)
                {
                    BuildLocalizedStringsDictionary(stream);
                }
            }
        }

        public override void PlayResourceAudio(MediaElement soundPlayer, Stream audioStream, string fileSuffix )
        {
            StreamsCleanupData cleanup = new StreamsCleanupData(); 
            cleanup.Add(audioStream);
            
            // Only an exact, case-sensitive .wav suffix goes through the wave stream source; any
            // other suffix is set on the player directly.
            if ( fileSuffix != ".wav" )
            {
                soundPlayer.SetSource(audioStream);
            }
            else
            {                
                WaveMSS.WaveMediaStreamSource mss = new WaveMSS.WaveMediaStreamSource(audioStream);
                cleanup.Add(mss);
                // Registered before SetSource; when playback ends, it unsubscribes itself and
                // disposes the wave source, then the stream.
                RoutedEventHandler ended = null;
                ended = 
                    delegate( object sender, RoutedEventArgs args) { 
                        soundPlayer.MediaEnded -= ended;
                        cleanup.Cleanup(); 
                } ;
                soundPlayer.MediaEnded += ended;
                soundPlayer.SetSource(mss);
            }
        }
    }
}
