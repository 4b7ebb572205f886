// Plain stand-in for the Silverlight runtime: a tab control lays its tab headers out in a row and the
// selected tab's content below them; a press on a header selects its tab. Only the selected content is
// in the tree.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public class TabItem : Control
    {
        readonly TextBlock header = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };
        object header0;

        public TabItem() { SetChild(header); }

        /// <summary>
        /// The header appears as the ToString text of the value in a TextBlock, so an element set
        /// as Header does not appear as itself, unlike Silverlight, which displays a UIElement
        /// header as that element.
        /// </summary>
        public object Header { get { return header0; } set { header0 = value; header.Text = value?.ToString() ?? ""; } }
        public object Content { get; set; }

        internal override void OnMouseDownCore(MouseButtonEventArgs e)
        {
            e.Handled = true;
            for (UIElement p = VisualParent; p != null; p = p.VisualParent)
                if (p is TabControl t) { t.SelectedItem = this; return; }
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }

    [ContentProperty("Items")]
    public class TabControl : Control
    {
        readonly StackPanel headers = new StackPanel { Orientation = Orientation.Horizontal };
        readonly Border presenter = new Border();
        int selectedIndex = -1;

        public TabControl()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.Children.Add(headers);
            grid.Children.Add(presenter);
            presenter.SetValue(Grid.RowProperty, 1);
            SetChild(grid);
            Items = new ObservableCollection<object>();
            Items.CollectionChanged += (s, e) =>
            {
                headers.Children.Clear();
                foreach (var t in Items.OfType<TabItem>()) headers.Children.Add(t);
                if (selectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
            };
        }

        public ObservableCollection<object> Items { get; private set; }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                foreach (var t in Items.OfType<TabItem>()) t.Background = t == SelectedItem ? new SolidColorBrush(Colors.White) : null;
                // Content that is not a UIElement, such as a plain string, shows nothing in this
                // stub, unlike Silverlight, which displays such content as text.
                presenter.Child = (SelectedItem as TabItem)?.Content as UIElement;
            }
        }
    }
}
