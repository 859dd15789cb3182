/*
 * Picks the text brush for an audio environment item from a WPF multi-binding: the selected item
 * gets full white, or the system highlight-text colour under high contrast, and all others get
 * white at 75% opacity.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RalveZa.UI.Converters
{
    public class AudioEnvSelectionTextColor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Selection needs exactly two bound values that compare equal; any other count, or
            // unequal values, gets the dimmed brush.
            if (2 == values.Count() && values[0].Equals(values[1]))
            {
                // Highlight the item if its the current selected audio environment..

                if (SystemParameters.HighContrast)
                {
                    // WPF brushes take System.Windows.Media.Color, so the System.Drawing colour is
                    // copied channel by channel.
                    System.Drawing.Color highlightText = System.Drawing.SystemColors.HighlightText;
                    return new SolidColorBrush(System.Windows.Media.Color.FromArgb(highlightText.A, highlightText.R, highlightText.G, highlightText.B));
                }
                else
                {
                    return new BrushConverter().ConvertFrom("#FFFFFF");
                }
            }
            else
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)) { Opacity = 0.75 };
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
