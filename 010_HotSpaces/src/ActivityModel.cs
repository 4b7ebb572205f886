/*
 * Holds one question parsed from XML: a title, an optional background image path, a hint flag, the
 * draggable labels and the target regions. Deserialize reads the labels first and then the
 * regions. It attaches to each region every label whose end-region list names that region's ID, so
 * each region knows which labels belong in it. Region elements are sent to the rectangle, ellipse
 * or polygon model according to their element name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace HotSpaces
{
    public class ActivityModel
    {
        private const string SHOW_HINTS = "showHints";
        private const string TITLE = "Title";
        private const string BACKGROUND = "backgroundImage";
        private const string BLOCKS = "Blocks";
        private const string REGIONS = "Regions";
        private const string RECTANGLE = "Rectangle";
        private const string ELLIPSE = "Ellipse";
        private const string POLYGON = "Polygon";

        private string m_Name;
        public string Name { get { return m_Name; } }

        private string m_Background;
        public string Background { get { return m_Background; } }

        private List<LabelModel> m_LabelModels;
        public List<LabelModel> LabelModels { get { return m_LabelModels; } }

        private List<IRegionModel> m_RegionModels;
        public List<IRegionModel> RegionModels { get { return m_RegionModels; } }

        private bool m_ShowHints;
        public bool ShowHints { get { return m_ShowHints; } }

        public ActivityModel()
        {
            m_LabelModels = new List<LabelModel>();
            m_RegionModels = new List<IRegionModel>();
            // Hints default to on; only an explicit showHints attribute can turn them off.
            m_ShowHints = true;
        }

        /// <summary>
        /// Returns false as soon as any label or region fails to parse, leaving the lists holding
        /// whatever was added before that point. A present showHints must read true or false, since
        /// Boolean.Parse throws otherwise.
        /// </summary>
        public bool Deserialize( XElement root )
        {
            XAttribute showHints = root.Attribute( SHOW_HINTS );
            if ( showHints != null )
                m_ShowHints = Boolean.Parse( showHints.Value );

            XElement title = root.Element( TITLE );
            if ( title != null )
                m_Name = title.Value;

            XElement backgroundElement = root.Element( BACKGROUND );
            // An empty backgroundImage element leaves Background null, which the manager treats as
            // no image.
            if ( backgroundElement != null && backgroundElement.Value.Length > 0 )
                m_Background = backgroundElement.Value;

            // Blocks and Regions are read without a null check, so each question element is
            // expected to contain both.
            XElement blocksElement = root.Element( BLOCKS );
            foreach ( XElement blockElement in blocksElement.Elements() )
            {
                LabelModel label = new LabelModel();
                if ( !label.Deserialize( blockElement ) )
                    return false;
                m_LabelModels.Add( label );
            }

            // Labels must already be parsed here, because each region looks up its labels in
            // m_LabelModels.
            XElement regionsElement = root.Element( REGIONS );
            foreach ( XElement regionElement in regionsElement.Elements() )
            {
                IRegionModel region = null;
                if ( regionElement.Name == RECTANGLE )
                    region = new RectangleRegionModel();
                else if ( regionElement.Name == ELLIPSE )
                    region = new EllipseRegionModel();
                else if ( regionElement.Name == POLYGON )
                    region = new PolygonRegionModel();
                
                if ( region != null && !region.Deserialize( regionElement ) )
                    return false;

                // Elements other than Rectangle, Ellipse and Polygon are skipped instead of
                // failing the whole question.
                if ( region == null )
                    continue;

                // A label naming several region IDs joins each of those regions; a label with end
                // regions a and b appears in the LabelModels of both region a and region b.
                foreach ( LabelModel model in m_LabelModels )
                    if ( model.Regions.Contains( region.ID ) )
                        region.LabelModels.Add( model );

                m_RegionModels.Add( region );
            }

            return true;
        }
    }
}
