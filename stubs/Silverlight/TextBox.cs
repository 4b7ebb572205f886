// Plain stand-in for the Silverlight runtime: a text box holds its text and raises TextChanged when it
// changes; the host types into it (TextBox.Type). Its size comes from its text as a TextBlock's does.
using System;
using System.Linq;

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs { }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Framework("Text", typeof(string), typeof(TextBox), "");
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Framework("TextWrapping", typeof(TextWrapping), typeof(TextBox), TextWrapping.NoWrap);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public bool AcceptsReturn { get; set; }
        public TextAlignment TextAlignment { get; set; }

        public event TextChangedEventHandler TextChanged;

        /// <summary>Typing from the host replaces the whole text, so a selection changes nothing here.</summary>
        public void SelectAll() { }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == TextProperty) TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var measure = new TextBlock { Text = Text, FontSize = FontSize, TextWrapping = TextWrapping };
            measure.Measure(availableSize);
            return new Size(measure.DesiredSize.Width + 8, Math.Max(measure.DesiredSize.Height, FontSize * 1.2) + 8);
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }

        /// <summary>The host's way in: the text box of this x:Name that shows (or, for "focused", the one with the focus) gets the text as typed.</summary>
        public static bool Type(string name, string text)
        {
            TextBox box = name == "focused" ? FocusTracker.Focused as TextBox
                : Application.Current?.RootVisual?.Descendants(true).OfType<TextBox>().LastOrDefault(b => b.Name == name);
            if (box == null) return false;
            FocusTracker.Move(box);
            box.Text = text;
            return true;
        }
    }
}
