using System;
using System.Windows.Data;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace ImageReveal
{
    /// <summary>
    /// Converts a string into display content: a cached picture as an Image, otherwise wrapped
    /// text, or a black Canvas if anything throws.
    /// </summary>
    public class CanvasConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // We get the DataContext passed by the value parameter here.
            // We look for a cached image matching the value.
            // If there is none, we pass back a wrapping text block showing the value.
            // If there is one, we create an image from it.
            // If anything fails, we pass back a black canvas.
            MainPage mp;
            BitmapImage bmp;

            try
            {
                // This cast only works while the application's root visual is a MainPage;
                // otherwise it throws and the black canvas is returned.
                mp = (MainPage)Application.Current.RootVisual;
                bmp = mp.GetImageFromCache((string)value);

                if (bmp == null)
                {
                    TextBlock t = new TextBlock();
                    t.TextWrapping = TextWrapping.Wrap;
                    t.Text = (string)value;

                    // The tooltip only hints at the length limit; the text is still shown in full
                    // however long it is.
                    if (parameter != null)
                    {
                        if (parameter.ToString().CompareTo("answer") == 0)
                            ToolTipService.SetToolTip(t, "Answer should not exceed 50 characters.");

                        if (parameter.ToString().CompareTo("questionText") == 0)
                            ToolTipService.SetToolTip(t, "Question should not exceed 125 characters.");
                    }
                    return t;
                }
                else
                {
                    Image i = new Image();
                    i.Source = bmp;
                    return i;
                }
            }
            catch (Exception)
            {
                // Any failure, including a value that is not a string, ends up here rather than
                // breaking the binding.
                Canvas c = new Canvas();
                c.Background = new SolidColorBrush(Colors.Black);                
                return c;
            }
                      
        }

        /// <summary>
        /// One-way only: binding back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
