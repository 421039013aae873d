using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SetupRST.Views
{
    /// <summary>
    /// Turns a resource key held by a view model (a step's DataTemplate, a CloseInformationKey)
    /// into the application resource of that name.
    /// </summary>
    public class ResourceKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string key ? Application.Current.TryFindResource(key) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
