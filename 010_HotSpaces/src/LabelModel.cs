/*
 * Parses one draggable label from XML: its text or image, a start position, optional audio, and
 * the IDs of the regions it belongs in. ActivityModel matches those IDs against region IDs to tell
 * each region which labels it should receive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using mivaVel.Overlay;

namespace HotSpaces
{
    public class LabelModel
    {
        private const string TEXT = "text";
        private const string IMAGE = "Image";
        private const string X = "X";
        private const string Y = "Y";
        private const string END_REGIONS = "EndRegions";
        private const string END_REGION = "endRegion";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";

        private string m_Text;
        public string Text { get { return m_Text; } }

        private string m_Image;
        public string Image { get { return m_Image; } }

        private List<String> m_Regions;
        public List<string> Regions { get { return m_Regions; } }

        private Point m_Position;
        public Point Position { get { return m_Position; } }

        private AudioMode m_AudioMode;
        public AudioMode AudioMode { get { return m_AudioMode; } }

        private string m_AudioContent;
        public string AudioContent { get { return m_AudioContent; } }

        public LabelModel()
        {
            m_Regions = new List<string>();
        }

        /// <summary>
        /// Returns false when the label has neither text nor Image, or lacks X or Y. An empty text
        /// attribute still counts as text, because only a missing attribute leaves the field null.
        /// </summary>
        public bool Deserialize( XElement root )
        {
            XAttribute text = root.Attribute( TEXT );
            if ( text != null )
            {
                m_Text = text.Value;
            }
            XAttribute image = root.Attribute( IMAGE );
            if ( image != null )
            {
                m_Image = image.Value;
            }

            if ( m_Text == null && m_Image == null )
            {
                return false;
            }

            XAttribute x = root.Attribute( X );
            XAttribute y = root.Attribute( Y );

            if ( x == null || y == null )
                return false;

            // Coordinates use the invariant culture and throw on non-numeric text.
            m_Position = new Point( Double.Parse( x.Value, CultureInfo.InvariantCulture ), Double.Parse( y.Value, CultureInfo.InvariantCulture ) );

            XAttribute audioMode = root.Attribute( AUDIOMODE );

            // With no audioMode attribute the mode keeps the enum's default value; audioContent is
            // read only when a mode is given.
            if ( audioMode != null )
            {
                m_AudioMode = (AudioMode) Enum.Parse( typeof( AudioMode ), audioMode.Value, true );
                XAttribute audioContent = root.Attribute( AUDIOCONTENT );
                if ( audioContent != null )
                {
                    m_AudioContent = audioContent.Value;
                }
            }

            XElement endRegions = root.Element( END_REGIONS );

            // An EndRegions child takes precedence. The text of each of its child elements,
            // whatever their names, becomes a region ID, and the endRegion attribute is then
            // ignored. A label with neither belongs in no region.
            if ( endRegions != null )
            {
                foreach ( XElement regions in endRegions.Elements() )
                    m_Regions.Add( regions.Value );
            }
            else
            {
                XAttribute endRegionAttribute = root.Attribute( END_REGION );
                if ( endRegionAttribute != null )
                    m_Regions.Add( endRegionAttribute.Value );
            }

            return true;
        }
    }
}
