/*
 * Parses a rectangular target region from one XML element holding regionID, X, Y, width and
 * height, stored as a Point and a Size. ActivityModel later fills LabelModels with the labels
 * naming this ID, and the manager wraps the model in a RectangleRegionControl.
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

namespace HotSpaces
{
    public class RectangleRegionModel : IRegionModel
    {
        private const string REGION_ID = "regionID";
        
        private const string X = "X";
        private const string Y = "Y";
        private const string WIDTH = "width";
        private const string HEIGHT = "height";

        private string m_ID;
        public string ID { get { return m_ID; } }

        private List<LabelModel> m_LabelModels;
        public List<LabelModel> LabelModels { get { return m_LabelModels; } }

        private Point m_Position;
        public Point Position { get { return m_Position; } }

        private Size m_Size;
        public Size Size { get { return m_Size; } }

        public RectangleRegionModel()
        {
            m_LabelModels = new List<LabelModel>();
        }

        /// <summary>
        /// Returns false if regionID or any of the four geometry attributes is missing. ID is set
        /// first, so it may already hold a value when the geometry is missing.
        /// </summary>
        public bool Deserialize( XElement root )
        {
            XAttribute id = root.Attribute( REGION_ID );
            if ( id == null )
                return false;

            m_ID = id.Value;

            XAttribute x = root.Attribute( X );
            XAttribute y = root.Attribute( Y );
            XAttribute width = root.Attribute( WIDTH );
            XAttribute height = root.Attribute( HEIGHT );
            
            // All four must be present; none has a default.
            if ( x == null || y == null || width == null || height == null )
                return false;

            // Parsed with the invariant culture; non-numeric text throws rather than returning
            // false.
            m_Position = new Point( Double.Parse( x.Value, CultureInfo.InvariantCulture ), Double.Parse( y.Value, CultureInfo.InvariantCulture ) );
            m_Size = new Size( Double.Parse( width.Value, CultureInfo.InvariantCulture ), Double.Parse( height.Value, CultureInfo.InvariantCulture ) );

            return true;
        }
    }
}
