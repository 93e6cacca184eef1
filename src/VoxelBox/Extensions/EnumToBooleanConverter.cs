using System;
using System.Globalization;
using System.Windows.Data;

namespace VoxelBox.Extensions
{
    /// <summary>
    /// Ties a group of radio buttons to an enum property: each button is checked
    /// when the property holds the value named by its ConverterParameter, and sets it when checked.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
