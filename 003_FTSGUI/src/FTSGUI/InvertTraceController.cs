/*
 * Inverts the whole active trace in place, after a warning prompt, using the base class pipeline
 * and an InvertTrace operator.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FTSGUI
{
	using RalleLin.TraceMath;

	class InvertTraceController
		: ManualTraceMathManipulationController
	{
		#region virtuals from MathControllerBase

		protected override void CheckInputData()
		{
			AssertActiveTraceIsNotEmpty();
		}

		protected override void GetUserInput()
		{
			// The default button is No, so pressing Enter cancels. Any answer but Yes throws
			// OperationCanceledException, which Run reports with an empty status.
			var result = MessageBox.Show("This will invert the entire Trace. Proceed?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			if(result != System.Windows.Forms.DialogResult.Yes)
			{
				throw new OperationCanceledException();
			}
		}
		
		protected override void GenerateSuccessStatusMessage()
		{
			m_statusMessage = "Spectrum inverted.";
		}

		protected override void GenerateFailureStatusMessage(Exception e)
		{
			m_statusMessage = string.Format("Spectrum inversion failed: {0:S}.", e.Message);
		}

		protected override Operation GetOperator()
		{
			InvertTrace invert = new InvertTrace();
			SetInputAndOutputTrace(invert);
			return invert;
		}

		#endregion
	}
}
