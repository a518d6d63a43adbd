/*
 * Holds a double between Minimum and Maximum in a TextBox and shows it with DecimalPlaces
 * decimals. KeyPress filters typed characters. TextChanged parses the text and either stores it in
 * CurrentValue or puts back the last accepted text. The mouse wheel steps Value by Increment. Code
 * that sets Value goes through SetNewValue, which checks the range and then rewrites Text, so the
 * text handler runs again on the formatted string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace FTSGUI
{
    public class NumericBoxControl : TextBox
    {
        private IContainer components;
        /// <summary>
        /// Defaults to the whole double range, so no value is rejected until Minimum or Maximum is
        /// set.
        /// </summary>
        protected double MinimumValue;
        protected double MaximumValue;
        protected double CurrentValue;
        protected uint Decimals;
        protected double WheelIncrement;
        /// <summary>
        /// Last text that parsed and passed the range check; it is put back when an edit fails.
        /// </summary>
        protected string oldText;
        public NumericBoxControl()
        {
            InitializeComponent();
            KeyPress += KeyPressed;
            MouseWheel += OnMouseWheel;
            TextChanged += OnTextChanged;
            Decimals = 3U;
            CurrentValue = 0.000;
            MinimumValue = double.MinValue;
            MaximumValue = double.MaxValue;
            WheelIncrement = 1;
            oldText = "0.000";
        }

        [Category("Properties"), Description("Minimum allowed value")]
        public double Minimum
        {
            get
            {
                return MinimumValue;
            }
            set
            {
                // Only the display is refreshed; the stored value is not checked against the new
                // limit.
                MinimumValue = value;
                UpdateDisplay();
            }
        }

        [Description("Maximum allowed value"), Category("Properties")]
        public double Maximum
        {
            get
            {
                return MaximumValue;
            }
            set
            {
                MaximumValue = value;
                UpdateDisplay();
            }
        }

        [Category("Properties"), Description("Selected Value")]
        public double Value
        {
            get
            {
                return CurrentValue;
            }
            set
            {
                // Throws ArgumentException for a value outside Minimum to Maximum.
                SetNewValue(value);
            }
        }

        [Description("Number of Decimals to Display"), Category("Properties")]
        public uint DecimalPlaces
        {
            get { return Decimals; }
            set
            {
                Decimals = value;
                UpdateDisplay();
            }
        }

        [Category("Properties"), Description("Number to change with when the user rolls the mouse wheel")]
        public double Increment
        {
            get
            {
                return WheelIncrement;
            }
            set
            {
                WheelIncrement = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
         
        private void KeyPressed(object sender, KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar) || e.KeyChar == '-')
            {
                e.Handled = false;
            }
            else
            {
                // This check comes before the punctuation check, so a character whose code matches
                // a listed key passes even when DecimalPlaces is 0. For example, '.' has the same
                // code as Keys.Delete.
                if (IsNavigationKey(e.KeyChar))
                {
                    e.Handled = false;
                }
                else if (char.IsPunctuation(e.KeyChar) && DecimalPlaces == 0)
                {
                    e.Handled = true;
                }
                else if (0==e.KeyChar.CompareTo(','))
                {
                    e.KeyChar = '.';
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            double newValue;
            try
            {
                // Invariant parsing accepts "1.5", and the sv-SE fallback accepts "1,5". A
                // range-check exception also moves on to the next step.
                newValue = double.Parse(this.Text, NumberStyles.Float, NumberFormatInfo.InvariantInfo);
                VerifyNewValue(newValue);
            }
            catch (Exception)
            {
                try
                {
                    newValue = double.Parse(this.Text, new CultureInfo("sv-SE"));
                    VerifyNewValue(newValue);
                }
                catch (Exception)
                {
                    // Putting back the old text raises TextChanged again, and the nested call
                    // accepts it. Example: with Maximum 10, typing "2" after "1" gives "12", which
                    // fails the range check both times, so the text goes back to "1".
                    Text = oldText;
                    return;
                }
            }
            oldText = this.Text;
            CurrentValue = newValue;
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            var increment = Increment;
            // A negative Delta means the wheel turned backward, so the value steps down.
            if (e.Delta < 0)
            {
                increment = -Increment;
            }
            try
            {
                // Setting Value runs the range check. Example: with Value 9.5, Maximum 10 and
                // Increment 1, the step to 10.5 throws and is ignored, so the value stays 9.5.
                this.Value += increment;
            }
            catch (ArgumentException)
            {
                return;
            }
        }

        private void VerifyNewValue(double newValue)
        {
            var minimum = MinimumValue; 
            // Both limits are inclusive: a value equal to Minimum or Maximum passes.
            if (!(newValue < minimum) && !(newValue > MaximumValue))
            {
                return;
            }

            throw new ArgumentException($"Failed to set new value {newValue:F}, " +
                                        $"new value must be between Minimum and Maximum values " +
                                        $"({minimum:F} to {MaximumValue:F}");
        }

        private void InitializeComponent()
        {
            
        }

        protected void SetNewValue(double newValue)
        {
            VerifyNewValue(newValue);
            // CurrentValue is set before the display is rewritten, so the nested TextChanged
            // parses the formatted text and stores the same value again.
            CurrentValue = newValue;
            UpdateDisplay();
        }

        protected void UpdateDisplay()
        {
            // With DecimalPlaces 3 the format is "F3", so 2.5 shows as "2.500". Invariant
            // formatting uses '.' as the separator.
            var format = $"F{DecimalPlaces:D0}";
            Text = CurrentValue.ToString(format, NumberFormatInfo.InvariantInfo);
        }

        protected bool IsNavigationKey(char key)
        {
            // Each case casts a Keys value to char and compares it with the typed character's
            // code.
            switch (key)
            {
                case (char) (Keys.Back):        //BackSpace key
                case (char) (Keys.PageUp):      //Page Up key
                case (char) (Keys.PageDown):    //Page Down key
                case (char) (Keys.Left):        //Left key
                case (char) (Keys.Up):          //Up key
                case (char) (Keys.Right):       //Right key
                case (char) (Keys.Down):        //Down key
                case (char) (Keys.Delete):      //Delete key
                    return true;
                default:
                    return false;
            }
        }
    }
}
