using System;
using System.Windows.Forms;
using FTSUserInterface.MainWindow;
using RalleLin;
using RalleLin.TraceMath;

namespace FTSGUI {
	public partial class TraceLabelControl {
		/// <summary>
		/// A click on the label opens the trace menu at the pointer. The handler is wired to both
		/// MouseUp and MouseClick, so the second call of one click finds the menu already open.
		/// </summary>
		private void TraceLabelControl_MouseClick(object sender, MouseEventArgs e) {
			if (null != menu && menu.Visible) {
				return;
			}
			CreateMenuItems();
			SetupMenu();
			menu.Show(this, e.Location);
		}

		/// <summary>
		/// Brings every menu entry in line with the trace: its name, visibility, axis and update
		/// option, and rebuilds the detector, average, calculate and copy lists.
		/// </summary>
		private void SetupMenu() {
			ITrace trace = m_traces[m_controller.Number];
			IOperation update = m_controller.Trace.GetUpdateOption();
			menu_name.Text = "Trace " + m_controller.Letter;
			menu_Show.Checked = m_controller.IsTraceShown;
			menu_Active.Checked = m_controller.IsActiveTrace;
			menu_Axis.Text = (PlotAxis.Left == trace.Axis) ? "Move to secondary axis" : "Move to primary axis";
			menu_Write.Checked = m_controller.IsWriteTrace();
			menu_Fix.Checked = trace.IsFix();
			menu_Min.Checked = update is MinimumFromDevice;
			menu_Max.Checked = update is MaximumFromDevice;
			menu_Envelope.Checked = update is EnvelopeFromDevice;
			menu_Envelope.Visible = m_controller.EnvelopeEnabled;
			SetupMenu_Source();
			SetupMenu_Average();
			Setupmenu_AverageAndFix();
			SetupMenu_Calculate();
			SetupMenu_CopyFrom();
			menu_Save.Enabled = !trace.Empty;
			menu_CopyToClipboard.Enabled = !trace.Empty;
			menu_Remove.Enabled = m_traces.Number > 1;
		}

		private void menu_ChangeColor_Click(object sender, EventArgs e) {
			using (ColorDialog dialog = new ColorDialog()) {
				dialog.Color = m_controller.TraceColor;
				if (DialogResult.OK == dialog.ShowDialog(this)) {
					m_traces[m_controller.Number].Color = dialog.Color;
					Invalidate();
					TraceChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
				}
			}
		}

		private void menu_Remove_Click(object sender, EventArgs e) {
			OnRemoveTrace?.Invoke(this, new TraceBooleanEventArgs(m_controller.Number, false));
		}

		/// <summary>
		/// The owner clears the traces, asking the user first where more than this trace is hit.
		/// </summary>
		private void RequestClearTrace(TraceSelection selection) {
			OnRequestClearTrace?.Invoke(this, new TraceClearEventArgs(m_controller.Number, selection));
			Invalidate();
		}

		/// <summary>
		/// Copies the data of the trace named by the item's Tag into this trace; the copy can be
		/// undone.
		/// </summary>
		private void menu_copyTrace_Click(object sender, EventArgs e) {
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			uint source = (uint)item.Tag;
			m_traces.CopyTrace(m_controller.Number, source);
			m_traces[m_controller.Number].Show = true;
			Invalidate();
			TraceChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// Makes this trace the derivative of the trace named by the item's Tag, recalculated
		/// whenever that trace changes, in the same way as the other Calculate entries.
		/// </summary>
		private void menu_derivative_Click(object sender, EventArgs e) {
			try {
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				uint input = (uint)item.Tag;
				m_traces[m_controller.Number].Show = true;
				Derivative derivative = new Derivative();
				derivative.SetInput(input, m_displayView);
				m_traces.GetTrace(m_controller.Number).SetNewUpdateOption(derivative);
			}
			catch (Exception ex) {
				MessageBox.Show("Failed to set update option. Error given was: " + ex.Message, "Failed to change update option", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// Makes the detector of the clicked entry the source of this trace. Data in the trace is
		/// only lost after the user agreed; choosing the current detector again changes nothing.
		/// </summary>
		private void menu_Source_Click(object sender, EventArgs e) {
			string serial;
			ushort channelIndex;
			string channelIdentifier;
			string wavelengthRange;
			GetSelectedSourceParameters(sender, out serial, out channelIndex, out channelIdentifier, out wavelengthRange);
			// The identifier stays null when the device could not be made active.
			if (null == channelIdentifier) {
				return;
			}
			switch (AfterClickingSomeTraceSource(serial, channelIndex, channelIdentifier, wavelengthRange)) {
				case Action.TraceIsEmpty:
				case Action.AnotherSourceSelected:
					SelectNewSource(serial, channelIndex, channelIdentifier, wavelengthRange);
					break;
				default:
					menu.Hide();
					break;
			}
		}
	}
}
