/*
 * Declares the handler delegate for table effect events, whose arguments type comes from the Table
 * namespace.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using System.Windows.Threading;


using mivaVel.Content;
using System.Windows.Controls.Primitives;
using mivaVel.Overlay;
using mivaVel.Table;

namespace mivaVel.Controls
{
    public delegate void TableEffectEventHandler(object sender, mivaVel.Table.TableEffectEventArgs e);
}
