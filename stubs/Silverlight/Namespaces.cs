// Plain stand-in for the Silverlight runtime: namespaces that the project's using directives name but
// from which it calls nothing. Each holds one empty type of Silverlight's so that the namespace exists.
namespace System.Windows.Ink
{
    public sealed class StrokeCollection { }
}

namespace System.Windows.Documents
{
    public abstract class Inline : DependencyObject { }
}

namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer : DependencyObject { }
}

namespace System.Windows.Printing
{
    public sealed class PrintDocument { }
}
