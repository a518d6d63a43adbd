/*
 * Connects the status bar control to the rest of the program in both directions. The public
 * methods push messages and the start and stop of acquisitions into the bar. The bar pulls
 * progress, gain and health values back through the data-source members. Each of those members
 * looks up the active spectrum device again from the device manager on every read, so they follow
 * a change of active device with no extra step.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FTSGUI;
using FTSUserInterface.Controls;
using RalleLin;
using RalleLin.Devices;
using SelteTia;

namespace FTSGUIController
{
    /// <summary>
    /// Drives the main window's status bar: passes messages and acquisition state on to it and
    /// serves it the state of the active instrument from the device manager.
    /// </summary>
    internal class StatusBarController : IStatusBarDataSource
    {
        private readonly IDeviceManager m_deviceManager;

        public StatusBarController(IDeviceManager deviceManager, IAutoSaveManager autoSave, IUserInterface gui)
        {
            m_deviceManager = deviceManager;
            StatusBar = new FTSStatusBar(autoSave, gui);
            // Registering this object as the data source lets the bar call back into the
            // IStatusBarDataSource members below whenever it refreshes.
            StatusBar.SetDataSource(this);
        }

        public FTSStatusBar StatusBar { get; }

        public Control View()
        {
            return StatusBar;
        }

        public void Update(bool isRunningContinuousAcquisition)
        {
            StatusBar.UpdateView(isRunningContinuousAcquisition);
        }

        public void ShowStatusMessage(string message)
        {
            StatusBar.ShowStatusMessage(message);
        }

        public void ShowStatusMessage(string message, StatusMessageIcon icon)
        {
            StatusBar.ShowStatusMessage(message, icon);
        }

        public void ShowLastSpectrumInfo(string message)
        {
            StatusBar.ShowLastSpectrumInfo(message);
        }

        public void ShowLastSpectrumInfoToolTip(string message)
        {
            StatusBar.ShowLastSpectrumInfoToolTip(message);
        }

        public void OnStartSingleAcquisition()
        {
            StatusBar.StartAcquisitionTimer();
        }

        public void OnStartRepeatedAcquisition()
        {
            StatusBar.StartAcquisitionTimer();
        }

        public void OnStopRepeatedAcquisition()
        {
            StatusBar.StopAcquisitionTimer();
        }

        #region IStatusBarDataSource

        private ISpectrumDevice ActiveDevice => m_deviceManager.GetActive<ISpectrumDevice>();

        /// <summary>
        /// With no active device, or one that is not an acquisition device, the null-conditional
        /// chain falls through to -1, which the bar gets in place of a progress value.
        /// </summary>
        public double AcquisitionProgress => (ActiveDevice as IAcquisitionDevice)?.GetAcquisitionProgress() ?? -1;

        public bool ActiveDeviceIsGainSwitchableDevice()
        {
            return ActiveDevice is ISingleChannelGainSwitchableDevice;
        }

        /// <summary>
        /// Gives Unknown both when nothing is active and when the active device cannot switch gain.
        /// </summary>
        public AutomaticGainStatus CurrentGainStatus => (ActiveDevice as ISingleChannelGainSwitchableDevice)?.AutoGainStatus ?? AutomaticGainStatus.Unknown;

        /// <summary>
        /// Unlike the other members, this one has no fallback, so with no active device the bar
        /// receives null rather than an empty list.
        /// </summary>
        public List<ErrorMessage> CurrentInstrumentStatus => ActiveDevice?.GetErrorMessage();

        public DeviceHealthLevel CurrentDeviceHealthLevel => ActiveDevice?.GetInstrumentHealth() ?? DeviceHealthLevel.NotSet;

        #endregion
    }
}
