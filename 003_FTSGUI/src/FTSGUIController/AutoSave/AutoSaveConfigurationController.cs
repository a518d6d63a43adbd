using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using FTSUserInterface;
using FTSUserInterface.Settings;
using Microsoft.Win32;
using FTSGUI;
using System.Windows.Forms;

namespace FTSGUIController.AutoSave
{
    partial class AutoSaveConfigurationController
    {
        /// <summary>
        /// Owns the AutoSaveController instances; SetupAutoSave and UpdateUserLevel act only on
        /// what it holds.
        /// </summary>
        private RalleLin.IAutoSaveManager m_manager;
        RalleLin.SoftwareSettings m_settings;
        RalleLin.Plugins.IDeviceManagerWithPlugins m_deviceMgr;
        RalleLin.ITraceCollection m_spectrumTraces;
        RalleLin.ITraceCollection m_interferogramTraces;
        RalleLin.ITraceCollection m_rawSpectrumTraces;
        RalleLin.ITraceCollection m_rawInterferogramTraces;
        RalleLin.ITraceCollection m_oscilloscopeSamplingTraces;
        /// <summary>
        /// Set only by GetAutoSaveLayout; ApplyAutoSaveTabSettings reads it, so GetAutoSaveLayout
        /// must have been called first.
        /// </summary>
        FTSGUI.AutoSaveDialog dlg;
        /// <summary>
        /// Holds the last accepted user choices; nothing takes effect until ApplyUserSettings
        /// copies them into m_settings.
        /// </summary>
        RalleLin.Settings.AutoSaveSettings m_modifiedAutoSaveSettings;
        
        public AutoSaveConfigurationController(RalleLin.IAutoSaveManager mgr,
            RalleLin.SoftwareSettings settings, 
            RalleLin.Plugins.IDeviceManagerWithPlugins devices,
            RalleLin.ITraceCollection interferogramTraces,
            RalleLin.ITraceCollection spectrumTraces,
            RalleLin.ITraceCollection rawInterferogramTraces,
            RalleLin.ITraceCollection rawSpectrumTraces,
            RalleLin.ITraceCollection oscilloscopeSamplingTraces)
        {
            m_settings = settings;
            m_deviceMgr = devices;
            m_spectrumTraces = spectrumTraces;
            m_interferogramTraces = interferogramTraces;
            m_rawSpectrumTraces = rawSpectrumTraces;
            m_rawInterferogramTraces = rawInterferogramTraces;
            m_oscilloscopeSamplingTraces = oscilloscopeSamplingTraces;
            m_manager = mgr;
        }
        
        /// <summary>
        /// getter/setter to read and write the settings concerned by the AutoSave
        /// </summary>
        public RalleLin.Settings.AutoSaveSettings Settings
        {
            // Reads straight through to the shared SoftwareSettings, so a change here is seen by
            // every other holder of m_settings.
            get { return m_settings.autoSaveSettings; }
            set { m_settings.autoSaveSettings = value; }
        }

        /// <summary>
        /// Getter and setter to manage the modifications of user in the dialog.
        /// </summary>
        public RalleLin.Settings.AutoSaveSettings UserModifiedSettings
        {
            // Stays null until the dialog or the settings tab returns valid settings; calling
            // ApplyUserSettings before that stores null in the shared settings.
            get { return m_modifiedAutoSaveSettings; }
            set { m_modifiedAutoSaveSettings = value; }
        }
        
        /// <summary>
        /// tells if the AutoSave can be started. Will return true if 
        /// a spectrum device is present
        /// </summary>
        /// <returns></returns>
        public bool CanStartAutoSave()
        {
            // Only the spectrum device count is checked; traces alone do not allow autosave to
            // start.
            return m_deviceMgr.SpectrumDeviceNum != 0;
        }

        /// <summary>
        /// shows up the modal dialog for AutoSave settings
        /// </summary>
        public DialogResult ShowDialog(FTSUserInterface.Settings.ApplicationHistory history)
        {
            // The dialog starts from the currently applied settings, not from earlier unapplied
            // user changes.
            using (var auDlg = new FTSGUI.AutoSaveDialog(m_settings.autoSaveSettings, m_spectrumTraces, m_interferogramTraces, m_rawSpectrumTraces,
                m_rawInterferogramTraces, m_oscilloscopeSamplingTraces))
            {
                // History is optional; with null the dialog opens without recent folders and
                // nothing is recorded afterwards.
                if (null != history)
                {
                    auDlg.LoadHistory(history);
                }
                var result = auDlg.ShowDialog();
                // Cancel or close leaves both the pending and the applied settings untouched.
                if (DialogResult.OK == result)
                {
                    m_modifiedAutoSaveSettings = auDlg.AutoSaveSettings;
                    UpdateHistory(ref history, auDlg.AutoSaveSettings);
                }
                return result;
            }
        }

        /// <summary>
        /// Applies the new settings stored in the property and then starts all the autosave as needed.
        /// </summary>
        public void ApplyUserSettings ()
        {
            // Overwrites the applied settings as a whole instead of merging them, and only then
            // builds the controllers from them.
            m_settings.autoSaveSettings = m_modifiedAutoSaveSettings;
            SetupAutoSave();
        }

        /// <summary>
        /// Changes the autosave settings to accommodate new user experience level.
        /// If it becomes beginner instead of advanced, an item is probably disabled.
        /// If it becomes advanced instead of beginner, an item is able to be activated.
        /// </summary>
        /// <param name="newLevel"> the new user experience level </param>
        public void UpdateUserLevel(RalleLin.Settings.UserExperienceLevel newLevel)
        {
            // Only sources of type AutoSaveSource_Channel are changed; stitched and trace sources
            // keep their isSavingSource value.
            foreach (var controller in m_manager.List())
            {
                Type type = (controller.Source as RalleLin.AutoSaveSource_Channel)?.GetType();
                if (type != null)
                {
                    var source = controller.Source as RalleLin.AutoSaveSource_Channel;
                    source.isSavingSource = IsSavingSource((source.device as RalleLin.IMultipleChannelDevice).NumberOfChannels, source.view, newLevel);
                }
            }
        }

        /// <summary>
        /// Multi-channel devices save per channel only for non-beginners.
        /// Single-channel devices stop saving non-spectrum views for beginners and save
        /// everything otherwise.
        /// </summary>
        private static bool IsSavingSource(int channels, RalleLin.DisplayView view, RalleLin.Settings.UserExperienceLevel level)
        {
            if (channels > 1)
            {
                return level != RalleLin.Settings.UserExperienceLevel.Basic;
            }
            return !(view != RalleLin.DisplayView.Spectrum && level == RalleLin.Settings.UserExperienceLevel.Basic);
        }

        /// <summary>
        /// Getter for the autosaving MainControl
        /// </summary>
        /// <returns>main control for the autosaving parameters. It contains all the logic</returns>
        public TableLayoutPanel GetAutoSaveLayout()
        {
            // Creates a new dialog on every call and replaces the one kept in dlg, so only the
            // most recent layout can be applied.
            dlg = new FTSGUI.AutoSaveDialog(m_settings.autoSaveSettings, m_spectrumTraces, m_interferogramTraces, m_rawSpectrumTraces,
                m_rawInterferogramTraces, m_oscilloscopeSamplingTraces);
            var appHistory = FTSGUI.GlobalData.ApplicationHistory();
            if (null != appHistory)
            {
                dlg.LoadHistory(appHistory);
            }
            // The caller embeds this layout in a settings tab, so the dialog form itself is never
            // shown here.
            return dlg.GetAutoSaveMainLayout();
        }

        /// <summary>
        /// Gets dialog window setting elements and applies them to a given auto save addon manager
        /// </summary>
        public bool ApplyAutoSaveTabSettings()
        {
            bool autoSaveWasApplied;
            FTSUserInterface.Settings.ApplicationHistory history = null;

            // On invalid input nothing is stored and the history is left as it is.
            autoSaveWasApplied = dlg.ApplyAutoSaveSettingsIfValid();

            if (autoSaveWasApplied)
            {
                m_modifiedAutoSaveSettings = dlg.AutoSaveSettings;
                // Uses the global history, unlike ShowDialog, which uses the history the caller
                // passes in.
                history = FTSGUI.GlobalData.ApplicationHistory();
                UpdateHistory(ref history, dlg.AutoSaveSettings);
            } 
            return autoSaveWasApplied;
        }

        /// <summary>
        /// Attaches a new AutoSaveController to the manager,
        /// passing it unique data which will be saved.  Enables or disables the data saving
        /// depending on the state of the Auto Save data.
        /// </summary>
        private void UpdateAutoSaveStitchedChannel(RalleLin.ISpectrumDevice device, ushort channelIndex)
        {
            //type is controller
            RalleLin.AutoSaveController cntrl;
            // The item is looked up by device model, item type and serial number, so each physical
            // device has its own entry.
            RalleLin.AutoSaveData.AutoSaveItem item = m_settings.autoSaveSettings.GetItem(device.GetDeviceModel(), RalleLin.AutoSaveData.AutoSaveItemType.Spectrum, device.GetSerial());
            if (null == item)
            {
                //nothing to do
                return;
            }
            try
            {
                // The channel index argument is ignored; the source is sized from the number of
                // OSAChannels. A device that is not multi-channel makes the cast null, and the
                // cast's member access then fails.
                RalleLin.AutoSaveSource_Stitched source = new RalleLin.AutoSaveSource_Stitched(device as RalleLin.IMultipleChannelSpectrumDevice, (ushort)((device as RalleLin.IMultipleChannelSpectrumDevice).OSAChannels.Length));
                // The last flag tells the controller whether the user is a beginner, taken from
                // the global user settings at creation time.
                cntrl = new RalleLin.AutoSaveController(source, item, FTSGUI.GlobalData.UserSettings().UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Basic);
                // Units are fixed here when the controller is created; a later change of display
                // units does not reach this controller.
                SetupUnits(cntrl, RalleLin.DisplayView.Spectrum);
                    if (item.AutoSaveActivated)
                    {
                        m_manager.Enable(cntrl);
                    }
                    else
                    {
                        m_manager.Disable(cntrl);
                        // Disposed right after Disable; this controller is not used again after
                        // that.
                        cntrl?.Dispose();
                    }

                }
                catch (ArgumentNullException e)
                {
                    // Bad arguments only skip this device; the error is written to the console and
                    // not passed on.
                    System.Console.WriteLine(e.Message);
                    return;
                }
                catch (ArgumentException e)
                {
                    System.Console.WriteLine(e.Message);
                    return;
                }
            }

        /// <summary>
        /// Attaches a new AutoSaveController to the manager, passing it unique data which will be saved.
        /// Enables or disables the data saving depending on the state of the Auto Save data.
        /// </summary>
        private void UpdateAutoSaveForTrace(RalleLin.ITraceCollection traceCollection, UInt32 index, RalleLin.DisplayView view)
        {
            RalleLin.AutoSaveData.AutoSaveItemType type;
            // Each view maps to one item type. Any other view throws, which stops the remaining
            // traces in SetupAutoSave as well.
            if (view == RalleLin.DisplayView.Spectrum)
                type = RalleLin.AutoSaveData.AutoSaveItemType.SpectrumTrace;
            else if (view == RalleLin.DisplayView.Interferogram)
                type = RalleLin.AutoSaveData.AutoSaveItemType.InterferogramTrace;
            else if (view == RalleLin.DisplayView.RawSpectrum)
                type = RalleLin.AutoSaveData.AutoSaveItemType.RawSpectrumTrace;
            else if (view == RalleLin.DisplayView.RawInterferogram)
                type = RalleLin.AutoSaveData.AutoSaveItemType.RawInterferogramTrace;
            else if (view == RalleLin.DisplayView.OscilloscopeSampling)
                type = RalleLin.AutoSaveData.AutoSaveItemType.OscilloscopeSampling;
            else
                throw new Exception("Invalid view.");

            // Traces are looked up by their letter name and an empty serial, so trace items are
            // not tied to a device.
            RalleLin.AutoSaveData.AutoSaveItem item = m_settings.autoSaveSettings.GetItem(RalleLin.Data.Trace.GetLetterStringFromIndex(index, view), type, string.Empty);
            if ( null == item)
            {
                // nothing to do
                return;
            }       

            // Unlike the device paths, this flag is always true and no units are set.
            RalleLin.AutoSaveController cntrl = new RalleLin.AutoSaveController(new RalleLin.AutoSaveSource_Trace(traceCollection, (int)index), item, true);         
            if (item.AutoSaveActivated)
            {
                m_manager.Enable(cntrl);
            }
            else
            {
                m_manager.Disable(cntrl);
            } 
        }

        /// <summary>
        /// Creates full AutoSave setup, but only if the number of items to save is not inferior to 1
        /// </summary>
        private void SetupAutoSave()
        {
            // With no items at all, controllers already in the manager are left as they are.
            if (m_settings.autoSaveSettings.AutoSaveItems.Count < 1)
            {
                //Nothing to save
                return;
            }
            RalleLin.ISpectrumDevice[] devices = m_deviceMgr.ListAll<RalleLin.ISpectrumDevice>();
            foreach (RalleLin.ISpectrumDevice device in devices)
            {
                // Devices are set up before traces, and each device does its detector channels
                // before its stitched or CDI entry.
                SetupAutoSaveForDevices(device);
            }
            //Setup autoSave for processed traces
            foreach (RalleLin.Data.Trace trace in m_spectrumTraces.NonEmptyTraces())
            {                
                UpdateAutoSaveForTrace(m_spectrumTraces, (UInt32)trace.Index, RalleLin.DisplayView.Spectrum);
            }
            foreach (RalleLin.Data.Trace trace in m_interferogramTraces.NonEmptyTraces())
            {
                UpdateAutoSaveForTrace(m_interferogramTraces, (UInt32)trace.Index, RalleLin.DisplayView.Interferogram);
            }            
            //Setup autoSave for raw data
            foreach (RalleLin.Data.Trace trace in m_rawInterferogramTraces.NonEmptyTraces())
            {
                UpdateAutoSaveForTrace(m_rawInterferogramTraces, (UInt32)trace.Index, RalleLin.DisplayView.RawInterferogram);
            }
            foreach (RalleLin.Data.Trace trace in m_oscilloscopeSamplingTraces.NonEmptyTraces())
            {
                UpdateAutoSaveForTrace(m_oscilloscopeSamplingTraces, (UInt32)trace.Index, RalleLin.DisplayView.OscilloscopeSampling);
            }
            foreach (RalleLin.Data.Trace trace in m_rawSpectrumTraces.NonEmptyTraces())
            {
                UpdateAutoSaveForTrace(m_rawSpectrumTraces, (UInt32)trace.Index, RalleLin.DisplayView.RawSpectrum);
            }
        }     

        /// <summary>
        /// Setup all params needed for a device based included all channels, attached
        /// to data.  Handles creation of AutoSaveController and passing
        /// it to the AutoSaveManager for use.
        /// </summary>
        private void SetupAutoSaveForDevices(RalleLin.ISpectrumDevice device)
        {
            //Setup autoSave for Raw Traces
            SetupDetectorChannelsInAllViews(device);

            //Setup autoSave for stitched or multiple channel set, but only if no problem with the device and with its settings.           
            if ((device as RalleLin.IMultipleChannelDevice != null) && (((device as RalleLin.IMultipleChannelDevice).NumberOfChannels > 1)))
            {
                // Only multi-channel devices get a stitched item. It is created after the single
                // channels because the display dialog reads it to decide single or double fire.
                SetupStitchedChannel(device);
            }

            //Treat the CDI differently.
            if (device as RalleLin.ISingleChannelSpectrumDevice != null)
            {
                // A CDI uses the StitchedOrFirstChannel item type for its only channel.
                RalleLin.AutoSaveData.AutoSaveItem item = m_settings.autoSaveSettings.GetItem(device.GetDeviceModel(), 
                    RalleLin.AutoSaveData.AutoSaveItemType.Spectrum, device.GetSerial());
                if (null == item)
                {
                    //nothing to do
                    return;
                }
                try
                {
                    // Uses the single-channel constructor, whereas the multi-channel path passes a
                    // channel count.
                    RalleLin.AutoSaveSource_Stitched cdiSave = new RalleLin.AutoSaveSource_Stitched(device as RalleLin.ISingleChannelSpectrumDevice);
                    RalleLin.AutoSaveController cntrl = new RalleLin.AutoSaveController(cdiSave, item, 
                        FTSGUI.GlobalData.UserSettings().UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Basic);
                    SetupUnits(cntrl, RalleLin.DisplayView.Spectrum);
                    if (item.AutoSaveActivated)
                    {
                        m_manager.Enable(cntrl);
                    }
                    else
                    {
                        m_manager.Disable(cntrl);
                        cntrl?.Dispose();
                    }
                }
                catch (ArgumentNullException e)
                {
                    System.Console.WriteLine(e.Message);
                    return;
                }
                catch (ArgumentException e)
                {
                    System.Console.WriteLine(e.Message);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Covers five views per DUT channel. RawFTSMeasurement comes last, matching the order used
        /// in SetupAutoSave.
        /// </summary>
        void SetupDetectorChannelsInAllViews (RalleLin.ISpectrumDevice device)
        {
            foreach (var channelIndex in GetDUTChannels(device))
            {
                UpdateAutoSaveChannelInView(device, channelIndex, RalleLin.DisplayView.Spectrum);
                UpdateAutoSaveChannelInView(device, channelIndex, RalleLin.DisplayView.Interferogram);
                UpdateAutoSaveChannelInView(device, channelIndex, RalleLin.DisplayView.RawInterferogram);
                UpdateAutoSaveChannelInView(device, channelIndex, RalleLin.DisplayView.OscilloscopeSampling);
                UpdateAutoSaveChannelInView(device, channelIndex, RalleLin.DisplayView.RawSpectrum);
            }
        }

        /// <summary>
        /// Attaches an AutoSaveController for one detector channel in one view, using the device's
        /// item of that view. Views the channel cannot deliver are skipped.
        /// </summary>
        void UpdateAutoSaveChannelInView(RalleLin.ISpectrumDevice device, ushort channelIndex, RalleLin.DisplayView view)
        {
            RalleLin.AutoSaveData.AutoSaveItemType type;
            if (view == RalleLin.DisplayView.Spectrum)
                type = RalleLin.AutoSaveData.AutoSaveItemType.Spectrum;
            else if (view == RalleLin.DisplayView.Interferogram)
                type = RalleLin.AutoSaveData.AutoSaveItemType.Interferogram;
            else if (view == RalleLin.DisplayView.RawSpectrum)
                type = RalleLin.AutoSaveData.AutoSaveItemType.RawSpectrum;
            else if (view == RalleLin.DisplayView.RawInterferogram)
                type = RalleLin.AutoSaveData.AutoSaveItemType.RawInterferogram;
            else
                type = RalleLin.AutoSaveData.AutoSaveItemType.OscilloscopeSampling;

            RalleLin.AutoSaveData.AutoSaveItem item = m_settings.autoSaveSettings.GetItem(device.GetDeviceModel(), type, device.GetSerial());
            if (null == item)
            {
                //nothing to do
                return;
            }
            try
            {
                RalleLin.AutoSaveSource_Channel source = new RalleLin.AutoSaveSource_Channel(device as RalleLin.IMultipleChannelSpectrumDevice, channelIndex, view);
                bool isSavingSource = IsSavingSource(device.NumberOfChannels, view, FTSGUI.GlobalData.UserSettings().UserExperienceLevel);
                RalleLin.AutoSaveController cntrl = new RalleLin.AutoSaveController(source, item, isSavingSource);
                SetupUnits(cntrl, view);
                if (item.AutoSaveActivated)
                {
                    m_manager.Enable(cntrl);
                }
                else
                {
                    m_manager.Disable(cntrl);
                    cntrl?.Dispose();
                }
            }
            catch (ArgumentNullException e)
            {
                System.Console.WriteLine(e.Message);
                return;
            }
            catch (ArgumentException e)
            {
                System.Console.WriteLine(e.Message);
                return;
            }
        }

        void SetupStitchedChannel(RalleLin.ISpectrumDevice device)
        {
            // A device that exposes both single and multi-channel interfaces is left out here.
            if ((device as RalleLin.IMultipleChannelSpectrumDevice) != null && ((device as RalleLin.ISingleChannelSpectrumDevice) == null))
            {
                // setup stitched item AFTER the rest of the channels
                // stitched item is used to determine single/double fire for chx spectrum (display items) dialog
                UInt16 channelIndex = device.NumberOfChannels;
                UpdateAutoSaveStitchedChannel(device, channelIndex);
            }
        }

        /// <summary>
        /// Returns a list of indices for DUT channels.  
        /// Each index corresponds to one DUT channel.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private List<UInt16> GetDUTChannels(RalleLin.ISpectrumDevice device)
        {
            // Devices that are not OSA give an empty list, so no per-channel saving is set up for
            // them.
            List<UInt16> channelList = new List<UInt16>();
            if (device is RalleLin.OSA)
            {
                RalleLin.OSA swept = device as RalleLin.OSA;
                channelList = (swept.GetDeviceInterface().GetDUTChannelIndices());
            }
            return channelList;
        }

        /// <summary>
        /// Uses last active display chart (processed traces view) to set the axis units
        /// for the saved data.
        /// </summary>
        private void SetupUnits(RalleLin.AutoSaveController controllerToSetup, RalleLin.DisplayView view)
        {                
            // Only the Spectrum view sets units; for other views SaveUnit keeps its default.
            if (view == RalleLin.DisplayView.Spectrum)
            {
                // Uses the live displayed units when the spectrum is shown, and otherwise the
                // stored spectrum display settings.
                if (m_settings.IsShowingSpectrum)
                {
                    controllerToSetup.SaveUnit = m_settings.DisplayedUnits();
                }
                else
                {
                    controllerToSetup.SaveUnit = new RalleLin.DisplaySettings(m_settings.SpectrumDisplay.XAxisUnit, m_settings.SpectrumDisplay.YAxisScaling,
                                                                                                m_settings.SpectrumDisplay.YAxisPowerMode);
                }
            }
        }

        /// <summary>
        /// Ref is kept for the signature; history is only changed in place and is never reassigned.
        /// </summary>
        private void UpdateHistory(ref FTSUserInterface.Settings.ApplicationHistory history, RalleLin.Settings.AutoSaveSettings autoSaveSettings)
        {
            if (null == history)
            {
                return;
            }
            // Adds one entry per item, including repeated folders; any removal of duplicates is
            // left to RecentAutoSaveDirectories.
            foreach (RalleLin.AutoSaveData.AutoSaveItem item in autoSaveSettings.AutoSaveItems)
            {
                history.RecentAutoSaveDirectories.Add(item.FileDirectory);
            }
        }
    }
}
