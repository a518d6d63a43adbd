/*
 * Wraps a WinForms CheckBox so it can sit in a ToolStrip, passing its Checked and AutoCheck
 * through and re-raising its CheckedChanged as ValueChanged with the host as sender. The subscribe
 * and unsubscribe overrides attach and detach that forwarding as the host binds or releases its
 * control.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
	public class CheckBoxControlHost : ToolStripControlHost
	{
		public CheckBoxControlHost()
			: base(new CheckBox())
		{
		}

		public CheckBox CheckBoxControl
		{
			get { return Control as CheckBox; }
		}

		public bool Checked
		{
			get { return CheckBoxControl.Checked; }
			set { CheckBoxControl.Checked = value; }
		}

		public bool AutoCheck
		{
			get { return CheckBoxControl.AutoCheck; }
			set { CheckBoxControl.AutoCheck = value; }
		}

		protected override void OnSubscribeControlEvents(Control c)
		{
			base.OnSubscribeControlEvents(c);

			CheckBox checkBox = (CheckBox)c;
			checkBox.CheckedChanged += OnValueChanged;
		}
		protected override void OnUnsubscribeControlEvents(Control c)
		{
			base.OnUnsubscribeControlEvents(c);

			CheckBox checkBox = (CheckBox)c;
			checkBox.CheckedChanged -= OnValueChanged;
		}

		public event EventHandler ValueChanged;
		void OnValueChanged(object sender, EventArgs e)
		{
			// With no handler attached the event field is null, so the change is dropped.
			if (ValueChanged != null)
			{
				ValueChanged(this, e);
			}
		}
	}
}
