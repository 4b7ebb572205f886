using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using mivaVel.Input;
using mivaVel.Resources;
using mivaVel.Table.Utilities;

namespace mivaVel.Table
{
    /// <summary>
    /// Base class providing common framework implementation.
    /// </summary>
    public abstract class TableFrameworkBase
    {
        #region constants

        /// <summary>
        /// Default tap radius of a 230.
        /// </summary>
        protected const double DEFAULT_230_TAP_RADIUS = 10.0;

        /// <summary>
        /// Default tap radius of a 442.
        /// </summary>
        protected const double DEFAULT_442_TAP_RADIUS = 15.0;

        #endregion

        #region abstract members

        /// <summary>
        /// Gets the assembly level content directory.
        /// </summary>
        public abstract string ContentDirectory { get; }

        /// <summary>
        /// Gets or sets the total number of learners at the table.
        /// </summary>
        public abstract int TotalLearners { get; set; }

        /// <summary>
        /// Gets the tap radius of the table.
        /// </summary>
        public abstract double TapRadius { get; }

        /// <summary>
        /// Gets or sets whether the table is stretch or scale.
        /// </summary>
        public abstract TableManager.DisplayType StretchOrScale { get; set; }

        /// <summary>
        /// Gets or sets the table locale parameter.
        /// </summary>
        public abstract string TableLocale { get; set; }

        /// <summary>
        /// Raises the TableLocaleChanged event.
        /// </summary>
        /// <param name="e">Object that contains the event data.</param>
        protected virtual void OnTableLocaleChanged(DataEventArgs<string> e)
        {
            // The null check keeps raising the event from failing when no handler is attached.
            if(null != TableLocaleChanged)
                TableLocaleChanged(this, e);
        }

        /// <summary>
        /// Fires when the <see cref="TableLocale"/> has changed.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> TableLocaleChanged;

        /// <summary>
        /// Tell if the table is in fullscreen mode.
        /// </summary>
        public abstract bool IsFullScreen { get; set; }

        /// <summary>
        /// Tells the backend that IsFullScreen has changed
        /// </summary>
        public virtual event EventHandler FullScreenChanged
        {
            // Both accessors drop the handler, so subscribing here has no effect unless a subclass
            // overrides the event.
            add {}
            remove {}
        }


        /// <summary>
        /// Closes the program.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Return executable folder.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetExecutableFolder();

        /// <summary>
        /// Builds the Localized Strings Dictionary
        /// </summary>
        public abstract void BuildLocalizedStrings();

        /// <summary>
        /// Plays the localized audio.
        /// </summary>
        /// <param name="mediaElement">The media element.</param>
        /// <param name="filename">The filename.</param>
        public abstract void PlayLocalizedAudio(System.Windows.Controls.MediaElement mediaElement, string filename);

        /// <summary>
        /// Plays the resource audio.
        /// </summary>
        /// <param name="soundPlayer">The sound player.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="fileSuffix">The file suffix.</param>
        public abstract void PlayResourceAudio(MediaElement soundPlayer, Stream stream, string fileSuffix);
        #endregion

        /// <summary>
        /// Gets a localized version of the string, based on the current locale.
        /// </summary>
        /// <param name="str">The string to be localized</param>
        /// <returns>localized version of application string</returns>
        public string GetLocalizedString(string str)
        {
            // Until a strings file has been loaded, every lookup returns its input unchanged.
            if (null == localizedStrings)
                return str;

            // A key with no translation falls back to the original string, so callers always get
            // text back.
            string retVal = null;
            if(localizedStrings.TryGetValue(str, out retVal))
                return retVal;
            else
                return str;
        }

        /// <summary>
        /// Localized strings keyed by their original string.
        /// </summary>
        private Dictionary<string, string> localizedStrings;

        /// <summary>
        /// Gets the strings filename
        /// </summary>
        /// <value>The strings filename</value>
        protected string StringsFilename
        {
            // The same file name is used for each locale; only the folder changes.
            get { return @"application.strings"; }
        }

        /// <summary>
        /// The full locale path e.g. [executable folder]/fr-ca/
        /// </summary>
        protected string FullLocalePath;

        /// <summary>
        /// The short locale path e.g. [executable folder]/fr/
        /// </summary>
        protected string ShortLocalePath;

        /// <summary>
        /// The default locale path e.g. [executable folder]/en/
        /// </summary>
        protected string DefaultLocalePath;

        /// <summary>
        /// Dictionary holding localized audio file names.
        /// </summary>
        protected Dictionary<string, string> m_LocalizedFilesHints = new Dictionary<string, string>();

        #region public methods

        /// <summary>
        /// Sets the <see cref="IsTouchEnabled"/> property.
        /// </summary>
        public virtual bool IsTouchEnabled
        {
            get { return TouchInputManager.IsTouchEnabled; }
            set { TouchInputManager.IsTouchEnabled = value;}
        }

        /// <summary>
        /// Sets the <see cref="IsMouseTouchEmulationEnabled"/> property.
        /// </summary>
        public virtual bool IsMouseTouchEmulationEnabled
        {
            get { return TouchInputManager.IsMouseTouchEmulationEnabled; }
            set { TouchInputManager.IsMouseTouchEmulationEnabled = value; }
        }

        /// <summary>
        /// sets the <see cref="IsMultiMouseEnabled"/> property.
        /// </summary>
        public virtual bool IsMultiMouseEnabled
        {
            get { return TouchInputManager.IsMultiMouseEnabled; }
            set { TouchInputManager.IsMultiMouseEnabled = value;}
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        /// <param name="layoutRoot">The layout root.</param>
        public virtual void Initialize(Control rootControl, Panel layoutRoot)
        {
            // The layout root captures the mouse before resources and touch devices are set up.
            layoutRoot.CaptureMouse();
            ResourceHelper.InitializeResources(layoutRoot);

            TouchInputManager.InitializeTouchDevices(rootControl);
        }


        /// <summary>
        /// Initializes the resources given a layout root.
        /// </summary>
        /// <param name="layoutRoot">The layout root.</param>
        public virtual void InitializeResources(Panel layoutRoot)
        {
            // This runs the resource step alone, for hosts that skip the full Initialize.
            ResourceHelper.InitializeResources(layoutRoot);
        }


        /// <summary>
        /// Initializes the touch devices.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        public virtual void InitializeTouchDevices(Control rootControl)
        {
            TouchInputManager.InitializeTouchDevices(rootControl);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Builds the locale paths.
        /// </summary>
        protected void BuildLocalePaths()
        {
            // The paths are built once; later calls keep the first set even if TableLocale changes
            // afterwards.
            if (FullLocalePath != null)
                return;

            var exeFolder = GetExecutableFolder();
            // With no executable folder all three paths stay null, and a later call tries again.
            if (string.IsNullOrEmpty(exeFolder))
                return;

            // TableLocale must be non-null here, or reading its Length throws.
            var fullLocale = TableLocale; // e.g. fr-CA
            var shortLocale = fullLocale;
            // The language part is cut only when a dash sits at index 2, so "fr-CA" gives "fr"
            // while "fra-CA" and "fr_CA" stay whole.
            if (shortLocale.Length > 2 && shortLocale[2] == '-')
                shortLocale = shortLocale.Substring(0, 2);

            // For example, "app" and "fr-CA" give "app/fr-CA/", "app/fr/" and "app/en/".
            FullLocalePath = exeFolder + "/" + fullLocale + "/";
            ShortLocalePath = exeFolder + "/" + shortLocale + "/";
            DefaultLocalePath = exeFolder + "/en/";
        }

        #endregion

        /// <summary>
        /// Generates a dictionary of strings that are localized by the current application locale.
        /// </summary>
        /// <param name="sourceStream">Application.strings read stream</param>
        protected void BuildLocalizedStringsDictionary(Stream sourceStream)
        {
            // Disposing the reader also closes the caller's stream.
            using (StreamReader sr = new StreamReader(sourceStream))
            {
                // Each call replaces the whole dictionary, so strings from an earlier load are
                // dropped.
                localizedStrings = new Dictionary<string, string>();

                // Read the file resource and populate languageStrings

                // Create a Regex to match all quoted string pairs from the text file
                Regex r = new Regex("([^\"\\\\]*(\\\\.[^\"\\\\]*)*)");
                string line = sr.ReadLine();
                while (null != line)
                {
                    // Every match can be empty, so a line with two quoted strings, such as "key" =
                    // "value", splits into a fixed number of pieces.
                    MatchCollection m = r.Matches(line);
                    // Lines that do not split into exactly eight matches, such as comments or
                    // blank lines, are skipped.
                    if (8 == m.Count)
                    {
                        // Match 1 holds the text of the first quoted string, and escaped quotes
                        // inside it become plain quotes.
                        string key = m[1].Value;
                        key = key.Replace("\\\"", "\"");

                        // Match 5 holds the text of the second quoted string on the line.
                        string value = m[5].Value;
                        // Add this string pair to the scratchpad
                        value = value.Replace("\\\"", "\"");

                        // Add throws on a duplicate key, so the strings file must not repeat a
                        // key.
                        localizedStrings.Add(key, value);
                    }

                    line = sr.ReadLine();
                } // while
            } // using
        }
    }
}
