using System;
using System.IO;
using System.Windows.Controls;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Resources;

namespace mivaVel.Table
{
    /// <summary>
    /// Provides high level table controls.
    /// </summary>
    public sealed class TableManager
    {
        #region static fields

        private const string TESTING_DIR = @"Testing\";
        private const string ARGUMENT_PLAY = "-play";
        private const string ARGUMENT_RECORD = "-record";
        private const string ARGUMENT_UPDATE = "-update";

        private static Control m_RootControl;
        private static MediaElement mMediaElement = new MediaElement();
        private static TableEffectControl m_tableEffectControl;
        private static Panel m_LayoutRoot;
        private static Random m_Random = new Random();
        private static TestState m_TableTestState;
        /// <summary>
        /// All properties and calls in this class forward to this single shared framework instance.
        /// </summary>
        private static TableFrameworkBase m_framework = new TableFrameworkSL3();
        /// <summary>
        /// Audio starts enabled; only EnableAudio and DisableAudio change it.
        /// </summary>
        private static bool m_AudioEnabled = true;
        private static Action m_instructionCallback;

        #endregion

        #region events

        /// <summary>
        /// Occurs when [close requested].
        /// </summary>
        public static event BoolEventHandler CloseRequested;

        /// <summary>
        /// Represents the method that will handle CF/CL events.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Object that contains the event data.</param>
        /// <returns>Returns a value indicating whether any or all listeners handled the event.</returns>
        public delegate bool BoolEventHandler(object sender, EventArgs e);

        #endregion

        #region properties

        /// <summary>
        /// Gets the root control.
        /// </summary>
        /// <value>The root control.</value>
        public static Control RootControl
        {
            get { return m_RootControl; }
        }

        /// <summary>
        /// Gets the layout root.
        /// </summary>
        /// <value>The layout root.</value>
        public static Panel LayoutRoot
        {
            get { return m_LayoutRoot; }
        }

        /// <summary>
        /// Gets the random.
        /// </summary>
        /// <value>The random.</value>
        public static Random Random
        {
            get { return m_Random; }
        }

        /// <summary>
        /// Gets the testing directory.
        /// </summary>
        /// <value>The testing directory.</value>
        public static string TestingDirectory
        {
            get { return TESTING_DIR; }
        }

        /// <summary>
        /// Gets the table test state.
        /// </summary>
        /// <value>The table test state.</value>
        public static TestState TableTestState
        {
            get { return m_TableTestState; }
        }

        /// <summary>
        /// Gets the assembly level content directory.
        /// </summary>
        public static string ContentDirectory
        {
            get { return m_framework.ContentDirectory; }
        }

        /// <summary>
        /// Gets or sets the total number of learners at the table.
        /// </summary>
        public static int TotalLearners
        {
            get { return m_framework.TotalLearners; }
            set { m_framework.TotalLearners = value; }
        }

        /// <summary>
        /// Gets the tap radius of the table.
        /// </summary>
        public static double TapRadius
        {
            get { return m_framework.TapRadius; }
        }

        /// <summary>
        /// Gets or sets whether the table is stretch or scale.
        /// </summary>
        public static DisplayType StretchOrScale
        {
            get { return m_framework.StretchOrScale; }
            set { m_framework.StretchOrScale = value; }
        }

        /// <summary>
        /// Gets or sets the table locale parameter.
        /// </summary>
        public static string TableLocale
        {
            get { return m_framework.TableLocale; }
            set { m_framework.TableLocale = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is full screen.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is full screen; otherwise, <c>false</c>.
        /// </value>
        public static bool IsFullScreen
        {
            get { return m_framework.IsFullScreen; }
            set { m_framework.IsFullScreen = value; }
        }

        /// <summary>
        /// Fires when the full screen has changed.
        /// Used to inform the backend.
        /// </summary>
        public static event EventHandler FullScreenChanged
        {
            add { m_framework.FullScreenChanged += value; }
            remove { m_framework.FullScreenChanged -= value; }
        }

        /// <summary>
        /// Fires when the <see cref="TableLocale"/> has changed.
        /// </summary>
        public static event System.EventHandler<Utilities.DataEventArgs<string>> TableLocaleChanged
        {
            add { m_framework.TableLocaleChanged += value; }
            remove { m_framework.TableLocaleChanged -= value; }
        }

        /// <summary>
        /// Gets or sets whether touch events are respected or not.
        /// </summary>
        public static bool IsTouchEnabled
        {
            get { return m_framework.IsTouchEnabled; }
            set { m_framework.IsTouchEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether mouse events are emulated to touch or not.
        /// </summary>
        public static bool IsMouseTouchEmulationEnabled
        {
            get { return m_framework.IsMouseTouchEmulationEnabled; }
            set { m_framework.IsMouseTouchEmulationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether MultiMouse events are enabled or not.
        /// </summary>
        public static bool IsMultiMouseEnabled
        {
            get { return m_framework.IsMultiMouseEnabled; }
            set { m_framework.IsMultiMouseEnabled = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Run the table in test mod (if test enabled) or in normal run mod.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        /// <param name="layoutRoot">The layout root.</param>
        public static void RunTable(Control rootControl, Panel layoutRoot)
        {
            // Unlike Initialize, this only stores the roots and adds no media element or effect
            // control.
            m_RootControl = rootControl;
            m_LayoutRoot = layoutRoot;
            m_TableTestState = TestState.None;
        }

        /// <summary>
        /// Initializes the specified root control.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        /// <param name="layoutRoot">The layout root.</param>
        public static void Initialize(Control rootControl, Panel layoutRoot)
        {
            // These roots must be set before the children are added, since LayoutRoot reads the
            // stored field.
            m_RootControl = rootControl;
            m_LayoutRoot = layoutRoot;

            // Setup a media element, this will get bound when PlayAudio is called
            LayoutRoot.Children.Add(mMediaElement);
            // The effect control must exist before PlayCompliment or PlayInstruction is called, or
            // they fail with a null reference.
            m_tableEffectControl = new TableEffectControl();
            LayoutRoot.Children.Add(m_tableEffectControl);

            // The test state is always reset to None here.
            m_TableTestState = TestState.None;

            // The framework setup runs last, after the media element and effect control are in the
            // tree.
            m_framework.Initialize(rootControl, layoutRoot);
        }

        /// <summary>
        /// Initializes the resources given a layout root.
        /// </summary>
        /// <param name="layoutRoot">The layout root.</param>
        public static void InitializeResources(Panel layoutRoot)
        {
            m_framework.InitializeResources(layoutRoot);
        }

        /// <summary>
        /// Initializes the touch devices.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        public static void InitializeTouchDevices(Control rootControl)
        {
            m_framework.InitializeTouchDevices(rootControl);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public static void Close()
        {
            if (null != CloseRequested)
            {
                // A listener that returns false cancels the close; with several listeners only the
                // last one's result counts.
                if (!CloseRequested(new object(), new EventArgs()))
                    return;
            }

            m_framework.Close();
        }

        /// <summary>
        /// Gets a localized version of the string, based on the current locale.
        /// </summary>
        /// <param name="str">The string to be localized</param>
        /// <returns>localized version of application string</returns>
        public static string GetLocalizedString(string str)
        {
            return m_framework.GetLocalizedString(str);
        }

        /// <summary>
        /// Plays the localized audio.
        /// </summary>
        /// <param name="mediaElement">The media element.</param>
        /// <param name="filename">The filename.</param>
        public static void PlayLocalizedAudio(System.Windows.Controls.MediaElement mediaElement, string filename)
        {
            m_framework.PlayLocalizedAudio(mediaElement, filename);
        }

        /// <summary>
        /// Plays the specified audio mode.
        /// </summary>
        /// <param name="audioMode">The audio mode.</param>
        /// <param name="audioContent">The audio content.</param>
        public static void PlayAudio(Overlay.AudioMode audioMode, string audioContent)
        {
            // Without a callback the result of the three-argument overload is discarded.
            PlayAudio(audioMode, audioContent, null);
        }

        /// <summary>
        /// Stop the audio when it's playing
        /// </summary>
        /// <returns>Returns true when successful, otherwise false.</returns>
        public static bool StopAudio()
        {
            // When audio is disabled nothing is stopped and false is returned.
            if (m_AudioEnabled)
            {
                ContentManager contentManager = new ContentManager();
                contentManager.StopSound(mMediaElement);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays the specified audio mode.
        /// </summary>
        /// <param name="audioMode">The audio mode.</param>
        /// <param name="audioContent">The audio content.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>Returns true when successful, otherwise false.</returns>
        public static bool PlayAudio(Overlay.AudioMode audioMode, string audioContent, Action callback)
        {
            // When audio is disabled the callback is never called.
            if (m_AudioEnabled)
            {
                // For any mode other than File no sound plays, but the callback still runs at
                // once.
                if (audioMode == Overlay.AudioMode.File)
                {
                    var contentManager = new ContentManager();
                    contentManager.PlaySound(audioContent, mMediaElement, callback);
                }
                else if (null != callback)
                    callback();
                return true;
            }
                return false;
        }

        /// <summary>
        /// Enables the audio.
        /// </summary>
        public static void EnableAudio()
        {
            m_AudioEnabled = true;
        }

        /// <summary>
        /// Disables the audio.
        /// </summary>
        public static void DisableAudio()
        {
            m_AudioEnabled = false;
        }

        /// <summary>
        /// Plays the compliment.
        /// </summary>
        public static void PlayCompliment()
        {
            PlayCompliment(null);
        }

        /// <summary>
        /// Plays the compliment.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public static void PlayCompliment(Action callback)
        {
            m_tableEffectControl.PlayCompliment(callback);
        }

        /// <summary>
        /// Plays the instruction.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <param name="audioMode">The audio mode.</param>
        /// <param name="audioContent">Content of the audio.</param>
        public static void PlayInstruction(string instruction, Overlay.AudioMode audioMode, string audioContent)
        {
            PlayInstruction(instruction, audioMode, audioContent, null);
        }

        /// <summary>
        /// Plays the instruction.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <param name="audioMode">The audio mode.</param>
        /// <param name="audioContent">Content of the audio.</param>
        /// <param name="callback">The callback.</param>
        public static void PlayInstruction(string instruction, Overlay.AudioMode audioMode, string audioContent,
                                            Action callback)
        {
            // A single handler is kept subscribed; it runs the latest callback once.
            m_instructionCallback = callback;
            m_tableEffectControl.AllTableEffectsCompleted -= OnAllTableEffectsCompleted;
            m_tableEffectControl.AllTableEffectsCompleted += OnAllTableEffectsCompleted;
            m_tableEffectControl.PlayInstruction(instruction);

            // The sound plays whether or not audio is disabled, since m_AudioEnabled is not
            // checked here.
            if (audioMode == Overlay.AudioMode.File)
            {
                var contentManager = new ContentManager();
                contentManager.PlaySound(audioContent, mMediaElement, null);
            }
        }

        private static void OnAllTableEffectsCompleted(object sender, EventArgs e)
        {
            Action callback = m_instructionCallback;
            m_instructionCallback = null;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Replays the compliment.
        /// </summary>
        public static void ReplayCompliment()
        {
            ReplayCompliment(null);
        }

        /// <summary>
        /// Replays the compliment.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public static void ReplayCompliment(Action callback)
        {
            // Nothing is replayed; only the callback runs, straight away.
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Generates a dictionary of strings that are localized by the current application locale
        /// and calls BuildLocalizedStringsDictionary
        /// </summary>
        public static void BuildLocalizedStrings()
        {
            m_framework.BuildLocalizedStrings();
        }

        /// <summary>
        /// Plays the resource audio.
        /// </summary>
        /// <param name="soundPlayer">The sound player.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="extension">The extension.</param>
        public static void PlayResourceAudio(MediaElement soundPlayer, Stream stream, string extension)
        {
            m_framework.PlayResourceAudio(soundPlayer, stream, extension);
        }

        #endregion

        #region embedded types

        /// <summary>
        /// Table Test State.
        /// </summary>
        public enum TestState
        {
            /// <summary>
            /// None.
            /// </summary>
            None,

            /// <summary>
            /// Play.
            /// </summary>
            Play,

            /// <summary>
            /// Record.
            /// </summary>
            Record,

            /// <summary>
            /// Update.
            /// </summary>
            Update
        }

        /// <summary>
        /// Display types.
        /// </summary>
        public enum DisplayType
        {
            /// <summary>
            /// Strech.
            /// </summary>
            Stretch,

            /// <summary>
            /// Scale.
            /// </summary>
            Scale
        }

        #endregion
    }
}
