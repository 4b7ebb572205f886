// Plain stand-in for the Silverlight runtime: a combo box shows its selected item's text; a press on it
// opens the list of its items below it and a press on an item selects it (SelectionChanged) and closes
// the list. Items come from XAML (ComboBoxItem) or from ItemsSource with DisplayMemberPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public class ComboBoxItem : ContentControl
    {
        internal ComboBox Owner;

        internal override void OnMouseDownCore(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (Owner != null) Owner.Choose(this);
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }

    [ContentProperty("Items")]
    public class ComboBox : Control
    {
        readonly StackPanel panel = new StackPanel();
        readonly TextBlock shown = new TextBlock { Margin = new Thickness(4) };
        IEnumerable itemsSource;
        int selectedIndex = -1;
        bool open;

        public ComboBox()
        {
            Items = new ObservableCollection<object>();
            ((ObservableCollection<object>)Items).CollectionChanged += (s, e) => Build();
            SetChild(panel);
            Build();
        }

        public IList Items { get; private set; }
        public string DisplayMemberPath { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            // Setting ItemsSource here just hides Items and rebuilds the list, whereas Silverlight
            // throws InvalidOperationException if Items is not empty. Changes inside an observable
            // ItemsSource are not watched here, so the list and the shown text catch up only on
            // the next Build, unlike Silverlight, which follows INotifyCollectionChanged.
            set { itemsSource = value; selectedIndex = -1; Build(); }
        }

        List<object> All { get { return itemsSource != null ? itemsSource.Cast<object>().ToList() : Items.Cast<object>().ToList(); } }

        public object SelectedItem
        {
            get { var all = All; return selectedIndex >= 0 && selectedIndex < all.Count ? all[selectedIndex] : null; }
            set { SelectedIndex = All.IndexOf(value); }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                object old = SelectedItem;
                selectedIndex = value;
                Build();
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old },
                    SelectedItem == null ? new object[0] : new[] { SelectedItem }) { OriginalSource = this });
            }
        }

        string Text(object item)
        {
            if (item is ContentControl c) return c.Content?.ToString() ?? "";
            if (item != null && !string.IsNullOrEmpty(DisplayMemberPath)) return item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? "";
            return item?.ToString() ?? "";
        }

        void Build()
        {
            shown.Text = Text(SelectedItem);
            foreach (var i in panel.Children.OfType<ComboBoxItem>()) i.Owner = null;
            panel.Children.Clear();
            panel.Children.Add(shown);
            // The open list's rows go into the combo box's own panel under the shown text, so its
            // measured height grows while it is open, unlike Silverlight, which shows the
            // drop-down in a popup over other content.
            if (!open) return;
            foreach (object item in All)
            {
                var row = item as ComboBoxItem;
                if (row == null) row = new ComboBoxItem { Content = Text(item) };
                else if (row.VisualParent != null) ((Panel)row.VisualParent).Children.Remove(row);
                row.Owner = this;
                panel.Children.Add(row);
            }
        }

        internal void Choose(ComboBoxItem row)
        {
            open = false;
            int i = Items.IndexOf(row);
            SelectedIndex = i >= 0 ? i : panel.Children.IndexOf(row) - 1;
            Build();
        }

        internal override void OnMouseDownCore(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            e.Handled = true;
            open = !open;
            Build();
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }
}
