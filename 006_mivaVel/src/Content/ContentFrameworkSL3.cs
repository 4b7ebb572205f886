/*
 * Loads image, audio, video, XML and text assets, plus XML-serialized objects, over HTTP from a
 * local server, and plays sounds fetched the same way. The first constructor call fills two static
 * fields, the base URL and the application name, and BuildUri joins them with the file name for
 * every request. Each Load method checks the name, starts an asynchronous WebClient read that
 * carries the file name as user state, and returns at once. Progress and completion come back
 * through handlers that call OnLoadingProgressChanged and OnLoaded. Loaded images, sounds, videos
 * and XML documents are also recorded in a static dictionary with their file name and raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.IO;
using mivaVel.Extensions;
using mivaVel.Resources;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;
using mivaVel.Input;
using System.Xml.Serialization;
using mivaVel.Preview;
using WaveMSS;
using mivaVel.Table;

namespace mivaVel.Content
{
    // This class requires network connectivity to load assets from the table
    // server.
    public class ContentFrameworkSL3 : ContentFrameworkBase
    {
        /// <summary>
        /// Base URL of the asset server. It is built once by the first constructor call and shared
        /// by every instance.
        /// </summary>
        private static string m_loadUri = null;
        /// <summary>
        /// Application name used as the folder under the base URL. It is derived once from the
        /// application's type name.
        /// </summary>
        private static string m_applicationName = null;

        private static OpenFileDialog m_openFileDialog = new OpenFileDialog();

        private const long ByteChunkSize = 1048576;

        /// <summary>
        /// Maps each loaded object (BitmapImage, MediaElement or XDocument) to its ContentInfo, so
        /// the file name and raw bytes can be found from the content object itself. It is static,
        /// so all instances share it.
        /// </summary>
        private static Dictionary<object, ContentInfo> m_contents = new Dictionary<object, ContentInfo>();

        public ContentFrameworkSL3()
        {
            // Application.Current.ToString() yields the application's type name, and everything
            // before its last dot is kept. For example "FooPreview.App" becomes "FooPreview", and
            // the suffix check below turns that into "Foo", so "FooPreview" and "Foo" use the same
            // folder.
            if (m_applicationName == null)
            {
                // Trim off any trailing "Preview"
                m_applicationName = Application.Current.ToString().Substring(0, Application.Current.ToString().LastIndexOf('.'));
                if (m_applicationName.EndsWith("Preview"))
                {
                    m_applicationName = m_applicationName.Substring(0, m_applicationName.Length - "Preview".Length);
                }
            }

            if (String.IsNullOrEmpty(m_loadUri))
            {
                // Build load URL
                int iPort = Application.Current.Host.Source.Port;

                // A port of -1 means the host source gave no port, so the table framework's
                // default port is used instead.
                if (-1 == iPort)
                {
                    iPort = TableFrameworkSL3.DefaultPort;
                }
              
                m_loadUri = "http://localhost:" + iPort + "/saved";
            }
        }

        public override string GetContentFolderForApp()
        {
            return m_loadUri + "/" + m_applicationName;
        }

        /// <summary>
        /// Handlers receive a ContentEventArgs which, going by the constructor calls in this class,
        /// carries the content, file name, error and cancelled flag.
        /// </summary>
        public delegate void ContentEventHandler(object sender, ContentEventArgs e);
        public delegate void ContentProgressEventHandler(object sender, ContentProgressEventArgs e);

        #region Image
        /// <summary>
        /// An unsupported or empty file name never reaches the network. In that case OnLoaded is
        /// raised at once, synchronously, with no content and the cancelled flag set, and the
        /// method returns false.
        /// </summary>
        public override bool LoadImage(String fileName)
        {
            if (IsSupportedImageFile(fileName))
            {
               WebClient webClient = new WebClient();
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(LoadImage_DownloadProgressChanged);
                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadImage_OpenReadCompleted);
                // The file name is passed as user state so the progress and completion handlers
                // know which request they belong to.
                webClient.OpenReadAsync(BuildUri(fileName), fileName);
                
                // This method only indicates the content load process has begin. 
                return true;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, null, true));
                return false;
            }
        }

        /// <summary>
        /// The last extension of the name is lower-cased and looked up in a list of lower-case
        /// extensions. So "Photo.JPG" passes as ".jpg", while a null name or a name with no dot
        /// fails.
        /// </summary>
        private bool IsSupportedFileType(String fileName, string[] supportedExtensions)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            string sExtension = GetFileExtension(fileName).ToLower();
            if (string.Empty == sExtension)
            {
                return false;
            }            

	        return (-1 != Array.IndexOf(supportedExtensions, sExtension));
        }

        private bool IsSupportedAudioFile(String fileName)
        {
            string[] arSupportedExtensions = new string[]{".wav", ".wma", ".mp3"};

            return IsSupportedFileType(fileName, arSupportedExtensions);
        }

        private bool IsSupportedImageFile(String fileName)
        {
            string[] arSupportedExtensions = new string[]{".png", ".jpg", ".jpeg"};

            return IsSupportedFileType(fileName, arSupportedExtensions);
        }

        private void LoadImage_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            string fileName = (string)e.UserState;
            OnLoadingProgressChanged(new ContentProgressEventArgs(null, fileName, e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// SetSource consumes the stream, so Position is reset to 0 before the same stream is read
        /// again for the raw bytes. Any exception while decoding or reading replaces the download
        /// error in the event, and OnLoaded is raised in every case, including cancellation.
        /// </summary>
        private void LoadImage_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            string fileName = (string)e.UserState;
            BitmapImage contentImage = null;
            Exception exception = e.Error;         

            if (!e.Cancelled && exception == null)
            {
                try
                {
                    // The response stream is disposed once the image is decoded and its bytes are
                    // copied into ContentInfo.
                    using (e.Result)
                    {
                        using (BinaryReader reader = new BinaryReader(e.Result))
                        {
                            // create the image and set its source
                            contentImage = new BitmapImage();
                            contentImage.SetSource(e.Result);

                            // get the raw bytes from the stream
                            e.Result.Position = 0;
                            // The whole stream is read in one call, sized by its Length cast to
                            // int.
                            byte[] rawData = reader.ReadBytes((int)e.Result.Length);  

                            m_contents.Add(contentImage, new ContentInfo(contentImage, fileName, rawData));                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }

            OnLoaded(new ContentEventArgs(contentImage, fileName, exception, e.Cancelled));
        }
        #endregion

        #region Sound
        /// <summary>
        /// Same contract as LoadImage: true means the download has started. The accepted extensions
        /// are .wav, .wma and .mp3.
        /// </summary>
        public override bool LoadSound(String fileName)
        {
            if (IsSupportedAudioFile(fileName))
            {
                WebClient webClient = new WebClient();
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(LoadSound_DownloadProgressChanged);
                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadSound_OpenReadCompleted);
                webClient.OpenReadAsync(BuildUri(fileName), fileName);
                
                return true;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, null, true));
                return false;
            }
        }

        /// <summary>
        /// The "t" query value is the current tick count. It makes each request URL unique, so a
        /// repeated load of the same file gets a distinct URL rather than reusing an earlier
        /// request's cached response.
        /// </summary>
        private Uri BuildUri(string fileName)
        {
            //http://localhost/saved/application.mm.table/foo.jpg

            // Build a settable URI for networking
            String loadUri =
                m_loadUri + "/" + m_applicationName +
                "/" + fileName + "?t=" + DateTime.Now.Ticks.ToString();

            return new Uri(loadUri);
        }

        public override void StopSound(MediaElement audioPlayer)
        {
            if (audioPlayer != null)
            {
                audioPlayer.Stop();
            }
        }

        /// <summary>
        /// Plays through the caller's MediaElement rather than a new one, and the callback runs
        /// when playback ends. For an unsupported file the callback runs at once, synchronously,
        /// and nothing is downloaded.
        /// </summary>
        public override void PlaySound(String fileName, MediaElement audioPlayer, Action callback)
        {
            if (IsSupportedAudioFile(fileName))
            {
                // OpenReadAsync carries a single user-state object, so the file name, player and
                // callback travel together in one PlaySoundCBData.
                PlaySoundCBData cbData = new PlaySoundCBData(fileName, audioPlayer, callback);

                WebClient wcClient = new WebClient();
                wcClient.OpenReadCompleted += new OpenReadCompletedEventHandler(PlaySound_OpenReadCompleted);
                wcClient.OpenReadAsync(BuildUri(fileName), cbData);                
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void PlaySound_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                // prepare the streams collection to be cleaned up when the media player has finished playing
                TableFrameworkSL3.StreamsCleanupData cleanup = new TableFrameworkSL3.StreamsCleanupData();

                // set the player's source
                PlaySoundCBData cbData = e.UserState as PlaySoundCBData;
                MediaElement audioPlayer = cbData.AudioPlayer;
                var callback = cbData.Callback;
                // The handler removes itself when it runs, so a reused MediaElement only fires
                // the cleanup and callback of the current play.
                RoutedEventHandler mediaEndedHandler = null;
                mediaEndedHandler = (o, args) =>
                {
                    audioPlayer.MediaEnded -= mediaEndedHandler;
                    cleanup.Cleanup();

                    if (callback != null)
                    {
                        callback();
                    }
                };
                // The handler is attached before the source is set and Play is called, so the end
                // of this play cannot be missed. Cleanup runs only after playback ends, because
                // the player keeps reading the response stream and any wave source until then.
                audioPlayer.MediaEnded += mediaEndedHandler;
                var fileName = cbData.FileName;
                SetAudioStream(audioPlayer, fileName, e.Result, cleanup);

                // play the audio
                audioPlayer.Play();
            }
        }

        /// <summary>
        /// The stream is always registered for cleanup. A .wav name, in any case, is wrapped in a
        /// WaveMediaStreamSource, which is registered too. Every other name, including one with no
        /// dot, is handed to the player as the raw stream.
        /// </summary>
        private void SetAudioStream(MediaElement sound, String fileName, Stream stream,
                                    TableFrameworkSL3.StreamsCleanupData cleanup)
        {
            cleanup.Add(stream);

            if (fileName.Contains("."))
            {
                string sFileExtension = GetFileExtension(fileName).ToLower();

                // hack to set .WAV sounds before playing
                if (".wav" == sFileExtension)
                {
                    WaveMediaStreamSource mediaStreamSource = new WaveMediaStreamSource(stream);
                    cleanup.Add(mediaStreamSource);
                    sound.SetSource(mediaStreamSource);
                }
                else
                {
                    sound.SetSource(stream);
                }
            }
            else
            {
                 sound.SetSource(stream);
            }
        }

        private void LoadSound_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            string fileName = (string)e.UserState;
            OnLoadingProgressChanged(new ContentProgressEventArgs(null, fileName, e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// Unlike the image handler, this creates a MediaElement even when the download fails or is
        /// cancelled, so OnLoaded always receives a player, with no source in that case.
        /// SetManualPlayback(true) turns AutoPlay off, so the loaded sound waits for an explicit
        /// Play.
        /// </summary>
        private void LoadSound_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // returns the filename we stored in e.UserState from OpenReadAsync.
            string fileName = (string)e.UserState;
            MediaElement contentSound = new MediaElement();
            contentSound.SetManualPlayback(true);

            if (!e.Cancelled && e.Error == null)
            {
                // prepare the streams collection to be cleaned up when the media player has finished playing
                TableFrameworkSL3.StreamsCleanupData cleanup = new TableFrameworkSL3.StreamsCleanupData();
                contentSound.MediaEnded += (o, args) => cleanup.Cleanup();

                // set the player's source
                Stream resultStream = e.Result;
                SetAudioStream(contentSound, fileName, resultStream, cleanup);

                // The stream and reader are not disposed here, because the player still reads from
                // the stream. Both are handed to cleanup and released when playback ends.
                BinaryReader reader = new BinaryReader(e.Result);
                cleanup.Add(reader);

                // get the raw bytes from the stream
                e.Result.Position = 0;
                // Reading starts from position 0 regardless of where SetSource left the stream,
                // and the full length is copied into ContentInfo.
                byte[] rawData = reader.ReadBytes((int)e.Result.Length);              

                m_contents.Add(contentSound, new ContentInfo(contentSound, fileName, rawData));

                // for tap suppression
                ResourceHelper.RegisterSound(contentSound);
            }

            OnLoaded(new ContentEventArgs(contentSound, fileName, e.Error, e.Cancelled));
        }
        #endregion

        #region Video
        /// <summary>
        /// Only a non-empty name ending in ".wmv", compared ignoring case, is loaded. A null name
        /// yields an empty extension and is rejected the same way, with OnLoaded raised at once as
        /// cancelled.
        /// </summary>
        public override bool LoadVideo(String fileName)
        {
            string sFileExtension = GetFileExtension(fileName);

            if ("" == fileName ||
                String.Compare(sFileExtension, ".wmv", StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                OnLoaded(new ContentEventArgs(null, fileName, null, true));
                return false;
            }

            WebClient webClient = new WebClient();
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(LoadVideo_DownloadProgressChanged);
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadVideo_OpenReadCompleted);
            webClient.OpenReadAsync(BuildUri(fileName), fileName);
                        
            return true;
        }

        private void LoadVideo_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            string fileName = (string)e.UserState;
            OnLoadingProgressChanged(new ContentProgressEventArgs(null, fileName, e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// Follows the sound handler's pattern, but OnLoaded carries null content when the download
        /// fails or is cancelled. The stream stays open for the player and is released with the
        /// reader when the video ends.
        /// </summary>
        private void LoadVideo_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            string fileName = (string)e.UserState;
            MediaElement contentVideo = null;

            if (!e.Cancelled && e.Error == null)
            {
                // create the video and set the source
                contentVideo = new MediaElement();
                contentVideo.AutoPlay = false;
                contentVideo.SetSource(e.Result);

                // prepare the streams collection to be cleaned up when the media player has finished playing
                TableFrameworkSL3.StreamsCleanupData cleanup = new TableFrameworkSL3.StreamsCleanupData();
                contentVideo.MediaEnded += (o, args) => cleanup.Cleanup();

                // create a stream wrapper to read the raw bytes
                cleanup.Add(e.Result);
                BinaryReader reader = new BinaryReader(e.Result);
                cleanup.Add(reader);

                // get the raw bytes from the stream
                e.Result.Position = 0;
                byte[] rawData = reader.ReadBytes((int)e.Result.Length);             

                m_contents.Add(contentVideo, new ContentInfo(contentVideo, fileName, rawData));
            }

            OnLoaded(new ContentEventArgs(contentVideo, fileName, e.Error, e.Cancelled));
        }
        #endregion

        #region XML File
        /// <summary>
        /// Only the empty string is rejected; a name with any other value or extension is
        /// requested.
        /// </summary>
        public override bool LoadXml(String fileName)
        {
            if ("" == fileName)
            {
                OnLoaded(new ContentEventArgs(null, fileName, null, true));
                return false;
            }

            WebClient webClient = new WebClient();
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(LoadXml_DownloadProgressChanged);
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadXml_OpenReadCompleted);
            webClient.OpenReadAsync(BuildUri(fileName), fileName);
           
            return true;
        }

        private void LoadXml_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            string fileName = (string)e.UserState;
            OnLoadingProgressChanged(new ContentProgressEventArgs(null, fileName, e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// XDocument.Load reads the stream to its end first, so the stream is rewound and copied
        /// afterwards to store the raw XML bytes next to the parsed document. If parsing or copying
        /// throws, the content becomes null.
        /// </summary>
        private void LoadXml_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            string fileName = (string)e.UserState;
            XDocument content = null;

            if (!e.Cancelled && e.Error == null)
            {
                try
                {
                    content = XDocument.Load(e.Result);
                    using (e.Result)
                    {
                        using (BinaryReader reader = new BinaryReader(e.Result))
                        {
                            e.Result.Position = 0;
                            byte[] rawData = reader.ReadBytes((int)e.Result.Length);
                            m_contents.Add(content, new ContentInfo(content, fileName, rawData));
                        }
                    }
                }
                catch (Exception)
                {
                    content = null;
                }
            }

            OnLoaded(new ContentEventArgs(content, fileName, e.Error, e.Cancelled));
        }
        #endregion

        #region Text
        /// <summary>
        /// As in LoadXml, only the empty string is rejected.
        /// </summary>
        public override bool LoadText(String fileName)
        {
            if ("" == fileName)
            {
                OnLoaded(new ContentEventArgs(null, fileName, null, true));
                return false;
            }

            WebClient webClient = new WebClient();
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(LoadText_DownloadProgressChanged);
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadText_OpenReadCompleted);
            webClient.OpenReadAsync(BuildUri(fileName), fileName);
                        
            return true;
        }

        private void LoadText_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            string fileName = (string)e.UserState;
            OnLoadingProgressChanged(new ContentProgressEventArgs(null, fileName, e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// StreamReader decodes the text as UTF-8 unless a byte-order mark says otherwise. Unlike
        /// the other content kinds, text is not recorded in m_contents.
        /// </summary>
        private void LoadText_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            string fileName = (string)e.UserState;
            string content = null;

            if (!e.Cancelled && e.Error == null)
            {
                using (e.Result)
                {
                    using (StreamReader reader = new StreamReader(e.Result))
                    {
                        content = reader.ReadToEnd();
                    }
                }
            }

            OnLoaded(new ContentEventArgs(content, fileName, e.Error, e.Cancelled));
        }
        #endregion

        #region Utility
        /// <summary>
        /// Returns everything from the last dot on, keeping case: "intro.Sound.WAV" gives ".WAV"
        /// and "readme" gives an empty string. Callers compare the result ignoring case.
        /// </summary>
        private string GetFileExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            
            if (fileName.Contains("."))    
            {
                // Returns the extension of the file including the "."
                return fileName.Substring(fileName.LastIndexOf('.'));
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region Serialize/Deserialize
        /// <summary>
        /// The target Type travels as user state and builds the XmlSerializer when the response
        /// arrives. No progress events are raised for this request.
        /// </summary>
        public override void Deserialize(Type type, string fileName)
        {
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(Deserialize_OpenReadCompleted);
            wc.OpenReadAsync(BuildUri(fileName), type);
        }

        /// <summary>
        /// Download errors and deserialization exceptions are both reported through the error-only
        /// ContentEventArgs. A successful result is reported with no file name.
        /// </summary>
        private void Deserialize_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if(e.Cancelled || e.Error != null)
            {
                OnLoaded(new ContentEventArgs(e.Error));
            }
            else
            {
                using (e.Result)
                {
                    object result;
                    try
                    {
                        XmlSerializer xs = new XmlSerializer((Type)e.UserState);
                        // A serializer failure here is reported through OnLoaded as the error.
                        result = xs.Deserialize(e.Result);
                    }
                    catch (Exception ex)
                    {
                        OnLoaded(new ContentEventArgs(ex));
                        return;
                    }

                    OnLoaded(new ContentEventArgs(result, null, null, false));
                } 
            }
        }

        /// <summary>
        /// Holds the three values that PlaySound needs back in its completion handler; all are
        /// read-only after construction.
        /// </summary>
        private class PlaySoundCBData
        {
            private string mFileName;
            public string FileName
            {
                get { return mFileName; }
            }

            private MediaElement mAudioPlayer;
            public MediaElement AudioPlayer
            {
                get { return mAudioPlayer; }
            }

            private Action mCallback;
            public Action Callback
            {
                get { return mCallback; }
            }

            public PlaySoundCBData(string fileName, MediaElement audioPlayer, Action callback)
            {
                this.mFileName = fileName;
                this.mAudioPlayer = audioPlayer;
                this.mCallback = callback;
            }
        }
        #endregion
    }

    /// <summary>
    /// The record stored in m_contents for each loaded object. The extension is taken from the last
    /// dot as typed, so unlike the checks above it keeps its case, and a name with no dot gets an
    /// empty extension.
    /// </summary>
    internal sealed class ContentInfo
    {
        public ContentInfo(object content, string fileName, byte[] binaryData)
        {
            m_content = content;
            m_sFileName = fileName;
            if (m_sFileName.Contains("."))
            {
                m_sFileExtension = m_sFileName.Substring(m_sFileName.LastIndexOf('.'));
            }
            else
            {
                m_sFileExtension = "";
            }
            m_abyBinaryData = binaryData;
        }

        public Object Content
        {
            get { return m_content; }
        }

        public String FileName
        {
            get { return m_sFileName; }
        }

        public String FileExtension
        {
            get { return m_sFileExtension; }
        }

        public byte[] BinaryData
        {
            get { return m_abyBinaryData; }
        }

        /// <summary>
        /// These are set only in the constructor and exposed through getters alone.
        /// </summary>
        private Object m_content;
        private String m_sFileName;
        private String m_sFileExtension;
        private byte[] m_abyBinaryData;            
    }
}
