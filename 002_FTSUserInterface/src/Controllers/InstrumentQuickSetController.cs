namespace FTSUserInterface.Controllers
{
	using System;
	using System.Linq;

	using RalleLin;
	using RalleLin.Data;
	using RalleLin.Devices;

	/// <summary>
	/// A delegate event handler for notification purposes, in this case for revert settings.
	/// </summary>
	/// <remarks>The revert settings uses the trace and device manager, so this controller needs access to these two objects.</remarks>
	public class InstrumentQuickSetController
	{
		private ITraceCollection m_traces;
		private int m_traceIndex;
		private IDeviceManager m_deviceManager;

		/// <summary>
		/// Prepare the quick setter controller.
		/// </summary>
		public InstrumentQuickSetController()
		{
		}

		/// <summary>
		/// Registration for the trace and device manager.
		/// </summary>
		/// <param name="traces"></param>
		/// <param name="traceIndex"></param>
		public void RegisterTraces(ITraceCollection traces, int traceIndex)
		{
			m_traces = traces;
			m_traceIndex = traceIndex;
		}

		/// <summary>
		/// Registration for a device manager.
		/// </summary>
		/// <param name="devMgr"></param>
		public void RegisterDevices(IDeviceManager devMgr)
		{
			m_deviceManager = devMgr;
		}

		/// <summary>
		/// Indicates if we can revert instrument settings based on the available data.
		/// </summary>
		/// <returns>True if quick instrument settings can be reverted.</returns>
		public bool CanRevert()
		{
			// Both registrations must have run before this is called, since both fields are
			// dereferenced without a null check.
			if (m_deviceManager.ListAll<ISpectrumDevice>().Length == 0 || m_traces[m_traceIndex].Empty)
			{
				return false;
			}

			// Only stored array data carries the spectrum and instrument serial needed to restore
			// settings.
			if (GetTraceData() is not TraceDataWithArray activeTraceData)
			{
				return false;
			}

			string traceSerial = activeTraceData.GetSpectrum().InstrumentSerial;
			if (string.IsNullOrEmpty(traceSerial))
			{
				return false;
			}

			// for this to work, we need an active device to which we can copy instrument settings to.
			ISpectrumDevice dev = m_deviceManager.GetActive<ISpectrumDevice>();
			if (dev == null)
			{
				return false;
			}

			// needs to be an FTSDevice.
			if (dev is not IInterferogramAcquisitionDevice)
			{
				return false;
			}

			// Settings are restored only onto the same physical instrument that recorded the
			// trace, matched by serial.
			return traceSerial.Equals(dev.GetSerial());
		}

		/// <summary>
		/// Quick Set Controller uses delegate event handlers to notify for revert traces.
		/// </summary>
		/// <param name="sender">the object sending the notification.</param>
		/// <param name="e">event specific event arguments.</param>
		public void OnRevert_click(object sender, EventArgs e)
		{
			// The same checks are repeated at click time because devices or traces may have
			// changed since the button state was set.
			if (!CanRevert())
			{
				return;
			}

			OSA osa = m_deviceManager.GetActive<OSA>();
			if (osa == null)
			{
				return;
			}

			// get instrument settings from the stored data.
			RevertSettings_OSA(osa, GetTraceData().GetSpectrum() as FTSpectrum);
		}

		private TraceDataWithArray GetTraceData()
		{
			return m_traces[m_traceIndex].data as TraceDataWithArray;
		}

		/// <summary>
		/// Each setting is written only when it differs, which avoids sending needless commands to
		/// the instrument.
		/// </summary>
		private static void RevertSettings_OSA(OSA osa, FTSpectrum spectrum)
		{
			if (osa.Apodization != spectrum.Apodization)
			{
				osa.Apodization = spectrum.Apodization;
			}

			if (osa.ResolutionMode.CurrentValue() != (int)spectrum.ResolutionMode)
			{
				osa.ResolutionMode.Set((int)spectrum.ResolutionMode);
			}

			if (osa.SensitivityMode.CurrentValue() != (int)spectrum.SensitivityMode)
			{
				osa.SensitivityMode.Set((int)spectrum.SensitivityMode);
			}
		}
	}
}
