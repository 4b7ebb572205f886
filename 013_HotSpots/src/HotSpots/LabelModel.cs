/*
 * Reads one label from a pair of XML elements. The X and Y attributes of the start element give
 * Start, and those of the end element give End. The start element also supplies the text, the
 * image and the audio settings. The constructor sets defaults, Deserialize fills the fields, and
 * the properties only expose them. Deserialize reports false when neither text nor image is
 * present; otherwise it pushes Start away from End when the two lie 60 or less apart.
 */
using System;
using System.Globalization;
using mivaVel.Extensions;
using System.Xml.Linq;
using System.Windows;
using mivaVel.Overlay;

namespace HotSpots
{
    public class LabelModel
    {
        #region Vars

        /// <summary>
        /// Attribute names are matched exactly, so audioMode and audioContent must keep their lower
        /// camel case in the XML.
        /// </summary>
        private const String TYPE = "Type", X = "X", Y = "Y", ANGLE = "Angle", TEXT = "Text",
                IMAGE = "Image", AUDIOMODE = "audioMode", AUDIOCONTENT = "audioContent";

        private String m_Text, m_Image;
        private Point m_Start, m_End;
        private AudioMode m_AudioMode;
        private String m_AudioContent;

        #endregion

        #region Properties

        public String Text
        {
            get { return m_Text; }
        }

        public String Image
        {
            get { return m_Image; }
        }

        public Point Start
        {
            get { return m_Start; }
        }

        public Point End
        {
            get { return m_End; }
        }

        public AudioMode AudioMode
        {
            get { return m_AudioMode; }
        }

        public String AudioContent
        {
            get { return m_AudioContent; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both points start at (0,0), so a missing X or Y attribute leaves that point at the
        /// origin.
        /// </summary>
        public LabelModel()
        {
            m_Start = new Point(0, 0);
            m_End = new Point(0, 0);
            m_AudioMode = default(AudioMode);

        }

        #endregion

        #region Methods

        public bool Deserialize(XElement startBlock, XElement endBlock)
        {
            XAttribute x = startBlock.Attribute(X);
            XAttribute y = startBlock.Attribute(Y);
            if (x != null && y != null)
            {
                // Invariant culture makes a value such as "12.5" parse the same under any system
                // locale.
                m_Start = new Point(Double.Parse(x.Value, CultureInfo.InvariantCulture), Double.Parse(y.Value, CultureInfo.InvariantCulture));
            }

            XAttribute xend = endBlock.Attribute(X);
            XAttribute yend = endBlock.Attribute(Y);
            if (xend != null && yend != null)
            {
                m_End = new Point(Double.Parse(xend.Value, CultureInfo.InvariantCulture), Double.Parse(yend.Value, CultureInfo.InvariantCulture));
            }

            XAttribute textA = startBlock.Attribute(TEXT);
            if (textA != null)
            {
                m_Text = textA.Value;
            }

            XAttribute imgA = startBlock.Attribute(IMAGE);
            if (imgA != null)
            {
                m_Image = imgA.Value;
            }

            // Position, text and image are already assigned when this returns false, so the
            // instance keeps those partial values.
            if (m_Text == null && m_Image == null)
            {
                return false;
            }

            XAttribute audioMode = startBlock.Attribute(AUDIOMODE);
            if (audioMode != null)
            {
                // Parsing ignores case, and audioContent is read only when an audioMode attribute
                // exists.
                m_AudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioMode.Value, true);

                XAttribute audioContent = startBlock.Attribute(AUDIOCONTENT);
                if (audioContent != null)
                {
                    m_AudioContent = audioContent.Value;
                }
            }

            // At 60 or less apart, the offset from End to Start is scaled by 61/distance. With
            // Start (30,40), End (0,0) and a distance of 50, the factor 1.22 moves Start to
            // (36.6,48.8).
            double distNumber = m_Start.Distance(m_End);
            if (distNumber <= 60)
            {
                double x11 = m_Start.X - m_End.X;
                double y11 = m_Start.Y - m_End.Y;
                double factor = 61 / distNumber;
                x11 = x11 * factor;
                y11 = y11 * factor;
                m_Start = new Point(m_End.X + x11, m_End.Y + y11);
            }

            return true;
        }

        #endregion
    }
}
