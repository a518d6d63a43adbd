/*
 * Turns the acquisition settings of a list of OSA devices into an XML tree and applies such a tree
 * back. The root "OSA" holds one element per device, named from its cleaned serial. Each child of
 * that element holds one setting plus Category and Type attributes. GetConfiguration reads every
 * value through InterfaceFactory. SetConfiguration looks up the same names and passes each present
 * value to a TrySet helper, which writes it and logs a read-back mismatch. SetDeviceList must be
 * called first; without a list, GetConfiguration returns an empty root and SetConfiguration does
 * nothing.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Xml.Linq;

using RalleLin.Devices;


namespace RalleLin.Devices
{
    internal class OSADevicePluginSettings
    {
        /// <summary>
        /// Holds the caller's sequence itself, not a copy, so later changes to that list show up in
        /// the next read or write.
        /// </summary>
        private IEnumerable<OSA> _OSAs;

        #region const strings
        /// <summary>
        /// GetConfiguration writes these names and SetConfiguration looks them up, so renaming one
        /// makes previously saved XML no longer match.
        /// </summary>
        private static string ApodizationString { get => "Apodization"; }
        private static string InstrumentModelString { get => "InstrumentModel"; }
        private static string ZeroFillString { get => "ZeroFill"; }
        private static string PhaseCorrectionString { get => "PhaseCorrection"; }
        private static string ResolutionModeString { get => "ResolutionMode"; }
        private static string SensitivityModeString { get => "SensitivityMode"; }
        private static string AcquisitionIntervalString { get => "AcquisitionInterval"; }
        private static string AutoGainString { get => "AutoGain"; }
        private static string CategoryString { get => "Category"; }
        private static string InstrumentSettingString { get => "InstrumentSetting"; }
        private static string TypeString { get => "Type"; }
        #endregion

        public OSADevicePluginSettings()
        {
            _OSAs = null;

            // Allow for mock of actual device interface
            InterfaceFactory = new OSADeviceInterfaceFactory();
        }

        public void SetDeviceList(IEnumerable<OSA> newList)
        {
            _OSAs = newList;
        }

        /// <summary>
        /// All reads in GetConfiguration go through this factory. So do all writes except
        /// resolution and sensitivity mode, which use the device's own objects.
        /// </summary>
        public OSADeviceInterfaceFactory InterfaceFactory { get; set; }

        /// <summary>
        /// For one device with channels 0 and 1, each child is inserted with AddFirst. The element
        /// therefore ends up ordered AutoGain-1, AutoGain-0, Apodization, ZeroFill,
        /// PhaseCorrection, ResolutionMode, SensitivityMode, AcquisitionInterval. Devices appear in
        /// reverse list order. SetConfiguration finds elements by name, so this order does not
        /// affect it.
        /// </summary>
        public XElement GetConfiguration()
        {
            var configuration = new XElement("OSA");

            if (_OSAs == null)
            {
                return configuration;
            }

            foreach (var osa in _OSAs)
            {
                // Two separate factory calls each build their own interface object. One supplies
                // the mode readings and the other the acquisition settings.
                var deviceInterface = InterfaceFactory.GetDeviceInterface(osa.SpecIndex);
                var acquisitionSettings =
                    InterfaceFactory.GetDeviceAcquisitionSettings(osa.SpecIndex);
                
                // The cleaned serial becomes the element name. Two devices that clean to the same
                // name, such as two with no serial, give two elements of that name.
                // SetConfiguration then reads only the first, which belongs to the later device in
                // the list.
                var osaConfig = new XElement(VerifySerial(osa.GetSerial()));
                var instrModelAttribute = InstrumentModelString;
                osaConfig.SetAttributeValue(instrModelAttribute, osa.GetDeviceModel());
                // Apodization and phase correction are stored as the text of their wrapper types,
                // and the matching TrySet helper rebuilds them from that text.
                var modelAttribute = new XElement(ApodizationString, new ApodizationType(acquisitionSettings.Apodization).ToString());
                modelAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                modelAttribute.SetAttributeValue(TypeString, "String");
                var zeroAttribute = new XElement(ZeroFillString, acquisitionSettings.ZeroFillFactor);
                zeroAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                zeroAttribute.SetAttributeValue(TypeString, "Int32");
                var phaseAttribute = new XElement(PhaseCorrectionString, new PhaseCorrectionType(acquisitionSettings.PhaseCorrectionType).ToString());
                phaseAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                phaseAttribute.SetAttributeValue(TypeString, "String");
                var resolutionModeAttribute = new XElement(ResolutionModeString, deviceInterface.GetCurrentResolutionMode());
                resolutionModeAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                resolutionModeAttribute.SetAttributeValue(TypeString, "Int32");
                var sensitivityModeAttribute = new XElement(SensitivityModeString, deviceInterface.GetCurrentSensitivityMode());
                sensitivityModeAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                sensitivityModeAttribute.SetAttributeValue(TypeString, "Int32");
                // Written with Type "UInt32", but TrySetAcquisitionInterval parses the text as
                // int, so a stored value above int.MaxValue is skipped when read back.
                var acquisitionIntervalAttribute = new XElement(AcquisitionIntervalString, acquisitionSettings.AcquisitionInterval);
                acquisitionIntervalAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                acquisitionIntervalAttribute.SetAttributeValue(TypeString, "UInt32");
                osaConfig.AddFirst(acquisitionIntervalAttribute);
                osaConfig.AddFirst(sensitivityModeAttribute);
                osaConfig.AddFirst(resolutionModeAttribute);
                osaConfig.AddFirst(phaseAttribute);
                osaConfig.AddFirst(zeroAttribute);
                osaConfig.AddFirst(modelAttribute);

                foreach (var channel in osa.OSAChannels)
                {
                    var channelInterface =
                        InterfaceFactory.GetChannelAcquisitionSettings(osa.SpecIndex,
                            channel.ChannelIndex);
                    // One element per channel, named with the channel index, for example
                    // "AutoGain-0"; the bool is written as "true" or "false".
                    var gainAttribute = new XElement(AutoGainString + "-" + channel.ChannelIndex, channelInterface.AutomaticGain);
                    gainAttribute.SetAttributeValue(CategoryString, InstrumentSettingString);
                    gainAttribute.SetAttributeValue(TypeString, "Boolean");
                    osaConfig.AddFirst(gainAttribute);
                }
                configuration.AddFirst(osaConfig);
            }

            return configuration;
        }

        /// <summary>
        /// A device whose element is absent is left unchanged. Each setting inside is applied
        /// independently, so a missing or unreadable element skips only that setting. Auto gain for
        /// each channel is applied first, then apodization, zero fill, phase correction,
        /// acquisition interval, resolution mode and sensitivity mode.
        /// </summary>
        public void SetConfiguration(XElement value)
        {
            if (value == null || _OSAs == null)
            {
                return;
            }

            foreach (var osa in _OSAs)
            {
                var serial = VerifySerial(osa.GetSerial());
                var osaConfig = value.Element(serial);
                if (osaConfig != null)
                {
                    foreach (var channel in osa.OSAChannels)
                    {
                        TrySetAutoGain(osaConfig.Element(AutoGainString + "-" + channel.ChannelIndex), osa, channel.ChannelIndex);
                    }
                    TrySetApodization(osaConfig.Element(ApodizationString), osa);
                    TrySetZeroFill(osaConfig.Element(ZeroFillString), osa);
                    TrySetPhaseCorrection(osaConfig.Element(PhaseCorrectionString), osa);
                    TrySetAcquisitionInterval(osaConfig.Element(AcquisitionIntervalString), osa);
                    TrySetResolutionMode(osaConfig.Element(ResolutionModeString), osa);
                    TrySetSensitivityMode(osaConfig.Element(SensitivityModeString), osa);
                }
            }
        }

        /// <summary>
        /// A null or empty serial, or one with no letters or digits, becomes "NoSerial". Otherwise
        /// every character that is not a letter or digit is removed, so "SN 12-34" becomes "SN1234",
        /// and a result that starts with a digit is prefixed with "_".
        /// </summary>
        private static string VerifySerial(string serial)
        {
            if (serial == null || serial.Length < 1)
            {
                return @"NoSerial";
            }
            // The character class covers ASCII letters and digits only, so accented and other
            // non-ASCII letters are removed too.
            var cleaned = Regex.Replace(serial, @"[^A-Za-z0-9]+", @"");
            if (cleaned.Length < 1)
            {
                return @"NoSerial";
            }
            // An XML element name cannot begin with a digit, so "123" becomes "_123".
            return char.IsDigit(cleaned[0]) ? "_" + cleaned : cleaned;
        }

        /// <summary>
        /// Writes the parsed value, then reads the property back from the same settings object. A
        /// mismatch is logged as an error, and no exception reaches the caller.
        /// </summary>
        private void TrySetApodization(XElement apodization, OSA osaDevice)
        {
            if (apodization != null)
            {
                var acquisitionSettings = InterfaceFactory.GetDeviceAcquisitionSettings(
                    osaDevice.SpecIndex);
                var val = new ApodizationType(apodization.Value);
                acquisitionSettings.Apodization = (int)val;
                if (val != acquisitionSettings.Apodization)
                {
                    var error = $@"Failed to set apodization of " +
                        $@"{osaDevice.GetSerial():S} to " +
                        $@"{val.ToString():S}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                }
            }
        }

        /// <summary>
        /// Text that is not an integer, such as "abc", skips the setting without logging. "4" sets
        /// a factor of 4, then the read-back is checked as for apodization.
        /// </summary>
        private void TrySetZeroFill(XElement zeroFill, OSA osaDevice)
        {
            int val = 0;
            if (zeroFill != null && int.TryParse(zeroFill.Value, out val))
            {
                var acquisitionSettings = InterfaceFactory.GetDeviceAcquisitionSettings(
                    osaDevice.SpecIndex);
                acquisitionSettings.ZeroFillFactor = val;
                if (val != acquisitionSettings.ZeroFillFactor)
                {
                    var error = $@"Failed to set Zero Fill of " +
                        $@"{osaDevice.GetSerial():S} to " +
                        $@"{val.ToString():D}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                }
            }
        }

        /// <summary>
        /// Same write and read-back check as TrySetApodization, using the PhaseCorrectionType text;
        /// the logged value is the integer form.
        /// </summary>
        private void TrySetPhaseCorrection(XElement phaseCorrection, OSA osaDevice)
        {
            if (phaseCorrection != null)
            {
                var acquisitionSettings = InterfaceFactory.GetDeviceAcquisitionSettings(
                    osaDevice.SpecIndex);
                var val = new PhaseCorrectionType(phaseCorrection.Value);
                acquisitionSettings.PhaseCorrectionType = (int)val;
                if (val != acquisitionSettings.PhaseCorrectionType)
                {
                    var error = $@"Failed to set Phase Correction of " +
                        $@"{osaDevice.GetSerial():S} to " +
                        $@"{(int)val:D}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                }
            }
        }

        /// <summary>
        /// Skips when the element is absent, the device has no ResolutionMode, or the text is not
        /// an integer. A DeviceFailureException from Set is logged in full. Any other exception is
        /// discarded, so this step does not stop the remaining settings.
        /// </summary>
        private void TrySetResolutionMode(XElement resolutionMode, OSA osaDevice)
        {
            try
            {
                int val;
                if (resolutionMode != null &&
                    osaDevice.ResolutionMode != null &&
                    int.TryParse(resolutionMode.Value, out val))
                {
                    osaDevice.ResolutionMode.Set(val);
                }
            }
            catch (DeviceFailureException e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, e.ToString());
            }
            catch (Exception)
            {
                // Do NOTHING!
            }
        }

        /// <summary>
        /// Same guard and exception handling as TrySetResolutionMode, applied to SensitivityMode.
        /// </summary>
        private void TrySetSensitivityMode(XElement sensitivityMode, OSA osaDevice)
        {
            try
            {
                int val;
                if (sensitivityMode != null &&
                    osaDevice.SensitivityMode != null &&
                    int.TryParse(sensitivityMode.Value, out val))
                {
                    osaDevice.SensitivityMode.Set(val);
                }
            }
            catch (DeviceFailureException e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, e.ToString());
            }
            catch (Exception)
            {
                // Do NOTHING!
            }
        }

        /// <summary>
        /// Same parse-and-verify pattern as TrySetZeroFill; a negative integer passes the parse and
        /// goes to the device as is.
        /// </summary>
        private void TrySetAcquisitionInterval(XElement acquisitionInterval, OSA osaDevice)
        {
            int val = 0;
            if (acquisitionInterval != null && int.TryParse(acquisitionInterval.Value, out val))
            {
                var acquisitionSettings = InterfaceFactory.GetDeviceAcquisitionSettings(
                    osaDevice.SpecIndex);
                acquisitionSettings.AcquisitionInterval = val;
                if (val != acquisitionSettings.AcquisitionInterval)
                {
                    var error = $"Failed to set Acquisition Interval of " +
                        $"{osaDevice.GetSerial():S} to " +
                        $"{val.ToString():D}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                }
            }
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace;
        /// anything else skips the channel. The uint index is narrowed to ushort for the factory
        /// call.
        /// </summary>
        private void TrySetAutoGain(XElement autoGain, OSA osaDevice, uint channelIndex)
        {
            bool val = false;
            if (autoGain != null && bool.TryParse(autoGain.Value, out val))
            {
                var channelSettings = InterfaceFactory.GetChannelAcquisitionSettings(
                    osaDevice.SpecIndex, (ushort)channelIndex);
                channelSettings.AutomaticGain = val;
                if (val != channelSettings.AutomaticGain)
                {
                    var error = $"Failed to set var Gain of " +
                        $"{osaDevice.GetSerial():S} to " +
                        $"{val.ToString():D}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, error);
                }
            }
        }
    }
}
