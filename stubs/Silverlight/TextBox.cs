// Plain stand-in for the Silverlight runtime: a text box that shows its text, sized as a TextBlock is.
namespace System.Windows.Controls
{
    public class TextBox : Control
    {
        readonly TextBlock block = new TextBlock();

        public TextBox() { SetChild(block); }

        public string Text { get { return block.Text; } set { block.Text = value; } }
        public TextAlignment TextAlignment { get { return block.TextAlignment; } set { block.TextAlignment = value; } }
        public TextWrapping TextWrapping { get { return block.TextWrapping; } set { block.TextWrapping = value; } }
    }
}
