/*
 * Common shape of the three region models: an ID that labels name as their end region, the labels
 * belonging in it, a position, and XML parsing that reports success.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace HotSpaces
{
    public interface IRegionModel
    {
        string ID { get; }
        List<LabelModel> LabelModels { get; }
        Point Position { get; }

        bool Deserialize( XElement root );
    }
}
