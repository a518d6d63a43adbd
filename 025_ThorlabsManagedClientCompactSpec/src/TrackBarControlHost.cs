using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// ToolStrip item that wraps a TrackBar so a slider can sit directly on a toolbar. Its
    /// properties pass straight through to the hosted control.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class TrackBarControlHost : ToolStripControlHost
    {
        protected readonly TrackBar _trackBarControl;

        public int Value
        {
            get
            {
                return this._trackBarControl.Value;
            }
            set
            {
                this._trackBarControl.Value = value;
            }
        }

        public int Minimum
        {
            get
            {
                return this._trackBarControl.Minimum;
            }
            set
            {
                this._trackBarControl.Minimum = value;
            }
        }

        public int Maximum
        {
            get
            {
                return this._trackBarControl.Maximum;
            }
            set
            {
                this._trackBarControl.Maximum = value;
            }
        }

        public TrackBarControlHost()
            : base(new TrackBar { TickStyle = TickStyle.None, AutoSize = false })
        {
            this._trackBarControl = (TrackBar)this.Control;
        }

        /// <summary>
        /// The base class calls this when the control is attached and the unsubscribe method when
        /// it is detached, so no handler outlives the hosted control.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);
            ((TrackBar)c).ValueChanged += this.OnValueChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);
            ((TrackBar)c).ValueChanged -= this.OnValueChanged;
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Raised again with the host as sender, so toolbar code sees the ToolStrip item rather
        /// than the inner slider.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
    }
}
