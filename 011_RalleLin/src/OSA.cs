/*
 * Optical spectrum analyzer device. It combines many device interfaces, covering multichannel
 * spectrum and interferogram acquisition, gain switching, power calibration, auto setup, auto
 * power down, pulsed measurement and selectable sensitivity. On top of these it adds
 * instrument-wide processing settings, interferogram cropping, pressure, temperature and humidity
 * sensors, and several discrete selectable modes. It also raises events around mode changes and
 * gives access to the SelteTia device interface.
 */
using System;

namespace RalleLin
{
    /// <summary>
    /// Optical spectrum analyzer device.
    /// </summary>
    public interface OSA : IMultipleChannelSpectrumDevice, IMultipleChannelDevice, ISpectrumDevice, IDevice, IEnvironmentMeasuringDevice, IMultipleChannelGainSwitchableDevice, IGainSwitchableDevice, IMultipleChannelPowerCalibratedDevice, IAutoSetupDevice, IAutoPowerDownDevice, Devices.IInterferogramAcquisitionDevice, IInterferogramAcquiringDevice, Devices.ISpectrumAcquisitionDevice, Devices.IAcquisitionDevice, ISpectrumAcquiringDevice, IMultipleChannelSpectrumAcquiringDevice, IMultipleChannelInterferogramAcquiringDevice, Devices.IPulsedMeasuringDevice, Devices.ISensitivitySelectableDevice, IDeviceWithMeasurementAssistant, IDeviceWithStoredData, IDeviceWithInterferogramSignalAnalyzer
    {
        int AcquisitionInterval { get; set; }
        ApodizationType Apodization { get; set; }
        PhaseCorrectionType PhaseCorrection { get; set; }
        int ZeroFill { get; set; }
        /// <summary>
        /// The returned value is the Devices.Series enum: OSA200, OSA300 or UnknownSeries.
        /// </summary>
        Devices.Series DeviceSerie { get; }
        bool CropInterferogramEnabled { get; }
        double CropInterferogramFrom { get; }
        double CropInterferogramTo { get; }
        /// <summary>
        /// CropInterferogramEnabled, CropInterferogramFrom and CropInterferogramTo have only
        /// getters, so in this interface this call is the one way to switch cropping on or off
        /// together with its opdMin and opdMax bounds.
        /// </summary>
        void EnableCropInterferogram(bool enable, double opdMin, double opdMax);
        IEnvironmentSensor PressureSensor();
        IEnvironmentSensor TemperatureSensor();
        IEnvironmentSensor HumiditySensor();

        /// <summary>
        /// Called before a device mode changes
        /// </summary>
        event EventHandler<DeviceModeChangeEventArgs> ModeChanging;

        /// <summary>
        /// Called after a device mode has changed
        /// </summary>
        event EventHandler<DeviceModeChangeEventArgs> ModeChanged;

        /// <summary>
        /// These selectable modes are exposed as DiscreteSelectableDeviceMode objects through
        /// getters only.
        /// </summary>
        DiscreteSelectableDeviceMode ResolutionMode { get; }
        DiscreteSelectableDeviceMode OscilloscopeAcquisitionTime { get; }
        DiscreteSelectableDeviceMode OscilloscopeSampleRate { get; }
        DiscreteSelectableDeviceMode OscilloscopeTriggerType { get; }
        XAxisRange PowerCalibraterRange { get; }
        DiscreteSelectableDeviceMode DetectorTemperatureMode { get; }
        /// <summary>
        /// Reports a change by mode name and new integer value, alongside the ModeChanging and
        /// ModeChanged events declared above.
        /// </summary>
        void NotifyOfModeChange(string modeName, int newModeValue);
        ushort SpecIndex { get; }
        bool MotorRunning { get; set; }
        /// <summary>
        /// Gives direct access to the SelteTia device interface beneath this device.
        /// </summary>
        SelteTia.IDeviceInterface GetDeviceInterface();
        bool IsBlockingAimingBeamOpen { get; }
    }
}
