/*
 * Parses one activity from an XML element into a name, an optional background image reference and
 * a list of label models. Each label pairs a block under the start element with the block at the
 * same position under the end element. Deserialize is the only code that fills the fields.
 * ContentLoader creates an empty instance for each mapping and calls it once, and drops the
 * instance when it returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.Windows;
using mivaVel.Overlay;

namespace HotSpots
{
    /// <summary>
    /// This class is the storage class/parser for an activity,
    /// which is a collection of draggable labels to be matched up.
    /// </summary>
    public class ActivityModel
    {
        #region Private

        #region Constants

        private const string NAME = "name";
        private const string START = "start";
        private const string BACKGROUND = "Background";
        private const string END = "end";
        private const string BLOCK = "block";

        #endregion

        private string m_Name;
        private string m_Background;
        private List<LabelModel> m_LabelModels;

        #endregion

        #region Public

        #region Properties

        public string Name
        {
            get { return m_Name; }
        }

        public string Background
        {
            get { return m_Background; }
        }

        public List<LabelModel> LabelModels
        {
            get { return m_LabelModels; }
        }

        #endregion

        #region Constructor

        public ActivityModel()
        {
            m_LabelModels = new List<LabelModel>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false when start or end is missing or their block counts differ, and the
        /// background is not read in that case. For example, 3 start blocks against 2 end blocks
        /// fail before any label exists. The name is read before these checks, so it can be set
        /// even on failure.
        /// </summary>
        public bool Deserialize(XElement root)
        {
            XAttribute nameAttribute = root.Attribute(NAME);
            if(nameAttribute != null)
            {
                m_Name = nameAttribute.Value;
            }
           
            XElement start = root.Element(START);
            XElement end = root.Element(END);

            if (start == null || end == null)
            {
                return false;
            }

            List<XElement> sourceList = new List<XElement>(start.Elements(BLOCK));
            List<XElement> targetList = new List<XElement>(end.Elements(BLOCK));

            if (sourceList.Count() != targetList.Count())
            {
                return false;
            }

            XAttribute background = start.Attribute(BACKGROUND);
            // A missing or empty Background attribute leaves m_Background null, which
            // HotSpotsManager reads as no custom background.
            if(background != null && background.Value.Length > 0)
            {
                m_Background = background.Value;
            }

            for (int i = 0; i < sourceList.Count(); i++)
            {
                XElement sourceElement = sourceList[i];
                XElement targetElement = targetList[i];
                
                LabelModel labelModel = new LabelModel();
                // Blocks pair strictly by index, so the order of blocks in start must match the
                // order in end. The method stops at the first pair that fails, and labels already
                // added stay in LabelModels.
                if (!labelModel.Deserialize(sourceElement, targetElement))
                {
                    return false;
                }

                m_LabelModels.Add(labelModel);
            }

            return true;
        }

        #endregion

        #endregion
    }
}
