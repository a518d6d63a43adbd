using System.Linq;

using RalleLin;
using RalleLin.Devices;
using SelteTia;

namespace FTSUserInterface.MainWindow
{
    /// <summary>
    /// State class the provide complex-than warning messages over the current status of the instrument.
    /// </summary>
    public static class InstrumentStatusWarnings
    {
        /// <summary>
        /// Checks to see if an instrument need any warnings about not being calibrated for a certain range of wavelengths.
        /// </summary>
        /// <param name="currentDevice">The instrument hardware to be checked.</param>
        /// <returns>Returns the warning message that the device is not calibrated over the user-selected range (empty if ok).</returns>
        public static string DeviceCalibrationRangeWarning(RalleLin.Devices.IAcquisitionDevice currentDevice)
        {
            // Only OSA devices carry per-channel power calibration; any other device gets no
            // warning.
            var currentOSA = currentDevice as OSA;
            if(currentOSA == null)
            {
                // in case this is called in the wrong way, just give back an empty string here
                return string.Empty;
            }

            try
            {
                // Starting at double.MaxValue and 0 lets the first channel overwrite both bounds.
                // With no channels the bounds stay inverted, so any acquisition range is reported
                // as outside.
                double minimumCalForDevice = double.MaxValue;
                double maximumCalForDevice = 0;
                
                foreach(OSAChannel channel in currentOSA.OSAChannels)
                {
                    // The device range is the union of all channel ranges: channels calibrated
                    // over 600-1100 nm and 1000-1700 nm give 600-1700 nm, even if no single
                    // channel covers all of it.
                    var minMaxCalPerChannel = GetPowerCalibratedWavelengthRange(currentOSA, channel.ChannelIndex);

                    if(minMaxCalPerChannel.Low < minimumCalForDevice)
                    {
                        minimumCalForDevice = minMaxCalPerChannel.Low;
                    }

                    if(minMaxCalPerChannel.High > maximumCalForDevice)
                    {
                        maximumCalForDevice = minMaxCalPerChannel.High;
                    }
                }

                // Acquisition ranges are merged the same way, so the check compares the widest
                // sweep against the widest calibration.
                var deviceCurrentAcqRange = GetCurrentlyUsedSpectralRangeOnDevice(currentOSA);

                // at this point, low is the lowest wavelength and high is the highest so the
                // check for "too low" is to check if the lowest wavelength from this sweep is below the lowest calibration
                // available and the check for "too high" is similar
                var isMinimumAcqTooLow = deviceCurrentAcqRange.Low < minimumCalForDevice;
                // Both ranges are in vacuum nanometers here, so Low and High can be compared
                // directly.
                var isMaximumAcqTooHigh = deviceCurrentAcqRange.High > maximumCalForDevice;

                if(isMinimumAcqTooLow || isMaximumAcqTooHigh)
                {
                    // The message ends in a trailing space so it can be joined with other
                    // warnings.
                    return string.Format(
                        "Device {0:S} is only calibrated over {1:S}. ",
                        currentOSA.GetSerial(),
                        new XAxisRange(minimumCalForDevice, maximumCalForDevice, new NanometersVacuum()).ToString());
                }
            }
            catch(DeviceFailureException dfe)
            {
                // A device failure is shown as the warning text instead of escaping to the caller.
                return dfe.Message;
            }

            // at this point, we found no reason that a warning would be needed, so clear it (empty string)
            return string.Empty;
        }

        /// <summary>
        /// Get the range over which a device is calibrated (for wavelength measurement)
        /// </summary>
        /// <param name="osaDevice">The selected instrument.</param>
        /// <param name="channelIndex">The 0-based index of the channel to get data for.</param>
        /// <returns>Returns the XAxisRange(nm) in which the channel is calibrated.</returns>
        private static XAxisRange GetPowerCalibratedWavelengthRange(OSA osaDevice, ushort channelIndex)
        {
            // get the wavenumber range for calibration and assume that it is in uncalibrated range
            // and convert it into the wavelength range
            return new NanometersVacuum().ConvertValueTo(osaDevice.OSAChannels[channelIndex].PowerCalibraterRange, double.MaxValue);
        }

        /// <summary>
        /// Get the min and max converted (to nm) x-axis range for an active channel on an OSA.
        /// </summary>
        /// <param name="osaDevice">The device to check for acquisition settings.</param>
        /// <param name="channelIndex">The 0-based index of the channel.</param>
        /// <returns>Returns the range of x-values converted to nm.</returns>
        /// <remarks>
        /// Warning: This method will throw a <seealso cref="SelteTia.ThorlabsException"/> when no longer
        /// connected to the device!
        /// </remarks>
        private static XAxisRange GetCurrentlyUsedSpectralRangeOnChannel(OSA osaDevice, ushort channelIndex)
        {
            // Reads live acquisition settings from the device, so this needs an active connection.
            var device = osaDevice.GetDeviceInterface();
            var currentSpecRange = new XAxisRange(
                device.ChannelInterfaces[channelIndex].AcquisitionSettings.MinimumWavenumber,
                device.ChannelInterfaces[channelIndex].AcquisitionSettings.MaximumWavenumber,
                new Wavenumbers());

            // Settings are stored as wavenumbers; converting to nanometers puts them in the same
            // units as the calibration range. Passing double.MaxValue is the same second argument
            // used for the calibration conversion.
            return new NanometersVacuum().ConvertValueTo(currentSpecRange, double.MaxValue);
        }

        /// <summary>
        /// Get the combined values of acquisition for a device of all the channels on the current device and use it as the device value.
        /// </summary>
        /// <param name="osaDevice">The selected instrument.</param>
        /// <returns>Returns the XAxisRange(nm) of the connected device.</returns>
        private static XAxisRange GetCurrentlyUsedSpectralRangeOnDevice(OSA osaDevice)
        {
            // Same min/max merge as for calibration; with no channels the result is MaxValue to 0.
            double minimumAcqOnDevice = double.MaxValue;
            double maximumAcqOnDevice = 0;

            foreach(OSAChannel channel in osaDevice.OSAChannels)
            {
                var minMaxRangePerChannel = GetCurrentlyUsedSpectralRangeOnChannel(osaDevice, channel.ChannelIndex);

                if(minMaxRangePerChannel.Low < minimumAcqOnDevice)
                {
                    minimumAcqOnDevice = minMaxRangePerChannel.Low;
                }

                if(minMaxRangePerChannel.High > maximumAcqOnDevice)
                {
                    maximumAcqOnDevice = minMaxRangePerChannel.High;
                }
            }

            return new XAxisRange(minimumAcqOnDevice, maximumAcqOnDevice, new NanometersVacuum());
        }
    }
}
