// Plain stand-in for the Silverlight runtime: check boxes and radio buttons. A click toggles IsChecked
// before Click is raised; Checked and Unchecked follow IsChecked; a radio button unchecks the others of
// its GroupName in the same tree.
using System;
using System.Collections.Generic;

namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Framework("IsChecked", typeof(bool?), typeof(ToggleButton), (bool?)false, LayoutEffect.Render);

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        /// <summary>Room for the box or circle before the content.</summary>
        internal override Thickness Inset { get { return Sum(base.Inset, new Thickness(18, 0, 0, 0)); } }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        protected virtual void OnToggle() { IsChecked = IsChecked != true; }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != IsCheckedProperty) return;
            bool on = (bool?)newValue == true;
            if (on) OnChecked();
            (on ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal virtual void OnChecked() { }
    }
}

namespace System.Windows.Controls
{
    public class CheckBox : Primitives.ToggleButton { }

    public class RadioButton : Primitives.ToggleButton
    {
        public string GroupName { get; set; }

        protected override void OnToggle() { IsChecked = true; }

        internal override void OnChecked()
        {
            UIElement root = this;
            while (root.VisualParent != null) root = root.VisualParent;
            var others = new List<RadioButton>();
            Collect(root, others);
            foreach (var r in others)
                if (r != this && r.GroupName == GroupName) r.IsChecked = false;
        }

        static void Collect(UIElement e, List<RadioButton> into)
        {
            if (e is RadioButton r) into.Add(r);
            foreach (var c in e.VisualChildren) Collect(c, into);
        }
    }
}
