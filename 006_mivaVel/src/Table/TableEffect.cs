using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Media.Animation;

namespace mivaVel.Table
{
    /// <summary>
    /// Table effect.
    /// </summary>
    public sealed class TableEffect
    {
        #region Member Variables and Data

        /// <summary>
        /// The table effect type.
        /// </summary>
        private TableEffectType m_type;

        /// <summary>
        /// The table effect sound.
        /// </summary>
        private MediaElement m_sound;

        /// <summary>
        /// The table effect background.
        /// </summary>
        private Brush m_background;

        /// <summary>
        /// The table effect font.
        /// </summary>
        private FontFamily m_font = new FontFamily("Comic Sans MS");

        /// <summary>
        /// The table effect text.
        /// </summary>
        private string m_sText = "";

        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Creates an instance of TableEffect.
        /// </summary>
        public TableEffect()
        {
        }

        /// <summary>
        /// Creates an instance of TableEffect with the given type, text, sound and background.
        /// </summary>
        /// <param name="type">Effect type</param>
        /// <param name="text">Text to show</param>
        /// <param name="sound">Sound to play</param>
        /// <param name="background">Background</param>
        public TableEffect(TableEffectType type, string text, MediaElement sound, Brush background)
        {
            // Font is not a parameter, so it keeps the field default of Comic Sans MS. A null text
            // replaces the empty-string default.
            m_type = type;
            m_sText = text;
            m_sound = sound;
            m_background = background;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the type of the table effect.
        /// </summary>
        /// <returns>Returns the type of the table effect.</returns>
        /// <param name="value">Sets the type of the table effect.</param>
        public TableEffectType Type
        {
            get { return m_type; }
            // Not validated; an integer cast to TableEffectType that names no member is stored as
            // is.
            set { m_type = value; }
        }

        /// <summary>
        /// Gets or sets the font to use on the Table.
        /// </summary>
        /// <returns>Returns font to use on the Table.</returns>
        /// <param name="value">Sets the font to use on the table.</param>
        public FontFamily Font
        {
            get { return m_font; }
            // Null is stored as given; nothing falls back to the default font.
            set { m_font = value; }
        }

        /// <summary>
        /// Gets or sets the text to feed back to the Table.
        /// </summary>
        /// <returns>Returns the text to return to the table.</returns>
        /// <param name="value">Sets the text to return to the table.</param>
        public string Text
        {
            get { return m_sText; }
            // Null is accepted here and in the constructor, so readers cannot count on the
            // empty-string default.
            set { m_sText = value; }
        }

        /// <summary>
        /// Gets/Sets the Sound of the TableEffect.
        /// </summary> 
        public MediaElement Sound
        {
            get { return m_sound; }
            // Holds the caller's MediaElement itself, so its playback state is shared with any
            // other holder.
            set { m_sound = value; }
        }

        /// <summary>
        /// Gets/Sets the Background of the TableEffect.
        /// </summary>
        public Brush Background
        {
            get { return m_background; }
            // Null when unset; the parameterless constructor leaves it null, as it does Sound.
            set { m_background = value; }
        }

        #endregion
    }
}
