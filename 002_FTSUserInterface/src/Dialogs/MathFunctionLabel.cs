/*
 * A WPF label that shows one term of a function with an optional prefix and suffix, and marks
 * selection with a border.
 */
using System.Windows.Controls;
using System.Windows.Media;
using RalleLin.MathFunctions;

namespace FTSUserInterface.Dialogs
{
    using Colors = System.Windows.Media.Colors;

    internal sealed class MathFunctionLabel : Label
    {
        private bool _isSelected;

        internal MathFunctionLabel(IModelFunction func, string prefix, string suffix)
        {
            FontSize = 14;
            Background = new SolidColorBrush(Colors.White);
            BorderBrush = new SolidColorBrush(Colors.Black);
            BorderThickness = new System.Windows.Thickness(0);
            _isSelected = false;
            Function = func;
            // The shown text includes the prefix, such as "+ ", while FunctionName leaves it out;
            // FunctionName is used for the parameter explanation text.
            Content = prefix + func.ShortName() + suffix + func.PrintParameters();
            FunctionName = func.ShortName() + suffix + func.PrintParameters();
        }

        public IModelFunction Function
        {
            get;
            private set;
        }

        public string FunctionName
        {
            get;
            private set;
        }

        /// <summary>
        /// Selection is shown only through the border thickness: 2 when selected and 0 otherwise;
        /// setting the same value again does nothing.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        BorderThickness = new System.Windows.Thickness(2);
                    }
                    else
                    {
                        BorderThickness = new System.Windows.Thickness(0);
                    }
                }
            }
        }
    }
}
