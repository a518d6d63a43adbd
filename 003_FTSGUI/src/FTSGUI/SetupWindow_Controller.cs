/*
 * Moves values between setup panels and the stored settings. It fills the peak-tracking panel from
 * the analysis options, the active trace and the active device, and writes the panel's values back
 * into the options. It also copies system settings into and out of a panel, switches the user
 * experience level and restores factory defaults on software and devices. The software settings,
 * trace list and device manager fields are inherited from the base controller and shared by all
 * methods. Apply methods read the panel's current values, so they expect the matching setup method
 * to have filled it first.
 */
using FTSUserInterface.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Settings;

namespace FTSGUI
{
    class SetupWindow_Controller : DataDependentUIController
    {
        public SoftwareSettings GetUserSettings()
        {
            return m_settings;
        }
        public void ReloadPeakTrackSettingsUnitList(SettingsPanel_PeakTrack panel)
        {
            panel.ReloadUnitSelector();
        }
        /// <summary>
        /// The displayed x-range is picked in a fixed order, each choice replacing the last. The
        /// first choice is 1000 to 100000 wavenumbers, converted to the spectrum view's unit using
        /// the excitation wavelength. An active trace with a non-zero x span replaces it. Without
        /// such a trace, the active spectrum device's wavelength limits are used. The y unit stays
        /// milliwatts unless trace data supplies its own.
        /// </summary>
        public void SetupPeakTrackSettingsPanel(SettingsPanel_PeakTrack panel, IAnalysisOptions options)
        {
            //axis setting
            XAxisRange range_axis = new XAxisRange(1000, 100000, new Wavenumbers());
            
            // If the conversion fails, the range stays in wavenumbers.
            try
            {
                range_axis = m_settings.XAxisUnitIn(DisplayView.Spectrum).ConvertValueTo(range_axis, (double) options.ExcitationWavelength);
            }
            catch (ConversionException)
            {
            }

            Unit unit_yAxis_trace = new MilliWatt();
            ITraceData data = m_spectrumTraces.ActiveTrace().data;
            // A trace with XMin equal to XMax (no points, or a single one) is treated like no
            // data.
            if (data != null && data.XMin != data.XMax)
            {
                unit_yAxis_trace = data.GetYAxisUnit();
                XAxisRange dataRange = new XAxisRange(data.XMin, data.XMax, data.GetXAxisUnit());
                range_axis = (dataRange);// best estimation if data is present - use the x axis unit of the data
            }
            else
            {
                ISpectrumDevice active = m_deviceMgr.GetActive<ISpectrumDevice>();
                if (active != null)
                {
                    range_axis = new XAxisRange(active.MaximumWavelength(), active.MinimumWavelength(), new NanometersVacuum()); //device range as a second choice
                    try
                    {
                        // Unlike the first conversion, this one passes double.MaxValue instead of
                        // the excitation wavelength. On failure the range stays in vacuum
                        // nanometres.
                        range_axis = m_settings.XAxisUnitIn(DisplayView.Spectrum).ConvertValueTo(range_axis, double.MaxValue);
                    }
                    catch (ConversionException)
                    {
                    }
                }
            }

            panel.LimitRange = range_axis; // this must come before values like the thresholds, otherwise the limit range will override them.

            //general function
            PhysicalValue v_xMin;
            PhysicalValue v_xMax;
            // A missing XMin falls back to the low end of the chosen range.
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out v_xMin))
                v_xMin = range_axis.LowValue();
            // XMax also falls back when it equals XMin. For example, stored values of 500 and 500
            // become 500 up to the range's high end, so the panel never gets a zero-width range.
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out v_xMax) || v_xMin.value == v_xMax.value)
                v_xMax = range_axis.HighValue();
            XAxisRange selectedRange = new XAxisRange(v_xMin.value, v_xMax.value, v_xMin.unit); // don't care about the unit, handeled by range class
            panel.xAxisRange = selectedRange;

            //Threshold
            var minPeakHeightPV = options.Parameters[FTSAnalysisOptions.MinStrength];  // critical value, must throw
            panel.Value_minPeakHeight_dB = minPeakHeightPV.value;
            try
            {
                // The stored threshold is converted into the trace's y unit before display.
                PhysicalValue threshold_trace = options.Parameters[FTSAnalysisOptions.Threshold]; // the value is given in y axsis unit
                PhysicalValue threshold = (unit_yAxis_trace.ConvertValueTo(threshold_trace, double.MaxValue));
                panel.Value_threshold = threshold.value;
            }
            catch (ConversionException)
            {
                // If conversion fails, the raw stored value is shown without conversion.
                var threshold = options.Parameters[FTSAnalysisOptions.Threshold]; // the value is given in y axsis unit
                panel.Value_threshold = threshold.value;
            }
            // The units are set after the values, taken from the final range and the trace's y
            // unit.
            panel.Unit_xAxis = range_axis.Unit;
            panel.Unit_yAxis = unit_yAxis_trace;

            //Max Peak Num
            PhysicalValue maxPeakNum;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.MaxNumber, out maxPeakNum))
            {
                // The cast truncates, so a stored 12.7 shows as 12.
                panel.MaxPeakNum = (int)(maxPeakNum.value);
            }
            else
            {
                // When no maximum peak count is stored, the panel shows 2048.
                panel.MaxPeakNum = 2048;
            }

            // This runs after every property is set, so the panel takes all values at once.
            panel.StoreValuesInDialog();
        }
        /// <summary>
        /// Rebuilds all five peak-search parameters from the panel and hands them to the options in
        /// a single update.
        /// </summary>
        public void ApplyPeakSearchSettings(SettingsPanel_PeakTrack panel, IAnalysisOptions options)
        {
            // This pulls the user's edits into the panel properties, so it must run before any of
            // them are read.
            panel.ReadValuesFromDialog();
            Dictionary<string, PhysicalValue> setting = new Dictionary<string, PhysicalValue>();

            PhysicalValue threshold = new PhysicalValue(panel.Value_threshold, panel.Unit_yAxis);
            setting[FTSAnalysisOptions.Threshold] = threshold;  // value given in y-axis unit!

            double dBvalue = panel.Value_minPeakHeight_dB;
            PhysicalValue minPeakHeight = new PhysicalValue(dBvalue, new dBUnit());
            setting[FTSAnalysisOptions.MinStrength] = minPeakHeight; // dB values

            PhysicalValue from = panel.xAxisRange.LowValue();
            PhysicalValue to = panel.xAxisRange.HighValue();
            setting[FTSAnalysisOptions.XMin] = from; // must be in x-axis unit specified by user  and displayed - 1/cm  or nm vacuum
            setting[FTSAnalysisOptions.XMax] = to; // must be in x-axis unit specified by user  and displayed - 1/cm  or nm vacuum 

            // A count below 1 is raised to 1, so 0 or -5 is stored as 1. The count carries no
            // unit.
            PhysicalValue maxPeakNum = new PhysicalValue(Math.Max(1, panel.MaxPeakNum), null);
            setting[FTSAnalysisOptions.MaxNumber] = maxPeakNum;

            options.UpdateParameters(setting);
        }
        
        /// <summary>
        /// The operator name and sleep time come from a new SystemSettings instance. The other
        /// values come from the shared software settings. The sleep timer is shown only while an
        /// active device supports automatic power-down.
        /// </summary>
        public void SetupSystemSettingsPage(ISystemSettingsPanel panel)
        {
            SystemSettings settings = new SystemSettings();
            panel.OperatorName = settings.OperatorName;
            panel.EthernetAddress = m_settings.EthernetAddress;
            panel.InstrumentSleepTimerVisible = m_deviceMgr.GetActive<IAutoPowerDownDevice>() != null;
            panel.DeviceSleepTime_Minutes = settings.InstrumentSleepTimeMinutes;
            panel.UserExpLevel = m_settings.UserExperienceLevel;
            panel.IgnoreAimingBeamStatus = m_settings.IgnoreAimingBeamStatus;
            panel.ClearDataOnDeviceModeChange = m_settings.ClearDataOnDeviceModeChange;
            panel.IgnoreInterferogramTraceUpdateForPowerDown = m_settings.IgnoreInterferogramTraceUpdateForPowerDown;
            panel.OscilloscopeMasterSwitchEnabled = m_settings.OscilloscopeMasterSwitchEnabled;
            panel.ExcitationWavelengthRaman_nm = m_settings.ExcitationWavelengthRaman_nm;

        }

        /// <summary>
        /// Mirrors SetupSystemSettingsPage: the operator name and sleep time go to a new
        /// SystemSettings instance, and the rest go to the shared software settings.
        /// </summary>
        public void ApplySystemSettings(ISystemSettingsPanel panel)
        {
            SystemSettings settings = new SystemSettings();
            settings.OperatorName = panel.OperatorName;
            m_settings.EthernetAddress = panel.EthernetAddress;
            settings.InstrumentSleepTimeMinutes = panel.DeviceSleepTime_Minutes;
            m_settings.IgnoreAimingBeamStatus = panel.IgnoreAimingBeamStatus;
            m_settings.ClearDataOnDeviceModeChange = panel.ClearDataOnDeviceModeChange;
            m_settings.IgnoreInterferogramTraceUpdateForPowerDown = panel.IgnoreInterferogramTraceUpdateForPowerDown;
            m_settings.OscilloscopeMasterSwitchEnabled = panel.OscilloscopeMasterSwitchEnabled;

            // check if Raman devices are connected
            IRamanDevice[] ramanDevices = GlobalData.DeviceManager().ListAll<IRamanDevice>();
            // With no excitation wavelength entered and no Raman device listed, a Raman wavenumber
            // x unit is switched to plain wavenumbers. The test is for exactly 0, so a negative
            // entry does not cause the switch.
            if (panel.ExcitationWavelengthRaman_nm == 0 && (ramanDevices == null || ramanDevices.Length == 0))
            {
                if (m_settings.xAxisUnit is RamanWavenumber )
                    m_settings.xAxisUnit = new Wavenumbers();
            }

            // A negative entry is stored as 0, so -532 becomes 0.
            m_settings.ExcitationWavelengthRaman_nm = panel.ExcitationWavelengthRaman_nm > 0 ? panel.ExcitationWavelengthRaman_nm : 0;
        }
        public string[] GetLegendOptions()
        {
            // A new array of six fixed labels is built on each call.
            return new string[6] { "No Legend", "Trace Name", "Trace Comment", "File Name", "Sensitivity mode", "Resolution mode" };
        }

        /// <summary>
        /// Returns a generic label when there are no settings and a hint for Service mode. Any
        /// other level returns null.
        /// </summary>
        public string GetUserXPLevelButtonText()
        {
            SoftwareSettings sss = m_settings;
            if (sss == null) return "Switch Advanced/Basic level";

            if (sss.UserExperienceLevel == UserExperienceLevel.Basic)
                return "Switch to Advanced level";
            else if (m_settings.UserExperienceLevel == UserExperienceLevel.Advanced)
                return "Switch to Basic level";
            else if (m_settings.UserExperienceLevel == UserExperienceLevel.Service)
                return "Exit Service mode first";
            return null;
        }
        /// <summary>
        /// Only Basic and Advanced swap with each other. Service or any other level is left
        /// unchanged.
        /// </summary>
        public void ToggleUserXPLevel()
        {
            // toggle the experience level userwise but both modes between expert and operator level
            if (m_settings.UserExperienceLevel == UserExperienceLevel.Basic)
            {
                m_settings.UserExperienceLevel = UserExperienceLevel.Advanced;
            }
            else if (m_settings.UserExperienceLevel == UserExperienceLevel.Advanced)
            {
                m_settings.UserExperienceLevel = UserExperienceLevel.Basic;
            }
        }
        /// <summary>
        /// Software settings are reset first, then each spectrum device, then each single-value
        /// device.
        /// </summary>
        public void RestoreDefaultSettings(IDeviceManager deviceManager)
        {
            // set all software settings back to default
            m_settings.SetToDefault();

            // set all device settings back to default
            ISpectrumDevice[] allSpecDevices = deviceManager.ListAll<ISpectrumDevice>();
            for(int i = 0; i < allSpecDevices.Length; i++)
            {
                ISpectrumDevice specDevice = allSpecDevices[i];
                try
                {
                    specDevice.ResetToDefaultSettings();
                }
                catch (Exception)
                {
                    // A failed spectrum device is logged by serial and the loop goes on to the
                    // next device.
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, string.Format("Failed to reset to default settings on the device {0} ", specDevice.GetSerial()));
                }
            }
            ISingleValueDevice[] singleValueDevices = deviceManager.ListAll<ISingleValueDevice>();
            for(int i = 0; i < singleValueDevices.Length; i++)
            {
                // These resets are not caught, so an exception here stops the remaining devices
                // and reaches the caller.
                singleValueDevices[i].ResetToDefaultSettings();
            }
        }
    }

}
