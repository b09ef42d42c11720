/*
 * Formats a bound DateTime with the "dd.MM.yyyy" pattern, day first with a literal dot. The value
 * must be a DateTime, and converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace ScrollOffsetBinding
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((DateTime)value).ToString("dd.MM.yyyy");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
