/*
 * Moves images, audio, video, XML, text and raw bytes between the application and a local HTTP
 * service. Content comes either from files the user picks or from asynchronous downloads, and goes
 * back through chunked POST uploads. Every loaded image, media element and XML document is
 * recorded in a static dictionary with its file name and original bytes, so a later Save can
 * resend those exact bytes under the same name or a new one. Uploads start in Save(ContentInfo)
 * and then alternate between SaveWriteCallback and SaveResponseCallback, one chunk per request,
 * reporting through SavingProgressChanged and Saved.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Controls;

namespace libSMARTCustomization
{
    /// <summary>
    /// The dialog loaders and the size and name queries are static, but downloads and uploads are
    /// instance methods because their progress and results come back through this instance's
    /// events. The registry and the dialog are still shared by every instance.
    /// </summary>
    public sealed class ContentManager
    {     
        /// <summary>
        /// One dialog is shared by all dialog loaders. Each call overwrites Filter and Multiselect
        /// before showing it, so no setting from an earlier call carries over.
        /// </summary>
        private static OpenFileDialog m_openFileDialog = new OpenFileDialog();

        public delegate void ContentEventHandler(object sender, ContentEventArgs e);
        /// <summary>
        /// For downloads this is raised once per request, on success or failure. For uploads it is
        /// raised only after the response to the last chunk.
        /// </summary>
        public event ContentEventHandler Loaded;
        public event ContentEventHandler Saved;
        public delegate void ContentProgressEventHandler(object sender, ContentProgressEventArgs e);
        /// <summary>
        /// Loading progress carries null content, because nothing is built until the download
        /// completes. Saving progress carries the content being uploaded and is raised once per
        /// chunk.
        /// </summary>
        public event ContentProgressEventHandler LoadingProgressChanged;
        public event ContentProgressEventHandler SavingProgressChanged;        

        /// <summary>
        /// Keyed by the content object itself. Bitmaps, media elements and XML documents match only
        /// the same instance, so a copy or a re-parsed document counts as unregistered. The stored
        /// bytes are what Save(object) resends and what GetByteSize measures.
        /// </summary>
        private static Dictionary<object, ContentInfo> m_contents = new Dictionary<object, ContentInfo>();

        /// <summary>
        /// Returns 0 for content that was never registered. Text read through the file dialog is
        /// not registered, and neither is text loaded from the service.
        /// </summary>
        public static int GetByteSize(object content)
        {
            if (m_contents.ContainsKey(content))
            {
                return m_contents[content].BinaryData.Length;
            }
            return 0;
        }

        /// <summary>
        /// Returns the name recorded at load time, including its extension, or "" for unregistered
        /// content. A null argument throws ArgumentNullException from ContainsKey, as in the other
        /// two queries.
        /// </summary>
        public static string GetFileName(object content)
        {
            if (m_contents.ContainsKey(content))
            {
                return m_contents[content].FileName;
            }
            return "";
        }

        /// <summary>
        /// Returns the extension as ContentInfo derived it, dot included (for example ".png"). It
        /// is "" both for unregistered content and for a registered name with no dot.
        /// </summary>
        public static string GetFileExtension(object content)
        {
            if (m_contents.ContainsKey(content))
            {
                return m_contents[content].FileExtension;
            }
            return "";
        }

        /// <summary>
        /// Each On helper invokes its event only when it has subscribers, so raising with no
        /// handlers does nothing.
        /// </summary>
        private void OnLoaded(ContentEventArgs e)
        {
            if (Loaded != null)
            {
                Loaded(this, e);
            }
        }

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
        /// Returns one BitmapImage per chosen file, each registered under the file's short name
        /// with the file's full bytes. A cancelled dialog gives an empty list and registers
        /// nothing.
        /// </summary>
        public static List<BitmapImage> LoadImageOpenFileDialog(string filter, bool multiselect)
        {
            List<BitmapImage> openedContent = new List<BitmapImage>();
            m_openFileDialog.Filter = filter;
            m_openFileDialog.Multiselect = multiselect;
            if (m_openFileDialog.ShowDialog() == true)
            {
                foreach (FileInfo file in m_openFileDialog.Files)
                {
                    Stream stream = file.OpenRead();
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    BinaryReader reader = new BinaryReader(stream);
                    // Rewinding to 0 makes the stored copy start at the file's first byte,
                    // whatever position SetSource left the stream at.
                    stream.Position = 0;
                    // The length is cast to int and the whole file is held in memory. These bytes
                    // are what a later Save(image) uploads unchanged.
                    byte[] sourceBytes = reader.ReadBytes((int)stream.Length);
                    ContentInfo info = new ContentInfo(
                        image, file.Name, sourceBytes);
                    m_contents.Add(image, info);
                    openedContent.Add(image);
                }
            }
            return openedContent;
        }

        /// <summary>
        /// Same steps as the image loader, but builds a MediaElement with AutoPlay off, so the
        /// picked audio does not start playing on its own once its source is set.
        /// </summary>
        public static List<MediaElement> LoadAudioOpenFileDialog(string filter, bool multiselect)
        {
            List<MediaElement> openedContent = new List<MediaElement>();
            m_openFileDialog.Filter = filter;
            m_openFileDialog.Multiselect = multiselect;
            if (m_openFileDialog.ShowDialog() == true)
            {
                foreach (FileInfo file in m_openFileDialog.Files)
                {
                    Stream stream = file.OpenRead();
                    MediaElement audio = new MediaElement();
                    audio.AutoPlay = false;
                    audio.SetSource(stream);
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Position = 0;
                    byte[] sourceBytes = reader.ReadBytes((int)stream.Length);
                    ContentInfo info = new ContentInfo(
                        audio, file.Name, sourceBytes);
                    m_contents.Add(audio, info);
                    openedContent.Add(audio);
                }
            }
            return openedContent;
        }

        /// <summary>
        /// Same steps as the audio loader, producing non-playing MediaElements registered with each
        /// video file's bytes.
        /// </summary>
        public static List<MediaElement> LoadVideoOpenFileDialog(string filter, bool multiselect)
        {
            List<MediaElement> openedContent = new List<MediaElement>();
            m_openFileDialog.Filter = filter;
            m_openFileDialog.Multiselect = multiselect;
            if (m_openFileDialog.ShowDialog() == true)
            {
                foreach (FileInfo file in m_openFileDialog.Files)
                {
                    Stream stream = file.OpenRead();
                    MediaElement video = new MediaElement();
                    video.AutoPlay = false;
                    video.SetSource(stream);
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Position = 0;
                    byte[] sourceBytes = reader.ReadBytes((int)stream.Length);
                    ContentInfo info = new ContentInfo(
                        video, file.Name, sourceBytes);
                    m_contents.Add(video, info);
                    openedContent.Add(video);
                }
            }
            return openedContent;
        }

        public static List<XDocument> LoadXmlOpenFileDialog(string filter, bool multiselect)
        {
            List<XDocument> openedContent = new List<XDocument>();
            m_openFileDialog.Filter = filter;
            m_openFileDialog.Multiselect = multiselect;
            if (m_openFileDialog.ShowDialog() == true)
            {
                foreach (FileInfo file in m_openFileDialog.Files)
                {
                    // As with the other dialogs, the document is registered under the picked
                    // file's name, so Save(object) writes it back to that name.
                    Stream stream = file.OpenRead();                    
                    XDocument document = XDocument.Load(stream);
                    BinaryReader reader = new BinaryReader(stream);
                    // XDocument.Load has already read the stream. Rewinding stores the file's
                    // bytes as they were on disk rather than a re-serialized document.
                    stream.Position = 0;
                    byte[] sourceBytes = reader.ReadBytes((int)stream.Length);
                    ContentInfo info = new ContentInfo(
                        document, file.Name, sourceBytes);
                    m_contents.Add(document, info);
                    openedContent.Add(document);
                }
            }
            return openedContent;
        }

        /// <summary>
        /// Unlike the other dialog loaders, this returns decoded strings rather than objects with
        /// stored bytes. StreamReader decodes as UTF-8 unless a byte order mark names another
        /// encoding.
        /// </summary>
        public static List<string> LoadTextOpenFileDialog(string filter, bool multiselect)
        {
            List<string> openedContent = new List<string>();
            m_openFileDialog.Filter = filter;
            m_openFileDialog.Multiselect = multiselect;
            if (m_openFileDialog.ShowDialog() == true)
            {
                foreach (FileInfo file in m_openFileDialog.Files)
                {
                    Stream stream = file.OpenRead();
                    StreamReader reader = new StreamReader(stream);
                    string text = reader.ReadToEnd();
                    openedContent.Add(text);                
                }
            }
            return openedContent;
        }

        /// <summary>
        /// Returns true as soon as the download starts, and the image arrives later through Loaded.
        /// An empty name returns false with no request sent, and a null name throws on Length.
        /// </summary>
        public bool LoadImage(string fileName)
        {
            if (fileName.Length == 0) return false;
            WebClient client = new WebClient();
            // Progress can only report the file name, since the image is built only when the
            // download completes.
            client.DownloadProgressChanged += 
                (sender, e) =>
                {
                    ContentProgressEventArgs args = new ContentProgressEventArgs(
                        null, fileName, e.BytesReceived, e.TotalBytesToReceive);
                    OnLoadingProgressChanged(args);
                };
            client.OpenReadCompleted += 
                (sender, e) =>
                {
                    BitmapImage image = null;
                    // Only a completed, uncancelled download is decoded and registered. Otherwise
                    // Loaded still fires, with null content plus the error or cancel flag, so
                    // handlers must check both before using Content.
                    if (e.Cancelled == false && e.Error == null)
                    {
                        image = new BitmapImage();
                        image.SetSource(e.Result);
                        BinaryReader reader = new BinaryReader(e.Result);
                        e.Result.Position = 0;
                        byte[] sourceBytes = reader.ReadBytes((int)e.Result.Length);
                        ContentInfo info = new ContentInfo(
                            image, fileName, sourceBytes);
                        m_contents.Add(image, info);
                    }
                    ContentEventArgs args = new ContentEventArgs(
                        image, fileName, e.Error, e.Cancelled);
                    OnLoaded(args);
                };
            client.OpenReadAsync(new Uri(LoadUri + m_sApplicationName + "/" + 
                fileName + "?t=" + DateTime.Now.Ticks.ToString()));
            return true;
        }

        /// <summary>
        /// Same download pattern as LoadImage, without the empty-name check. The completed handler
        /// builds a non-playing MediaElement from the downloaded stream and registers it with the
        /// downloaded bytes.
        /// </summary>
        public bool LoadAudio(string fileName)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged +=
                (sender, e) =>
                {
                    ContentProgressEventArgs args = new ContentProgressEventArgs(
                        null, fileName, e.BytesReceived, e.TotalBytesToReceive);
                    OnLoadingProgressChanged(args);
                };
            client.OpenReadCompleted +=
                (sender, e) =>
                {                    
                    MediaElement audio = null;
                    if (e.Cancelled == false && e.Error == null)
                    {
                        audio = new MediaElement();
                        audio.AutoPlay = false;
                        audio.SetSource(e.Result);
                        BinaryReader reader = new BinaryReader(e.Result);
                        e.Result.Position = 0;
                        byte[] sourceBytes = reader.ReadBytes((int)e.Result.Length);
                        ContentInfo info = new ContentInfo(
                            audio, fileName, sourceBytes);
                        m_contents.Add(audio, info);
                    }
                    ContentEventArgs args = new ContentEventArgs(
                        audio, fileName, e.Error, e.Cancelled);
                    OnLoaded(args);
                };
            client.OpenReadAsync(new Uri(LoadUri + m_sApplicationName + "/" + 
                fileName + "?t=" + DateTime.Now.Ticks.ToString()));
            return true;
        }

        /// <summary>
        /// Same as LoadAudio. Only the variable names differ, and the result is again a registered
        /// MediaElement with AutoPlay off.
        /// </summary>
        public bool LoadVideo(string fileName)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged +=
                (sender, e) =>
                {
                    ContentProgressEventArgs args = new ContentProgressEventArgs(
                        null, fileName, e.BytesReceived, e.TotalBytesToReceive);
                    OnLoadingProgressChanged(args);
                };
            client.OpenReadCompleted +=
                (sender, e) =>
                {
                    MediaElement video = null;
                    if (e.Cancelled == false && e.Error == null)
                    {
                        video = new MediaElement();
                        video.AutoPlay = false;
                        video.SetSource(e.Result);
                        BinaryReader reader = new BinaryReader(e.Result);
                        e.Result.Position = 0;
                        byte[] sourceBytes = reader.ReadBytes((int)e.Result.Length);
                        ContentInfo info = new ContentInfo(
                            video, fileName, sourceBytes);
                        m_contents.Add(video, info);
                    }
                    ContentEventArgs args = new ContentEventArgs(
                        video, fileName, e.Error, e.Cancelled);
                    OnLoaded(args);
                };
            client.OpenReadAsync(new Uri(LoadUri + m_sApplicationName + "/" + 
                fileName + "?t=" + DateTime.Now.Ticks.ToString()));
            return true;
        }

        /// <summary>
        /// Registers the parsed document together with the bytes as downloaded. Saving it again
        /// therefore resends those bytes, not the document's current markup.
        /// </summary>
        public bool LoadXml(string fileName)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged +=
                (sender, e) =>
                {
                    ContentProgressEventArgs args = new ContentProgressEventArgs(
                        null, fileName, e.BytesReceived, e.TotalBytesToReceive);
                    OnLoadingProgressChanged(args);
                };
            client.OpenReadCompleted +=
                (sender, e) =>
                {
                    XDocument document = null;
                    if (e.Cancelled == false && e.Error == null)
                    {
                        document = XDocument.Load(e.Result);
                        BinaryReader reader = new BinaryReader(e.Result);
                        // XDocument.Load has read the response stream, so it is rewound before the
                        // raw bytes are copied.
                        e.Result.Position = 0;
                        byte[] sourceBytes = reader.ReadBytes((int)e.Result.Length);
                        ContentInfo info = new ContentInfo(
                            document, fileName, sourceBytes);
                        m_contents.Add(document, info);
                    }
                    ContentEventArgs args = new ContentEventArgs(
                        document, fileName, e.Error, e.Cancelled);
                    OnLoaded(args);
                };
            client.OpenReadAsync(new Uri(LoadUri + m_sApplicationName + "/" + 
                fileName + "?t=" + DateTime.Now.Ticks.ToString()));
            return true;
        }

        /// <summary>
        /// The downloaded text is decoded and passed to Loaded but not registered. Saving it later
        /// goes through the string overloads, which encode it again as UTF-8.
        /// </summary>
        public bool LoadText(string fileName)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged +=
                (sender, e) =>
                {
                    ContentProgressEventArgs args = new ContentProgressEventArgs(
                        null, fileName, e.BytesReceived, e.TotalBytesToReceive);
                    OnLoadingProgressChanged(args);
                };
            client.OpenReadCompleted +=
                (sender, e) =>
                {
                    string text = null;
                    if (e.Cancelled == false && e.Error == null)
                    {
                        StreamReader reader = new StreamReader(e.Result);                        
                        text = reader.ReadToEnd();
                    }
                    ContentEventArgs args = new ContentEventArgs(
                        text, fileName, e.Error, e.Cancelled);
                    OnLoaded(args);
                };
            client.OpenReadAsync(new Uri(LoadUri + m_sApplicationName + "/" + 
                fileName + "?t=" + DateTime.Now.Ticks.ToString()));
            return true;
        }

        /// <summary>
        /// Registered content is resent with the name and bytes stored at load time. Unregistered
        /// XML, strings and byte arrays are converted by the typed overloads. Any other
        /// unregistered object returns false, and no request is made.
        /// </summary>
        public bool Save(object content)
        {
            if (m_contents.ContainsKey(content))
            {
                ContentInfo info = m_contents[content];
                return Save(info);
            }
            // Automatically convert Xml or Text or ByteArray content into a savable format
            else
            {
                // Without a registry entry the name comes from content.ToString(). For a string
                // that is the text itself, for a byte array it is "System.Byte[]", and for a
                // document it is its XML markup.
                if (content is XDocument)
                {
                    return Save((XDocument)content, content.ToString());
                }
                else if (content is string)
                {
                    return Save((string)content, content.ToString());
                }
                else if (content is byte[])
                {
                    return Save((byte[])content, content.ToString());
                }
            }
            return false;
        }

        public bool Save(object content, string name)
        {
            if (m_contents.ContainsKey(content))
            {
                ContentInfo info = m_contents[content];
                // If "photo.png" was loaded, Save(image, "copy") uploads as "copy.png". A name
                // that already ends in the extension gets it twice, as in "copy.png.png".
                string newFileName = name + info.FileExtension;
                // A new ContentInfo is built rather than changing the stored one. The registry
                // entry keeps its original name, so GetFileName still returns the name used at
                // load time.
                ContentInfo newInfo = new ContentInfo(
                    info.Content, newFileName, info.BinaryData);
                return Save(newInfo);
            }
            // Automatically convert Xml or Text or ByteArray content into a savable format
            else
            {
                // For unregistered content the given name is used exactly as passed, with no
                // extension appended.
                if (content is XDocument)
                {
                    return Save((XDocument)content, name);
                }
                else if (content is string)
                {
                    return Save((string)content, name);
                }
                else if (content is byte[])
                {
                    return Save((byte[])content, name);
                }
            }
            return false;
        }

        /// <summary>
        /// Re-serializes the document with ToString and encodes the result as UTF-8. Nothing is
        /// registered, so each call builds fresh bytes from the document's current state.
        /// </summary>
        public bool Save(XDocument content, string fileName)
        {
            byte[] result = Encoding.UTF8.GetBytes(content.ToString());
            ContentInfo info = new ContentInfo(content, fileName, result);
            return Save(info);
        }

        public bool Save(string content, string fileName)
        {
            byte[] result = Encoding.UTF8.GetBytes(content);
            ContentInfo info = new ContentInfo(content, fileName, result);
            return Save(info);
        }

        /// <summary>
        /// The array serves as both the content and the data, so its bytes are sent as they are. As
        /// with the other typed overloads, nothing is registered.
        /// </summary>
        public bool Save(byte[] content, string fileName)
        {
            ContentInfo info = new ContentInfo(content, fileName, content);
            return Save(info);
        }

        /// <summary>
        /// Starts the first request of an upload and returns true once the request stream has been
        /// asked for. No path here returns false, and the outcome of the transfer is known only
        /// through the saving events.
        /// </summary>
        private bool Save(ContentInfo contentInfo)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SaveUri +
                m_sApplicationName + "/" + contentInfo.FileName + "?action=new");
            // The action travels both in the query string and in a header. The first chunk is
            // marked "new", and every later chunk is marked "append" in SaveResponseCallback.
            request.Headers["action"] = "new";
            request.Method = "POST";
            // A fresh state starts with BytesWritten at 0 and TotalBytes equal to the data length.
            ContentState state = new ContentState(request, contentInfo);
            request.BeginGetRequestStream(
                new AsyncCallback(SaveWriteCallback), state);
            return true;
        }

        /// <summary>
        /// Writes exactly one chunk per request: the bytes from BytesWritten up to ByteChunkSize or
        /// up to the end, whichever comes first. It then closes the body and waits for the
        /// response, which decides whether another request follows.
        /// </summary>
        private void SaveWriteCallback(IAsyncResult asynchronousResult)
        {
            ContentState state = (ContentState)asynchronousResult.AsyncState;
            Stream postStream = state.Request.EndGetRequestStream(
                asynchronousResult);
            long bytesRemaining = state.TotalBytes - state.BytesWritten;
            // For 2621440 bytes, the first two requests each write 1048576 bytes and the third
            // writes the remaining 524288 through this branch. Exactly 1048576 remaining takes the
            // else branch with the same result. Empty data writes zero bytes and completes at
            // once.
            if (bytesRemaining < ByteChunkSize)
            {
                postStream.Write(state.Info.BinaryData, (int)state.BytesWritten,
                    (int)bytesRemaining);
                state.BytesWritten += bytesRemaining;
            }
            else
            {
                postStream.Write(state.Info.BinaryData, (int)state.BytesWritten,
                    (int)ByteChunkSize);
                state.BytesWritten += ByteChunkSize;
            }
            // Closing the request stream ends this chunk's body before the response is requested.
            postStream.Close();
            state.Request.BeginGetResponse(
                new AsyncCallback(SaveResponseCallback), state);
        }

        /// <summary>
        /// The response body is read and discarded, and nothing in it is checked. If EndGetResponse
        /// throws, the upload stops with no further event. Events go through the Dispatcher because
        /// this callback is not tied to the UI thread.
        /// </summary>
        private void SaveResponseCallback(IAsyncResult asynchronousResult)
        {
            ContentState state = (ContentState)asynchronousResult.AsyncState;
            HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(
                asynchronousResult);
            Stream streamResponse = response.GetResponseStream();
            StreamReader streamRead = new StreamReader(streamResponse);
            streamRead.ReadToEnd();
            streamResponse.Close();
            streamRead.Close();
            response.Close();
            // On completion a final progress event is queued before Saved. Both go through the
            // same Dispatcher, so handlers see the last progress before the save is reported.
            if (state.BytesWritten >= state.TotalBytes)
            {
                ContentProgressEventArgs progressArgs = new ContentProgressEventArgs(
                    state.Info.Content, state.Info.FileName, state.BytesWritten,
                    state.TotalBytes);
                Deployment.Current.Dispatcher.BeginInvoke(
                    () => { OnSavingProgressChanged(progressArgs); });
                ContentEventArgs eventArgs = new ContentEventArgs(
                    state.Info.Content, state.Info.FileName, null, false);
                Deployment.Current.Dispatcher.BeginInvoke(
                    () => { OnSaved(eventArgs); });
                // Returning here ends the chain, and no further request is created.
                return;
            }
            else
            {
                // After the first chunk of 2621440 bytes, this reports 1048576 of 2621440, a
                // ProgressPercentage of 0.4.
                ContentProgressEventArgs progressArgs = new ContentProgressEventArgs(
                    state.Info.Content, state.Info.FileName, state.BytesWritten,
                    state.TotalBytes);
                Deployment.Current.Dispatcher.BeginInvoke(
                    () => { OnSavingProgressChanged(progressArgs); });
            }
            // Each chunk needs a new request, because an HttpWebRequest serves only one request
            // and response. The new state copies BytesWritten, so SaveWriteCallback resumes at the
            // next unsent offset.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SaveUri +
                m_sApplicationName + "/" + state.Info.FileName + "?action=append");
            request.Headers["action"] = "append";
            request.Method = "POST";
            ContentState newState = new ContentState(request, state.Info);
            newState.BytesWritten = state.BytesWritten;
            request.BeginGetRequestStream(
                    new AsyncCallback(SaveWriteCallback), newState);
        }

        /// <summary>
        /// A file of n bytes takes ceil(n / 1048576) requests, and a single request when n is 0.
        /// </summary>
        private const long ByteChunkSize = 1048576; // 1 MB
        /// <summary>
        /// Both endpoints are on the loopback address at port 12389. Downloads read under saved/
        /// and uploads post under SaveFile/, each followed by the application name and the file
        /// name.
        /// </summary>
        private const string LoadUri = "http://127.0.0.1:12389/saved/";
        private const string SaveUri = "http://127.0.0.1:12389/SaveFile/";
        /// <summary>
        /// Takes the application's type name up to its last dot. For example, "Quiz.App" gives
        /// "Quiz". The name must contain a dot, or LastIndexOf returns -1 and Substring throws when
        /// this static field is first initialized.
        /// </summary>
        private static string m_sApplicationName =
            Application.Current.ToString().Substring(0,
            Application.Current.ToString().LastIndexOf('.'));
    }
}
