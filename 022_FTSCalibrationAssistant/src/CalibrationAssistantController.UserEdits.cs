namespace FTSCalibrationAssistant
{
using System;
using System.Data;
using System.Windows.Forms;

////////////////////////////////////////////////////////////////////////////////////
public partial class CalibrationAssistantController
{
	////////////////////////////////////////////////////////////////////////////////////
	// "Apply factor to all coefficients": asks for a factor and lets the calibration service of
	// the instrument apply it to the shown work set, then shows the detector again.
	public void CalibrateAllPointsInCurrentDetector()
	{
		float factor;
		if(!AskForFactor(out factor))
			return;

		if(!powerCalibrationService.UpdateWorkSet(factor, ActiveWorkSet))
		{
			MessageBox.Show(String.Format("The factor {0} cannot be applied to the coefficients of this detector.", factor), "Invalid factor", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		ShowSelectedDetector();
	}

	////////////////////////////////////////////////////////////////////////////////////
	private static bool AskForFactor(out float factor)
	{
		factor = 1;
		using(var dialog = new Form())
		{
			var input = new TextBox { Location = new System.Drawing.Point(60, 12), Width = 100, Text = "1" };
			var okButton = new Button { Text = "OK", Location = new System.Drawing.Point(12, 45), DialogResult = DialogResult.OK };
			var cancelButton = new Button { Text = "Cancel", Location = new System.Drawing.Point(95, 45), DialogResult = DialogResult.Cancel };
			dialog.Text = "Apply Factor to All Coefficients";
			dialog.ClientSize = new System.Drawing.Size(185, 80);
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.AcceptButton = okButton;
			dialog.CancelButton = cancelButton;
			dialog.Controls.Add(new Label { Text = "Factor:", Location = new System.Drawing.Point(12, 15), AutoSize = true });
			dialog.Controls.AddRange(new Control[] { input, okButton, cancelButton });

			if(dialog.ShowDialog() != DialogResult.OK)
				return false;
			if(float.TryParse(input.Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out factor))
				return true;
		}
		MessageBox.Show("The factor must be a float.", "Invalid format", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		return false;
	}

	////////////////////////////////////////////////////////////////////////////////////
	// A value edited in the table goes into the point of its row; a point moved past a
	// neighbour takes its place in wavelength order. Then the curve, graph and table are
	// refreshed as after a power measurement.
	private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
	{
		DataRow row = m_dataTables[currentTabIndex].Rows[e.RowIndex];
		WorkSet workset = currentWorksets[currentTabIndex];
		WorkSetPoint point = workset[e.RowIndex];
		point.isFixed = (bool)row[s_FixedHeader];
		point.X = Convert.ToDouble(row[s_WavelengthHeader]);
		point.Y = Convert.ToDouble(row[s_CoefficientHeader]);

		workset.Reorders(e.RowIndex);
		workset.UpdateInterpolation();
		CurrentDataPlot.UpdateDisplay(false, false);
		CurrentDataPlot.RedrawDisplay(false);
		RefreshTabGridView(currentTabIndex, workset);
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Shows the power offset of the selected detector's full-power work set; the reverse of
	// SyncWorkSetAndControls. The control takes any offset that the work set can hold.
	private void SetPowerOffsetFromDatabase()
	{
		if(m_nud_PowerOffset == null)
			return;

		m_nud_PowerOffset.Maximum = UInt32.MaxValue;
		m_nud_PowerOffset.Value = CurrentDataSet.WorksetFull.powerOffset;
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Shows the wavelength range of the selected detector. A range that the controls cannot
	// show, such as the -1 of a file that carries no range, is shown at their nearest limit.
	private void SetWavelengthRangeFromDatabase()
	{
		if(m_nud_MinWavelength == null || m_nud_MaxWavelength == null)
			return;

		m_nud_MinWavelength.Value = ClampToControl(m_nud_MinWavelength, CurrentDataSet.DetectorMinWavelength);
		m_nud_MaxWavelength.Value = ClampToControl(m_nud_MaxWavelength, CurrentDataSet.DetectorMaxWavelength);
	}

	////////////////////////////////////////////////////////////////////////////////////
	private static decimal ClampToControl(NumericUpDown control, float value)
	{
		return Math.Min(control.Maximum, Math.Max(control.Minimum, (decimal)value));
	}
}
}
