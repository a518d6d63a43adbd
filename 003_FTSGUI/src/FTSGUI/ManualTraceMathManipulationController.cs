/*
 * Runs a trace operation in a fixed order: check the data, read input, check the input, build the
 * operator, push undo, execute, then report to the GUI. Run turns any exception into a false
 * result and a status message. A cancellation leaves the status empty, and every other failure is
 * reported through GenerateFailureStatusMessage.
 */
using System;

namespace FTSGUI
{
	using RalleLin;
	using RalleLin.TraceMath;

	abstract class ManualTraceMathManipulationController
		: ManualTraceManipulationController
	{
		public override bool Run()
		{
			try
			{
				DoTraceMath();
				return true;
			}
			catch (OperationCanceledException)
			{
				m_statusMessage = string.Empty;
				// The GUI may not be registered, hence the null-conditional calls throughout Run.
				m_gui?.ShowStatusMessage(string.Empty);
				return false;
			}
			catch (CalculationFailureException cfE)
			{
				GenerateFailureStatusMessage(cfE);
				m_gui?.ShowStatusMessage(m_statusMessage);
				return false;
			}
			catch (ArgumentException aE)
			{
				GenerateFailureStatusMessage(aE);
				m_gui?.ShowStatusMessage(m_statusMessage);
				return false;
			}
			catch (Exception e)
			{
				GenerateFailureStatusMessage(e);
				m_gui?.ShowStatusMessage(m_statusMessage);
				return false;
			}
		}

		/// <summary>
		/// Undo is pushed only after every check and dialog has passed, so a cancelled or rejected
		/// run leaves no undo entry.
		/// </summary>
		protected virtual void DoTraceMath()
		{
			CheckInputData();
			GetUserInput();
			CheckUserInputData();

			Operation currOp = GetOperator();
			// The GUI is updated by NotifyGUIOfSuccess once the operation ends.
			currOp.Notify = false;
			m_gui?.ShowStatusMessage("Performing operation");
			PushUndo();
			currOp.DoOperation(new TraceMathSettings(m_traces, m_view));

			GenerateSuccessStatusMessage();
			NotifyGUIOfSuccess();
		}

		protected virtual void NotifyGUIOfSuccess()
		{
			if (null != m_gui)
			{
				m_gui.OnRawTraceLoaded(m_outputTrace);
				m_gui.RefreshGraph(false, false);
				m_gui.ShowStatusMessage(m_statusMessage);
			}
		}

		protected void SetInputAndOutputTrace(IUnaryOperator aInput)
		{
			// Wraps the registered input and output traces as the operator's arguments; derived
			// GetOperator methods call this.
			aInput.SetInput(new TraceArgument(m_traces[(int)m_inputTrace]));
			aInput.SetOutput(new TraceArgument(m_traces[(int)m_outputTrace]));
		}

		protected abstract Operation GetOperator();
	}
}
