/*
 * Hosts a NumericUpDown inside a ToolStrip and exposes its value, range, step, decimal places and
 * read-only flag as pass-through properties. The host attaches to the control's ValueChanged and
 * TextChanged events when ToolStripControlHost subscribes, and detaches when it unsubscribes. It
 * re-raises each event with the host as sender, so toolstrip code handles the host item rather
 * than the inner control.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// Makes the designer offer this item only on a ToolStrip.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class NumericUpDownControlHost : ToolStripControlHost
    {
        /// <summary>
        /// A typed reference to the hosted control, so the properties need no cast.
        /// </summary>
        private readonly NumericUpDown _numericUpDownControl;

        public decimal Value
        {
            get
            {
                return this._numericUpDownControl.Value;
            }
            set
            {
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside
                // Minimum..Maximum, so set the range first.
                this._numericUpDownControl.Value = value;
            }
        }

        public decimal Minimum
        {
            get
            {
                return this._numericUpDownControl.Minimum;
            }
            set
            {
                this._numericUpDownControl.Minimum = value;
            }
        }

        public decimal Maximum
        {
            get
            {
                return this._numericUpDownControl.Maximum;
            }
            set
            {
                this._numericUpDownControl.Maximum = value;
            }
        }

        public decimal Increment
        {
            get
            {
                return this._numericUpDownControl.Increment;
            }
            set
            {
                this._numericUpDownControl.Increment = value;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return this._numericUpDownControl.DecimalPlaces;
            }
            set
            {
                this._numericUpDownControl.DecimalPlaces = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this._numericUpDownControl.ReadOnly;
            }
            set
            {
                this._numericUpDownControl.ReadOnly = value;
            }
        }

        public NumericUpDownControlHost(NumericUpDown c)
            : base(c)
        {
            // The hosted control is read back from Control and kept typed. If that read yields
            // null, ArgumentNullException is thrown.
            this._numericUpDownControl = this.Control as NumericUpDown
                ?? throw new ArgumentNullException(nameof(c), "Hosted Control must be NumericUpDown from Constructor argument");
        }

        /// <summary>
        /// The cast relies on the hosted control being a NumericUpDown, which the constructor's
        /// parameter type ensures.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);

            var control = (NumericUpDown)c;

            control.ValueChanged += this.OnValueChanged;
            control.TextChanged += this.OnTextChanged;
        }

        /// <summary>
        /// Removes the same two handlers, so the host stops forwarding once the control is
        /// unsubscribed.
        /// </summary>
        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);

            var control = (NumericUpDown)c;

            control.ValueChanged -= this.OnValueChanged;
            control.TextChanged -= this.OnTextChanged;
        }

        /// <summary>
        /// Raised with the host as sender whenever the hosted control's value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        private void OnValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised with the host as sender whenever the hosted control's text changes, including
        /// during typing.
        /// </summary>
        public event EventHandler TextChanged;

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }
    }
}
