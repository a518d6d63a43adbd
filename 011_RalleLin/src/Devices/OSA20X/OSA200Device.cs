/*
 * Represents one OSA200-series instrument on top of OSADeviceBase. The constructor wires channel
 * 0, subscribes to the interface's mode-change events, and creates the resolution, sensitivity and
 * detector-temperature mode managers plus three environment sensors. Mode-change events come back
 * through the On*CB handlers, which report the manager's current value to the base class. Dispose
 * reverses the wiring and closes the spectrometer, after which the interface reference is null.
 * The file also defines the OSA20X mode managers and a set of table and parameter index constants.
 */
using System;
using System.Collections.Generic;
using SelteTia;
using RalleLin.Devices;
using RalleLin.Devices.OSAGeneric;
using RalleLin.Plugins;

namespace RalleLin.Devices.OSA20X
{
    [DeviceClass("Environment Sensing Device")]
    public class OSA200Device : OSADeviceBase, IDisposable, IDevice, IScriptableDevice, IDoubleSidedInterferogramAcquiringDevice, IDeviceWithUserCalibratableWavelength, IDeviceWithUserCalibratablePower
    {
        /// <summary>
        /// Returned by GetSeriesIdentifier to tag this device family.
        /// </summary>
        public static readonly string SeriesIdentifier = "GOT_OSA200_SERIES";
        /// <summary>
        /// Static and shared by every instance. readonly fixes only the list reference, not its
        /// contents. Six entries are Hidden and the rest Enabled.
        /// </summary>
        public static readonly List<KeyValuePair<ButtonHideIdentifier, ButtonState>> ButtonList = new List<KeyValuePair<ButtonHideIdentifier ,ButtonState>>()
        {
            GenerateKeyValuePair(ButtonHideIdentifier.SaveSingle, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.ExportTrace, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.AutoSaveConfig, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.SaveAll, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.SaveImage, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Print, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Script, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Repeat, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Single, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.ConnectDevices, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Devices, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.AutoSetup, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.SignalAnalysis, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Pulsed, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.BackgroundCorrect, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.FreeSpaceAlign, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.SetPiezo, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.RedoPiezo, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.WavelengthCalibration, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.PowerCalibration, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Wavemeter, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Coherence, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.PowerAnalysis, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Statistics, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.CurveFit, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.PeakTrack, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.ValleyTrack, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Color, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.OSNR, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.ORR, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.Invert, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.AddNoise, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Resample, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Undo, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Redo, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Apodize, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Smooth, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.MathCurveFit, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.ZeroOut, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.CutTrace, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Derivative, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Convolve, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Stitch, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Math, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.CalculateSpectrum, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.CalculateInterferogram, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.PhaseCorrection, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.ReferenceFit, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.Baseline, ButtonState.Enabled),
            GenerateKeyValuePair(ButtonHideIdentifier.LineSearch, ButtonState.Hidden),
            GenerateKeyValuePair(ButtonHideIdentifier.MeasurementAssistant, ButtonState.Enabled)
        };
    
        /// <summary>
        /// These three managers back the public mode properties and are read by the change
        /// callbacks.
        /// </summary>
        private OSA20XResolutionMode _resolutionModeManager;
        private OSA20XSensitivityMode _sensitivityModeManager;
        private OSA20XDetectorTemperatureMode _temperatureModeManager;

        [DeviceStatus("Resolution mode", Unit.noUnit)]
        public OSA20XResolutionModeValue CurrentResolutionMode { get { return (OSA20XResolutionModeValue)_resolutionModeManager.CurrentValue(); } }

        [DeviceStatus("Sensitivity mode", Unit.noUnit)]
        public OSA20XSensitivityModeValue CurrentSensitivityMode { get { return (OSA20XSensitivityModeValue)_sensitivityModeManager.CurrentValue(); } }

        public override DiscreteSelectableDeviceMode ResolutionMode { get { return _resolutionModeManager; } }
        public override DiscreteSelectableDeviceMode SensitivityMode { get { return _sensitivityModeManager; } }
        public override DiscreteSelectableDeviceMode DetectorTemperatureMode { get { return _temperatureModeManager; } }
        /// <summary>
        /// The three oscilloscope modes always throw, so callers must not request them from this
        /// device.
        /// </summary>
        public override DiscreteSelectableDeviceMode OscilloscopeAcquisitionTime { get { throw new NotSupportedException(); } }
        public override DiscreteSelectableDeviceMode OscilloscopeSampleRate { get { throw new NotSupportedException(); } }
        public override DiscreteSelectableDeviceMode OscilloscopeTriggerType { get { throw new NotSupportedException(); } }

        public OSA200Device(IDeviceInterface deviceInterface) : base(deviceInterface)
        {
			// The array is sized by the interface's channel count, but only slot 0 is populated
			// here.
			_detectors = new OSA200Channel[_deviceInterface.NumberOfChannels];
            _detectors[0] = new OSA200Channel(_deviceInterface.ChannelInterfaces[0]);
            // RegisterCallbacks subscribes before the mode managers below exist, and the handlers
            // reach those managers through the mode properties.
            RegisterChannels();
            RegisterCallbacks();
            _resolutionModeManager = new OSA20XResolutionMode(_deviceInterface, this, 0);
            _sensitivityModeManager = new OSA20XSensitivityMode(_deviceInterface, this, 0);
            _temperatureModeManager = new OSA20XDetectorTemperatureMode(_deviceInterface, this, 0);
                        
            _pressureSensor = new OSA20XPressureSensor(_deviceInterface.InstrumentDescription, _deviceInterface.AcquisitionSettings);
            _temperatureSensor = new OSA20XTemperatureSensor(_deviceInterface.InstrumentDescription, _deviceInterface.AcquisitionSettings);
            _humiditySensor = new OSA20XHumiditySensor(_deviceInterface.InstrumentDescription, _deviceInterface.AcquisitionSettings);
            // Marks the instance as live so that Dispose does its cleanup once.
            _isDisposed = false;
        }

        /// <summary>
        /// Standard dispose pattern: cleanup runs here and the finalizer is suppressed, so
        /// Dispose(false) never runs afterward.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, which skips the managed cleanup and only sets the flag.
        /// </summary>
        ~OSA200Device()
        {
            Dispose(false);
        }
        
        bool _isDisposed;

        protected void OnChangeResolutionCB(object sender, EventArgs ignored)
        {
            // Reports the new value read back from the manager, not a value carried by the event,
            // so the event arguments are ignored.
            this.NotifyOfModeChangeComplete("ResolutionMode", this.ResolutionMode.CurrentValue());
        }

        protected void OnChangeSensitivityCB(object sender, EventArgs ignored)
        {
            this.NotifyOfModeChangeComplete("SensitivityMode", this.SensitivityMode.CurrentValue());
        }

        protected void OnChangeDetectorTemperatureModeCB(object sender, EventArgs ignored)
        {
            this.NotifyOfModeChangeComplete("DetectorTemperatureMode", this.DetectorTemperatureMode.CurrentValue());
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once, so repeated Dispose calls are harmless.
            if (_isDisposed)
                return;
            if (disposing)
            {
                DeregisterChannels();
                // Unsubscribing must happen before _deviceInterface is set to null, because
                // DeregisterCallbacks dereferences it.
                DeregisterCallbacks();
                if (_deviceInterface != null)
                {
                    // Clears any remaining callbacks on the interface, then closes the
                    // spectrometer. The null assignment afterward means any later member that uses
                    // the interface would fail.
                    _deviceInterface.ClearCallbacks();
                    _deviceInterface.CloseSpectrometer();
                    _deviceInterface = null;
                }
            }
            _isDisposed = true;
        }

        public void RegisterCallbacks()
        {
            _deviceInterface.OnResolutionModeChanged += OnChangeResolutionCB;
            _deviceInterface.OnSensitivityModeChanged += OnChangeSensitivityCB;
            _deviceInterface.OnDetectorTemperatureModeChanged += OnChangeDetectorTemperatureModeCB;
        }

        public void DeregisterCallbacks() 
        { 
            _deviceInterface.OnResolutionModeChanged -= OnChangeResolutionCB;
            _deviceInterface.OnSensitivityModeChanged -= OnChangeSensitivityCB;
            _deviceInterface.OnDetectorTemperatureModeChanged -= OnChangeDetectorTemperatureModeCB;
        }

        /// <summary>
        /// Always returns channel 0, whatever the display view.
        /// </summary>
        public override ushort GetDefaultWriteChannel(DisplayView displayView) { return 0; } // no need to select channel for this device
        public override string GetSeriesIdentifier()
        {
            return OSA200Device.SeriesIdentifier;
        }

        #region IDeviceWithUserCalibratablePower
        /// <summary>
        /// Returns true whenever the interface call returns without throwing. There is no false
        /// path here.
        /// </summary>
        public bool ReadPowerCalibrationCoefficients()
        {
            _deviceInterface.ReadPowerCalibrationCoefficients();
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Two detector-temperature choices, Low and High, added with numbers 0 and 1.
    /// </summary>
    internal class OSA20XDetectorTemperatureMode : OSADetectorTemperatureMode
    {
        public static readonly string LowMode = "Low Temperature";
        public static readonly string HighMode = "High Temperature";

        public OSA20XDetectorTemperatureMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex) : 
            base(deviceInterface, owner, channelIndex) 
        {
            SingleDeviceMode modeLow = new SingleDeviceMode(this, LowMode, 0);
            SingleDeviceMode modeHigh = new SingleDeviceMode(this, HighMode, 1);

            m_modes.Add(modeLow);
            m_modes.Add(modeHigh);
        }

        /// <summary>
        /// When the mode is not Enabled the maximum drops to 0. That leaves only the mode numbered
        /// 0 within range.
        /// </summary>
        public override int MaximumValue()
        {
            if(Enabled)
                return 1;
            else
                return 0;
        }
    }

    internal class OSA20XResolutionMode : OSAResolutionMode
    {
        public static readonly string LowResolutionMode = "Low Resolution";
        public static readonly string HighResolutionMode = "High Resolution";

        public OSA20XResolutionMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex) : 
            base(deviceInterface, owner, channelIndex)
        {
            SingleDeviceMode modeLow = new SingleDeviceMode(this, LowResolutionMode, 0);
            SingleDeviceMode modeHigh = new SingleDeviceMode(this, HighResolutionMode, 1);

            m_modes.Add(modeLow);
            m_modes.Add(modeHigh);
        }

        /// <summary>
        /// Fixed at 1, the higher of the two numbers passed for the resolution modes.
        /// </summary>
        public override int MaximumValue()
        {
            return 1;
        }       
    }

    internal class OSA20XSensitivityMode : OSASensitivityMode
    {
        public static readonly string Low = "Low Sensitivity";
        public static readonly string MLow = "Medium Low Sensitivity";
        public static readonly string MHigh = "Medium High Sensitivity";
        public static readonly string High = "High Sensitivity";

        public OSA20XSensitivityMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
            : base(deviceInterface, owner, channelIndex)
        {
            // The numbers passed do not follow the order of addition. Low carries 1 and Medium Low
            // carries 0, so list position and number differ for the first two entries.
            SingleDeviceMode modeLow = new SingleDeviceMode(this, Low, 1);
            SingleDeviceMode modeMLow = new SingleDeviceMode(this, MLow, 0);
            SingleDeviceMode modeMHigh = new SingleDeviceMode(this, MHigh, 2);
            SingleDeviceMode modeHigh = new SingleDeviceMode(this, High, 3);            

            m_modes.Add(modeLow);
            m_modes.Add(modeMLow);
            m_modes.Add(modeMHigh);
            m_modes.Add(modeHigh);            
        }

        /// <summary>
        /// 3 is the highest number passed above, the one given to High Sensitivity.
        /// </summary>
        public override int MaximumValue()
        {
            return 3;
        }
    }

    /// <summary>
    /// Index constants for tables and parameters. They are static readonly rather than const, so
    /// they are read at run time instead of being copied into callers at compile time.
    /// </summary>
    public static class OSA20XInternalDefinitions
    {
        public static readonly byte TableIndex_PowerCalibrationWavelengths = 0;
        public static readonly byte TableIndex_PowerCalibrationCoefficients = 1;

        public static readonly byte Parameter_PowerCalibrationOffset = 9;
        public static readonly byte Parameter_DateOfPowerCalibration = 0;
    }
}
