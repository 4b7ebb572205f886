// Plain stand-in for the Silverlight SDK's DataGrid: a header row and a row a item (the item is the
// row's DataContext), each cell made from its column's template. A press on a cell selects its row
// (SelectionChanged) and makes the cell current (CurrentCellChanged); a press on the current cell,
// or BeginEdit, puts the cell's editing template in its place (BeginningEdit), and leaving the cell
// puts the display back (CellEditEnded). ItemsSource follows the changes of an observable collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum DataGridEditAction { Cancel, Commit }

    public class DataGridBeginningEditEventArgs : EventArgs
    {
        public DataGridBeginningEditEventArgs(DataGridColumn column, DataGridRow row) { Column = column; Row = row; }
        public DataGridColumn Column { get; private set; }
        public DataGridRow Row { get; private set; }
        public bool Cancel { get; set; }
    }

    public class DataGridCellEditEndedEventArgs : EventArgs
    {
        public DataGridCellEditEndedEventArgs(DataGridColumn column, DataGridRow row, DataGridEditAction editAction) { Column = column; Row = row; EditAction = editAction; }
        public DataGridColumn Column { get; private set; }
        public DataGridRow Row { get; private set; }
        public DataGridEditAction EditAction { get; private set; }
    }

    public abstract class DataGridColumn : DependencyObject
    {
        public object Header { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>Star widths share the grid's width; any other column is 100 px wide in the stand-in.</summary>
        public GridLength Width { get; set; } = GridLength.Auto;

        internal abstract FrameworkElement Display();
        internal virtual FrameworkElement Editing() { return null; }
    }

    /// <summary>
    /// No editing element is made for a text column in this stub, so BeginEdit on one returns
    /// false, unlike Silverlight, where a text column edits its value in a TextBox.
    /// </summary>
    public class DataGridTextColumn : DataGridColumn
    {
        public Binding Binding { get; set; }

        internal override FrameworkElement Display()
        {
            var t = new TextBlock { Margin = new Thickness(4) };
            if (Binding != null) BindingOperations.Set(t, TextBlock.TextProperty, Binding);
            return t;
        }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }

        internal override FrameworkElement Display() { return (FrameworkElement)CellTemplate?.LoadContent() ?? new TextBlock(); }
        internal override FrameworkElement Editing() { return (FrameworkElement)CellEditingTemplate?.LoadContent(); }
    }

    public class DataGridRow : Grid { }

    public class DataGridCell : ContentControl
    {
        internal DataGrid Owner;
        internal int Row, Column;

        internal override void OnMouseDownCore(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Owner.Press(Row, Column);
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }

    public class DataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Framework("ItemsSource", typeof(IEnumerable), typeof(DataGrid), null, LayoutEffect.None);

        readonly StackPanel panel = new StackPanel();
        readonly List<DataGridRow> rows = new List<DataGridRow>();
        INotifyCollectionChanged observed;
        List<object> items = new List<object>();
        int selectedIndex = -1;
        DataGridColumn currentColumn;
        DataGridCell editing;

        public DataGrid()
        {
            Columns = new ObservableCollection<DataGridColumn>();
            SetChild(panel);
        }

        /// <summary>
        /// Adding or removing columns rebuilds nothing here; the rows take up the column list only
        /// when the items next change, while Silverlight updates the grid at once.
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns { get; private set; }
        /// <summary>
        /// Stored but never read, and false by default, so no columns are generated from the items'
        /// properties, unlike Silverlight, where it defaults to true and does generate them.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }
        public bool IsReadOnly { get; set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler<EventArgs> CurrentCellChanged;
        public event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;
        public event EventHandler<DataGridCellEditEndedEventArgs> CellEditEnded;

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
            set { SelectedIndex = items.IndexOf(value); }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value >= items.Count) value = -1;
                if (value == selectedIndex) return;
                CommitEdit();
                object old = SelectedItem;
                selectedIndex = value;
                ShowSelection();
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old },
                    SelectedItem == null ? new object[0] : new[] { SelectedItem }) { OriginalSource = this });
                if (value >= 0 && currentColumn != null) CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DataGridColumn CurrentColumn
        {
            get { return currentColumn; }
            set
            {
                if (value == currentColumn) return;
                CommitEdit();
                currentColumn = value;
                CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing in this stub, which has no scrolling; Silverlight scrolls the given item
        /// and column into view.
        /// </summary>
        public void ScrollIntoView(object item, DataGridColumn column) { }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != ItemsSourceProperty) return;
            if (observed != null) observed.CollectionChanged -= ItemsChanged;
            observed = newValue as INotifyCollectionChanged;
            if (observed != null) observed.CollectionChanged += ItemsChanged;
            SelectedIndex = -1;
            Build();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            object selected = SelectedItem;
            Build();
            int index = items.IndexOf(selected);
            if (index != selectedIndex && index >= 0) { selectedIndex = index; ShowSelection(); }
            else if (index < 0) SelectedIndex = -1;
        }

        DataGridRow Row(Func<int, FrameworkElement> cell)
        {
            var row = new DataGridRow();
            for (int i = 0; i < Columns.Count; i++)
            {
                GridLength w = Columns[i].Width;
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = w.IsStar ? w : new GridLength(100) });
                FrameworkElement c = cell(i);
                c.SetValue(Grid.ColumnProperty, i);
                row.Children.Add(c);
            }
            return row;
        }

        void Build()
        {
            editing = null;
            int selected = selectedIndex;
            items = ItemsSource == null ? new List<object>() : ItemsSource.Cast<object>().ToList();
            panel.Children.Clear();
            rows.Clear();
            panel.Children.Add(Row(i => new TextBlock { Text = Columns[i].Header?.ToString() ?? "", Margin = new Thickness(4), FontWeight = FontWeights.Bold }));
            for (int r = 0; r < items.Count; r++)
            {
                int at = r;
                DataGridRow row = Row(i => new DataGridCell { Owner = this, Row = at, Column = i, Content = Columns[i].Display() });
                row.DataContext = items[r];
                rows.Add(row);
                panel.Children.Add(row);
            }
            ShowSelection();
        }

        void ShowSelection()
        {
            for (int r = 0; r < rows.Count; r++) rows[r].Background = r == selectedIndex ? new SolidColorBrush(Color.FromArgb(255, 0xBA, 0xDC, 0xF0)) : null;
        }

        /// <summary>A press on a cell: the edit elsewhere ends, the row is selected and the column made current; a press on the current cell edits it.</summary>
        internal void Press(int row, int column)
        {
            if (editing != null && (editing.Row != row || editing.Column != column)) CommitEdit();
            bool current = selectedIndex == row && currentColumn == Columns[column];
            if (selectedIndex != row)
            {
                currentColumn = Columns[column];
                SelectedIndex = row;
            }
            else CurrentColumn = Columns[column];
            if (current) BeginEdit();
        }

        public bool BeginEdit()
        {
            if (editing != null) return true;
            if (IsReadOnly || selectedIndex < 0 || currentColumn == null || currentColumn.IsReadOnly) return false;
            int column = Columns.IndexOf(currentColumn);
            var cell = rows[selectedIndex].Children.OfType<DataGridCell>().First(c => c.Column == column);
            var args = new DataGridBeginningEditEventArgs(currentColumn, rows[selectedIndex]);
            BeginningEdit?.Invoke(this, args);
            FrameworkElement editor = args.Cancel ? null : currentColumn.Editing();
            if (editor == null) return false;
            cell.Content = editor;
            BindingOperations.Refresh(cell);
            editing = cell;
            var control = editor.Descendants().OfType<Control>().FirstOrDefault();
            if (control != null) FocusTracker.Move(control);
            return true;
        }

        /// <summary>Ends the edit in progress: the display template comes back and CellEditEnded is raised.</summary>
        public bool CommitEdit()
        {
            DataGridCell cell = editing;
            if (cell == null) return true;
            editing = null;
            if (FocusTracker.Contains(cell, FocusTracker.Focused)) FocusTracker.Move(this);
            cell.Content = Columns[cell.Column].Display();
            BindingOperations.Refresh(cell);
            CellEditEnded?.Invoke(this, new DataGridCellEditEndedEventArgs(Columns[cell.Column], rows[cell.Row], DataGridEditAction.Commit));
            return true;
        }
    }
}
