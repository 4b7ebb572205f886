/*
 * Parses a polygon target region from a comma-separated list of coordinates. The smallest X and
 * the smallest Y over all points become Position, and the stored points are shifted to be relative
 * to it, so the outline starts at the region's own origin.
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
    public class PolygonRegionModel : IRegionModel
    {
        private const string REGION_ID = "regionID";
        private const string POINTS = "Points";
        private const char DELIMITER = ',';
        private const int MIN_NUMBER_OF_COORDINATES = 6;

        private string m_ID;
        public string ID { get { return m_ID; } }

        private List<LabelModel> m_LabelModels;
        public List<LabelModel> LabelModels { get { return m_LabelModels; } }

        private Point m_Position;
        public Point Position { get { return m_Position; } }

        private List<Point> m_Points;
        public List<Point> Points { get { return m_Points; } }

        public PolygonRegionModel()
        {
            m_LabelModels = new List<LabelModel>();
            m_Points = new List<Point>();
        }

        public bool Deserialize( XElement root )
        {
            XAttribute id = root.Attribute( REGION_ID );
            if ( id == null )
                return false;

            m_ID = id.Value;

            XAttribute points = root.Attribute( POINTS );
            if ( points == null )
                return false;

            // Expects bare x,y pairs separated by commas: an odd count, or fewer than six numbers
            // (under three points), fails.
            String[] coordinateArray = points.Value.Split( DELIMITER );
            if ( ( coordinateArray.Length % 2 ) != 0 || coordinateArray.Length < MIN_NUMBER_OF_COORDINATES )
                return false;

            // Starting at double.MaxValue means the first point always lowers both coordinates.
            m_Position = new Point( double.MaxValue, double.MaxValue );
            for ( int i = 0; i < coordinateArray.Length / 2; i++ )
            {
                Point point = new Point( Double.Parse( coordinateArray[ i * 2 ], CultureInfo.InvariantCulture ), Double.Parse( coordinateArray[ i*2 + 1 ], CultureInfo.InvariantCulture ) );

                // The X and Y minima are tracked separately, so Position can be a corner that no
                // point lies on.
                if ( point.X < m_Position.X )
                    m_Position.X = point.X;
                if ( point.Y < m_Position.Y )
                    m_Position.Y = point.Y;

                m_Points.Add( point );
            }

            // For example, 10,20,30,5,15,40 gives Position (10, 5) and points (0, 15), (20, 0) and
            // (5, 35).
            for ( int i = 0; i < m_Points.Count; i++ )
            {
                m_Points[ i ] = new Point( m_Points[ i ].X - m_Position.X, m_Points[ i ].Y - m_Position.Y );
            }

            return true;
        }
    }
}
