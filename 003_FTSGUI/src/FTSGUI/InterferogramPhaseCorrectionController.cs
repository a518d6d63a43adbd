/*
 * Phase-corrects the active interferogram over a wavenumber range. The range comes from the
 * trace's FT spectrum or, when that range is unknown, from a dialog. CheckInputData rejects empty,
 * function and non-interferogram traces; the checks throw ArgumentException with the status
 * already set. GetOperator then builds the operator with that range on the registered input and
 * output traces.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
	using RalleLin.Data;
	using RalleLin.TraceMath;

	class InterferogramPhaseCorrectionController
		: ManualTraceMathManipulationController
	{
		/// <summary>
		/// Filled by GetUserInput and read by GetOperator, so that call order matters.
		/// </summary>
		protected double m_minWavenumber;
		protected double m_maxWavenumber;

		#region virtuals from MathControllerBase

		protected override void CheckInputData()
		{
			AssertActiveTraceIsNotEmpty();
			AssertActiveTraceIsNotFunction();
			if (!m_traces.ActiveTrace().data.IsInterferogram())
			{
				string msg = "Current trace is not an interferogram.";
				m_statusMessage = msg;
				throw new ArgumentException(msg);
			}
		}

		protected override void GetUserInput()
		{
			// The as-cast yields null for any spectrum that is not an FTSpectrum, which is
			// rejected here.
			FTSpectrum spec = m_traces.ActiveTrace().Spectrum as FTSpectrum;
			if (null == spec)
			{
				string msg = "Current trace is not a valid interferogram.";
				m_statusMessage = msg;
				throw new ArgumentException(msg);
			}
			m_minWavenumber = spec.XMinWavenr;
			m_maxWavenumber = spec.XMaxWavenr;

			// A negative minimum is taken to mean the instrument range is unknown, so the user is
			// asked for it.
			if (m_minWavenumber < 0.0)
			{
				System.Windows.Forms.MessageBox.Show("Cannot find wavelength range for instrument. Please provide some instrument information");

				//pop up a dialog that asks the user for the min and max wavenumbers
				var instrumentInfoDlg = new QueryInstrumentPropertiesDlg();
				instrumentInfoDlg.ShowDialog();
				// Checks the dialog's own result field rather than the value ShowDialog returns.
				if (instrumentInfoDlg.result != DialogResult.OK)
				{
					throw new OperationCanceledException();
				}
				m_minWavenumber = instrumentInfoDlg.MinWavenumber;
				m_maxWavenumber = instrumentInfoDlg.MaxWavenumber;

				//we protect against values in the wrong order by unconditionally
				//making minWavenumber < maxWavenumber in this block.
				{
					double minimum = m_minWavenumber;
					double maximum = m_maxWavenumber;
					// For example, 5000 and 1000 are stored as 1000 and 5000.
					if (minimum > maximum)
					{
						//swap the values.
						double swap = minimum;
						m_minWavenumber = maximum;
						m_maxWavenumber = swap;
					}
				}
			}
		}

		protected override void GenerateSuccessStatusMessage()
		{
			m_statusMessage = "Spectrum inverted.";
		}

		protected override void GenerateFailureStatusMessage(Exception e)
		{
			m_statusMessage = string.Format("Interferogram phase correction failed: {0:S}.", e.Message);
		}

		protected override Operation GetOperator()
		{
			PhaseCorrectInterferogram phaseCorrect = new PhaseCorrectInterferogram();
			// The range is narrowed to float for the operator.
			phaseCorrect.MinimumWavenumber = (float)m_minWavenumber;
			phaseCorrect.MaximumWavenumber = (float)m_maxWavenumber;
			SetInputAndOutputTrace(phaseCorrect);
			return phaseCorrect;
		}

		#endregion
	}
}
