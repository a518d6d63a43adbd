/*
 * Binds a radio button's checked state to a shared value. The button shows checked when the value
 * equals its ConverterParameter. Checking it writes that parameter back, while unchecking returns
 * Binding.DoNothing, so the source keeps its value.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace FTSUserInterface.Controllers.Helpers
{
    internal sealed class RadioButtonCheckedConverter : IValueConverter
    {
        #region Converter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = value.Equals(true);
            return (isChecked) ? parameter : Binding.DoNothing;
        }

        #endregion
    }
}
