namespace FTSUserInterface.Controls
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;

    public partial class NumericInputControl : TextBox
    {
        #region Dependency Properties

        /// <summary>
        ///     Dependency Property for number of decimals
        /// </summary>
        public static readonly DependencyProperty NumberOfDecimalsProperty =
            DependencyProperty.Register("NumberOfDecimals",
                                        typeof(int),
                                        typeof(NumericInputControl),
                                        new PropertyMetadata(1, OnNumberOfDecimalsChanged));

        /// <summary>
        ///     Dependency Property for auto select
        /// </summary>
        public static readonly DependencyProperty AutoSelectProperty =
            DependencyProperty.Register("AutoSelect",
                typeof(bool),
                typeof(NumericInputControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HotTrackProperty =
            DependencyProperty.Register("HotTrack",
                typeof(bool),
                typeof(NumericInputControl),
                new PropertyMetadata(false));

        /// <summary>
        ///     Dependency Property for value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                                        typeof(double),
                                        typeof(NumericInputControl),
                                        new PropertyMetadata(double.NaN, OnValueChanged, CoerceNewValue));

        /// <summary>
        ///     Dependency Property for minimum value
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue",
                                        typeof(double),
                                        typeof(NumericInputControl),
                                        new PropertyMetadata(double.MinValue));

        /// <summary>
        ///     Dependency Property for maximum value
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue",
                                        typeof(double),
                                        typeof(NumericInputControl),
                                        new PropertyMetadata(double.MaxValue));

        #endregion Dependency Properties

        #region Construction

        /// <summary>
        ///     Constructor
        /// </summary>
        public NumericInputControl()
        {
            InitializeComponent();
            // The culture must be set before any input arrives, because its setter also builds the
            // pattern of disallowed characters.
            Culture = CultureInfo.InvariantCulture;
            // This overrides the registered default of 1, so a new control formats with "F4"
            // unless the XAML sets NumberOfDecimals.
            NumberOfDecimals = 4;

            PreviewKeyDown += NumericInputControl_PreviewKeyDown;

            LostFocus += NumericInputControl_LostFocus;
            GotFocus += NumericInputControl_GotFocus;
            PreviewMouseLeftButtonUp += NumericInputControl_PreviewMouseLeftButtonUp;
            PreviewTextInput += NumericInputControl_PreviewTextInput;
            TextChanged += NumericInputControl_TextChanged;

            DataObject.AddPastingHandler(this, OnPasteDataIntoControl);
        }

        void NumericInputControl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the input as handled drops characters the pattern rejects before they reach
            // the text.
            e.Handled = !IsTextAllowed(e.Text);
        }

        #endregion Construction

        void NumericInputControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // With HotTrack on, every text change, including one made from code, commits the value
            // straight away instead of waiting for Enter or loss of focus.
            if(HotTrack)
            {
                _isHotTracking = true;
                try
                {
                    ReadoutValue();
                }
                finally
                {
                    _isHotTracking = false;
                }
            }
        }

        #region Event handling

        /// <summary>
        ///     Handles the <see cref="KeyDown" /> event, to intercept the enter key and commit the entered value..
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> describing the event.</param>
        void NumericInputControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                ReadoutValue();
            }
        }
        #endregion Event handling

        #region Verify input

        /// <summary>
        ///     Checks if the entered text
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            // A new Regex is built for each call, so a change of Culture takes effect on the next
            // keystroke.
            var regex = new Regex(_regularExpressionForDisallowedCharacters);
            return !regex.IsMatch(text);
        }

        /// <summary>
        ///     Called if the user copy pastes data into the control. Checks if the data is coorrect.
        /// </summary>
        private void OnPasteDataIntoControl(object sender, DataObjectPastingEventArgs e)
        {
            if(e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));

                if(!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Any paste that carries no string data is rejected outright.
                e.CancelCommand();
            }
        }

        #endregion Verify input

        #region Properties

        /// <summary>
        ///     Gets or sets the culture information to use for casting the input string to double.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return _culture;
            }

            set
            {
                _culture = value;
                // Digits, the culture's decimal separator and the minus sign are allowed anywhere
                // and any number of times. For the invariant culture the pattern is "[^0-9.-]+".
                // The separator is not escaped, so inside the brackets it stands for itself.
                _regularExpressionForDisallowedCharacters = "[^0-9" + _culture.NumberFormat.NumberDecimalSeparator + "-]+";
            }
        }

        /// <summary>
        ///     Gets or sets the number of decimals.
        /// </summary>
        public int NumberOfDecimals
        {
            get
            {
                return (int)GetValue(NumberOfDecimalsProperty);
            }

            set
            {
                SetValue(NumberOfDecimalsProperty, value);
            }
        }

        /// <summary>
        ///  Numbers of decimals dependency property changed callback.
        /// </summary>
        /// <param name="element">The element and property changed.</param>
        /// <param name="e">The event</param>
        private static void OnNumberOfDecimalsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (int)e.NewValue;
            var control = element as NumericInputControl;
            // A negative count is clamped to 0, so the format string is always "F0" or higher.
            var decimals = System.Math.Max(newValue, 0);
            control._formatString = string.Format("F{0:D}", decimals);
        }

        /// <summary>
        ///     Gets or sets the flag for select all when entering the control.
        /// </summary>
        public bool AutoSelect
        {
            get
            {
                return (bool)GetValue(AutoSelectProperty);
            }

            set
            {
                SetValue(AutoSelectProperty, value);
            }
        }

        /// <summary>
        ///  Called when the control gets focus.
        /// </summary>
        /// <param name="sender">The control</param>
        /// <param name="e">The event.</param>
        void NumericInputControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if(AutoSelect)
            {
                SelectAll();
            }
        }

        /// <summary>
        ///  Called when the preview of the left button up.
        /// </summary>
        /// <param name="sender">The control</param>
        /// <param name="e">The event.</param>
        void NumericInputControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(AutoSelect)
            {                
                SelectAll();
            }
        }

        /// <summary>
        ///     Gets or sets the hot track flag.
        /// </summary>
        public bool HotTrack
        {
            get
            {
                return (bool)GetValue(HotTrackProperty);
            }

            set
            {
                SetValue(HotTrackProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the value.
        /// </summary>
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }

            set
            {
                // The value is coerced here and again by the registered CoerceNewValue callback,
                // so the limits are applied twice.
                SetValue(ValueProperty, CoerceNewValue(this, value));
            }
        }

        /// <summary>
        ///     Reads out the input of the text box and parses it to a double. Values that do not match the string format are discarded.
        /// </summary>
        private void ReadoutValue()
        {
            var newValue = ParseStringToDouble(this.Text);
            // For example, with 4 decimals this is 0.00005; a parsed change smaller than that is
            // ignored, so retyping the displayed value does not reset Value.
            var maxRoundoffError = 0.5 * System.Math.Pow(10, -this.NumberOfDecimals);

            // Value starts as NaN, so any comparison would fail; a NaN Value is always replaced.
            if(double.IsNaN(this.Value) || System.Math.Abs(newValue - this.Value) > maxRoundoffError)
            {
                this.Value = newValue;
            }
        }

        /// <summary>
        ///     Called if the control is lost focus.
        /// </summary>
        /// <param name="sender">The control</param>
        /// <param name="e">The event.</param>
        void NumericInputControl_LostFocus(object sender, RoutedEventArgs e)
        {
            ReadoutValue();
        }

        /// <summary>
        ///     Called if the value is changed.
        /// </summary>
        /// <param name="element">The element and property changed.</param>
        /// <param name="e">The event</param>
        private static void OnValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (double)e.NewValue;
            UpdateTextWithValue(element, newValue);
        }

        /// <summary>
        ///     Called if a new value should be assigned. This method checks if the new value is withing the limits.
        /// </summary>
        private static object CoerceNewValue(DependencyObject d, object baseValue)
        {
            var value = (double)baseValue;
            var element = d as NumericInputControl;
            // Min is applied before Max, so if the minimum is above the maximum the result is the
            // maximum.
            value = System.Math.Max(element.MinimumValue, value);
            value = System.Math.Min(element.MaximumValue, value);

            // When clamping changes the value, the text is rewritten even if Value itself ends up
            // unchanged, so typed out-of-range text snaps back to the limit.
            if(value != (double)baseValue)
            {
                UpdateTextWithValue(element, value);
            }

            return value;
        }

        /// <summary>
        ///     Parses a string into a double.
        /// </summary>
        /// <param name="text">The string to parse.</param>
        /// <returns>The parsed value, or 0.0 if parsing was not successful.</returns>
        private double ParseStringToDouble(string text)
        {
            var newValue = 0.0;
            // A failed parse leaves 0.0, so text such as "-" or "1.2.3" is read as 0, then
            // clamped.
            double.TryParse(text, NumberStyles.Number, _culture.NumberFormat, out newValue);
            return newValue;
        }

        /// <summary>
        ///     Update the text with formatted string.
        /// </summary>
        /// <param name="element">The element and property changed.</param>
        /// <param name="newValue">The new value to set.</param>
        private static void UpdateTextWithValue(DependencyObject element, double newValue)
        {
            var control = element as NumericInputControl;
            if(control._isHotTracking)
                return;
            var newText = newValue.ToString(control._formatString, control.Culture);

            // Writing only changed text avoids a TextChanged loop while HotTrack is on.
            if(!newText.Equals(control.Text))
                control.Text = newText;
        }

        /// <summary>
        ///     Gets or sets the minimum value.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                return (double)GetValue(MinimumValueProperty);
            }

            set
            {
                SetValue(MinimumValueProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the maximum value.
        /// </summary>
        public double MaximumValue
        {
            get
            {
                return (double)GetValue(MaximumValueProperty);
            }

            set
            {
                SetValue(MaximumValueProperty, value);
            }
        }

        #endregion Properties

        #region Local data

        private string _regularExpressionForDisallowedCharacters;
        private CultureInfo _culture;
        private string _formatString;
        private bool _isHotTracking;
        #endregion Local data
    }
}
