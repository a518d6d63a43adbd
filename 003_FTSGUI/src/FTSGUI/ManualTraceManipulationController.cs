/*
 * Abstract base for controllers that change traces from the GUI. It holds the trace collection,
 * view, GUI and settings that are registered before Run. It also holds the input and output trace
 * indices and the status message. Its check helpers set m_statusMessage before throwing, so
 * callers can show why a check failed.
 */
using System;

namespace FTSGUI
{
	using RalleLin;
	using RalleLin.Data;

	abstract class ManualTraceManipulationController
	{

		#region controller base interface
		public abstract bool Run();
		protected abstract void CheckInputData();
		protected abstract void GetUserInput();

		protected abstract void GenerateSuccessStatusMessage();
		protected abstract void GenerateFailureStatusMessage(Exception e);

		/// <summary>
		/// Both input and output start as the active trace, so operations work in place unless a
		/// subclass changes m_outputTrace.
		/// </summary>
		public virtual void RegisterTraces(ITraceCollection t, DisplayView view)
		{
			m_traces = t;
			m_view = view;
			m_inputTrace = t.ActiveTraceIdx;
			m_outputTrace = m_traces.ActiveTraceIdx;
		}
		public virtual void RegisterGUIInterface(FTSGUIMainUserInterface gui)
		{
			m_gui = gui;
		}
		public virtual void RegisterSettings(SoftwareSettings settings)
		{
			m_settings = settings;
		}
		public virtual string GetStatusMessage() { return m_statusMessage; }
		#endregion

		/// <summary>
		/// Hook run after GetUserInput; it does nothing by default.
		/// </summary>
		protected virtual void CheckUserInputData() { }

		#region undo-helpers
		protected void PushUndo()
		{
			// Saves only the output trace, the one the operation will overwrite.
			m_traces.PushUndo(m_outputTrace);
		}
		protected void PopUndo()
		{
			m_traces.PopUndo();
		}
		#endregion

		#region default-check-functions
		/// <summary>
		/// Sets the status message before throwing, so it is there even if the caller does not
		/// rebuild it.
		/// </summary>
		protected void AssertActiveTraceIsNotEmpty()
		{
			if (m_traces.ActiveTrace().Empty)
			{
				string s;
				s = string.Format("Active trace is empty.");
				m_statusMessage = s;
				throw new ArgumentException(s);
			}
		}
		protected void AssertActiveTraceIsNotFunction()
		{
			if (m_traces.ActiveTrace().IsFunction)
			{
				string s;
				s = string.Format("Operation cannot be performed on a function.");
				m_statusMessage = s;
				throw new ArgumentException(s);
			}
		}
		#endregion

		protected ITraceCollection m_traces;
		protected DisplayView m_view;
		protected FTSGUIMainUserInterface m_gui;
		protected SoftwareSettings m_settings;

		protected string m_statusMessage;
		protected uint m_inputTrace;
		protected uint m_outputTrace;
	}
}
