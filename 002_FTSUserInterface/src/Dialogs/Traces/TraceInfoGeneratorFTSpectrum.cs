/*
 * Builds the FT-specific rows of the trace information dialog, grouped by PropertyGroupType.
 * IsGeneratorFor picks which traces this generator handles. Each Update override follows the same
 * steps: it gets the base rows, casts the spectrum, throws ArgumentException if the cast fails,
 * then appends its own rows. Which rows are added depends on the instrument family (IsOSA300 or
 * IsOSA200), whether the trace is stitched, how the trace is displayed, and whether the user is
 * basic. Local switch functions turn stored numeric codes into labels. Values are printed either
 * with the invariant culture or through NumberFormat.FormatValue.
 */
using System;
using System.Globalization;
using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;
using RalleLin.Plugins;
using RalleLin.Settings;

namespace FTSUserInterface.Dialogs.Traces
{
    /// <summary>
    /// Lists trace properties for spectra whose concrete type is exactly FTSpectrum; each override
    /// extends the base entries and appends FT-specific ones, so the base rows always come first.
    /// </summary>
    internal class TraceInfoGeneratorFTSpectrum : TraceInfoGeneratorSpectrumBase
    {
        /// <summary>
        /// Passes the device manager to the base class; this class keeps no state of its own, so
        /// every result depends only on the trace or spectrum passed in.
        /// </summary>
        public TraceInfoGeneratorFTSpectrum(IDeviceManagerWithPlugins deviceManagerWithPlugins)
            : base(deviceManagerWithPlugins)
        {
        }

        /// <summary>
        /// Accepts only array-backed trace data holding an FTSpectrum itself; a subclass of
        /// FTSpectrum fails the exact type comparison and goes to another generator.
        /// </summary>
        public override bool IsGeneratorFor(ITrace trace)
        {
            // Function-defined traces carry no array data, so they are rejected here before
            // GetSpectrum is called.
            if (!(trace.data is TraceDataWithArray))
            {
                // Function-defined or other non-array data ends here with false, without touching
                // the spectrum.
                return false;
            }
            return typeof(FTSpectrum) == GetSpectrum(trace).GetType();
        }

        /// <summary>
        /// Adds temperature, pressure and humidity rows to the Environment group, in that order,
        /// after whatever rows the base returned.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateEnvironmentInfo(ISpectrum spectrum)
        {
            // Appends "(measured)" or "(set)" so the reader can tell a sensor reading from a value
            // the user typed in.
            string MeasuredFlag(bool wasMeasured)
            {
                if (!wasMeasured)
                {
                    return "(set)";
                }
                return "(measured)";
            }
            // The list returned by the base is the one extended and returned, so base rows keep
            // their positions and these rows follow them.
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateEnvironmentInfo(spectrum);
            // Only the IFourierTransformSpectrum cast is checked here, and this method reads only
            // ISpectrum members, so any FT spectrum passes.
            IFourierTransformSpectrum fourierTransformSpectrum = spectrum as IFourierTransformSpectrum;
            // The check runs after the base call, so a non-FT spectrum reaches the base method
            // first and then throws here before any environment row is added.
            if (fourierTransformSpectrum == null)
            {
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // The invariant culture keeps the decimal point fixed whatever the Windows locale,
            // e.g. 23.456 prints as "23.5°C (measured)".
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.AcquisitionTemperature, string.Format(NumberFormatInfo.InvariantInfo, "{0:F1}°C ", new object[] { spectrum.Temperature }) + MeasuredFlag(spectrum.IsTemperatureValueMeasured), PropertyGroupType.Environment));
            // Pressure uses the same pattern as temperature, e.g. 1013.24 with
            // IsPressureValueMeasured false gives "1013.2 hPa (set)".
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.AcquisitionPressure, string.Format(NumberFormatInfo.InvariantInfo, "{0:F1} hPa ", new object[] { spectrum.Pressure }) + MeasuredFlag(spectrum.IsPressureValueMeasured), PropertyGroupType.Environment));
            // Humidity is printed as a number with a space before the percent sign, e.g. 45.06
            // measured gives "45.1 % (measured)".
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.AcquisitionHumidity, string.Format(NumberFormatInfo.InvariantInfo, "{0:F1} % ", new object[] { spectrum.RelativeHumidity }) + MeasuredFlag(spectrum.IsHumidityValueMeasured), PropertyGroupType.Environment));
            // Exactly three rows are appended on success, whatever the spectrum's values.
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// Adds at most one row, the detector type, and only for unstitched OSA300 traces; other
        /// traces get the base rows alone.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateInstrumentInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
        {
            // Maps the stored detector code to its channel label; any code outside 1 to 6,
            // including 0, shows "Unknown".
            string GetDetectorTypeString(ushort detType)
            {
                // Each code from 1 to 6 has its own label, so only codes outside that range fall
                // through to the default.
                switch (detType)
                {
                    case 1:
                        {
                            return "REF";
                        }
                    case 2:
                        {
                            return "BBREF";
                        }
                    case 3:
                        {
                            return "D1";
                        }
                    case 4:
                        {
                            return "D2";
                        }
                    case 5:
                        {
                            return "D3";
                        }
                    case 6:
                        {
                            return "D4";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            // Base instrument rows come first, as in the other overrides.
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateInstrumentInfo(spectrum, userExperienceLevel);
            // The concrete FTSpectrum cast is needed here because DetectorType is read from it,
            // not from the interface.
            FTSpectrum ftSpectrum = spectrum as FTSpectrum;
            if (ftSpectrum == null)
            {
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // A stitched trace combines several acquisitions, so a single detector type is listed
            // only for an unstitched OSA300 trace.
            if (!IsStitched(ftSpectrum) && IsOSA300(ftSpectrum))
            {
                // For example, a stored DetectorType of 3 adds the row "D1", and 7 adds "Unknown".
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.DetectorType, GetDetectorTypeString(ftSpectrum.DetectorType), PropertyGroupType.Instrument));
            }
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// Appends rows in a fixed order: autogain status (OSA200 only), signal dynamic range
        /// (spectrum views only), saturation, non-linearity (some models only), and reference laser
        /// lock.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateValidityInfo(ISpectrum spectrum)
        {
            // Status codes 5 and 6 both read "Best possible gain"; codes above 6 show "Unknown".
            string GetAutogainStatusString(ushort autogainStatus)
            {
                // Codes 0 to 6 each have a case; anything larger reaches the default.
                switch (autogainStatus)
                {
                    case 0:
                        {
                            return "Manual gain";
                        }
                    case 1:
                        {
                            return "Updating gain";
                        }
                    case 2:
                        {
                            return "Optimal gain";
                        }
                    case 3:
                        {
                            return "Increasing gain";
                        }
                    case 4:
                        {
                            return "Decreasing gain";
                        }
                    case 5:
                        {
                            return "Best possible gain";
                        }
                    case 6:
                        {
                            return "Best possible gain";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            // The base validity rows stay at the front of the list.
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateValidityInfo(spectrum);
            FTSpectrum ftSpectrum = spectrum as FTSpectrum;
            if (ftSpectrum == null)
            {
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // Autogain status is reported only for the OSA200 family.
            if (IsOSA200(ftSpectrum))
            {
                // For example, an AutogainStatus of 2 adds "Optimal gain", and 6 adds "Best
                // possible gain", the same text as 5.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.AutogainStatus, GetAutogainStatusString(ftSpectrum.AutogainStatus), PropertyGroupType.Validity));
            }
            // The interferogram extremes describe the raw signal behind a spectrum view;
            // interferogram views get their dynamic range under general properties.
            if (IsDisplayedAsSpectrum(ftSpectrum) || IsDisplayedAsRawSpectrum(ftSpectrum))
            {
                // Equal or inverted extremes mean no usable range, and the row is left out rather
                // than showing zero.
                if (ftSpectrum.MaxInterferogram > ftSpectrum.MinInterferogram)
                {
                    // Full scale of the ADC. For example, with 16 bits it is 65535, so an
                    // interferogram span of 32767.5 gives a dynamic range of 50 %.
                    double maxAdcValue = Math.Pow(2, ftSpectrum.ADCBitCount) - 1;
                    // Worked example with 12 bits: full scale is 4095, and extremes of 3000 and
                    // 1000 give 100 * 2000 / 4095 ≈ 48.84 %, which is printed with two digits.
                    double dynamicRange = 100 * (ftSpectrum.MaxInterferogram - ftSpectrum.MinInterferogram) / maxAdcValue;
                    // Values under 0.5 % are printed with one digit and larger ones with two.
                    string strFreeDR = NumberFormat.FormatValue(dynamicRange, new RalleLin.Percent(), (dynamicRange < 0.5 ? 1 : 2));
                    // The dynamic range goes into the Validity group here; the general-properties
                    // method puts its interferogram version into Properties.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Signal, strFreeDR, PropertyGroupType.Validity));
                }
            }
            // Saturation is listed for every FT spectrum that gets past the cast check, whatever
            // the model or view.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.IsInterferogramSaturated, NumberFormat.FormatValue(ftSpectrum.IsSaturated), PropertyGroupType.Validity));
            // The non-linearity flag is listed for OSA300 models and for the two OSA20x models
            // matched by name here.
            if (IsOSA300(ftSpectrum) || spectrum.InstrumentModel.Contains("OSA205") || spectrum.InstrumentModel.Contains("OSA207"))
            {
                // Models that match none of the three tests get no non-linearity row.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.IsInterferogramNonLinear, NumberFormat.FormatValue(ftSpectrum.IsNonLinear), PropertyGroupType.Validity));
            }
            // The reference laser lock row is always the last validity row this method adds.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefLaserLocked, NumberFormat.FormatValue(ftSpectrum.RefLaserLocked), PropertyGroupType.Validity));
            // The returned list is the same object the base produced, now extended.
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// Appends acquisition rows: resolution and sensitivity modes first, then apodization and
        /// zero fill depending on the view, gain and offset depending on the family, and finally
        /// smoothing, phase and trigger rows for non-basic users.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateAcquisitionSettingsInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
        {
            // 65535 is the all-ones value of a ushort and shows "Disabled", not "Unknown".
            string GetDetectorCoolingStateString(ushort detectorCoolingState)
            {
                // The parameter is a ushort, so every value other than 0, 1 and 65535 reads
                // "Unknown".
                switch (detectorCoolingState)
                {
                    case 0:
                        {
                            return "Low";
                        }
                    case 1:
                        {
                            return "High";
                        }
                    case 65535:
                        {
                            return "Disabled";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            // The parameter is an int, so negative values also fall to "Unknown".
            string GetTriggerTypeString(int triggerType)
            {
                switch (triggerType)
                {
                    case 0:
                        {
                            return "None";
                        }
                    case 1:
                        {
                            return "External";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateAcquisitionSettingsInfo(spectrum, userExperienceLevel);
            FTSpectrum ftSpectrum = spectrum as FTSpectrum;
            if (ftSpectrum == null)
            {
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // The resolution mode row is added for every FT spectrum, using the text its ToString
            // returns.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ResolutionMode, ftSpectrum.ResolutionMode.ToString(), PropertyGroupType.Acquisition));
            // The sensitivity text comes from ToString and is trimmed below before it is listed.
            string sensitivityMode = ftSpectrum.SensitivityMode.ToString();
            // When the sensitivity text contains " and", only the part before it is listed. A match
            // at index 0 leaves nothing before it, so the whole text is listed instead.
            int and = sensitivityMode.IndexOf(" and");
            // The search matches any " and" in the text, even inside a longer word, and
            // String.IndexOf(string) compares using the current culture. With a hypothetical "A
            // and B", IndexOf returns 1, so "A" is listed.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SensitivityMode, and <= 0 ? sensitivityMode : sensitivityMode.Substring(0, and), PropertyGroupType.Acquisition));
            // Apodization is listed for every spectrum view, and for other views only when a
            // window other than None was applied.
            if (IsDisplayedAsSpectrum(ftSpectrum) || ftSpectrum.Apodization != ApodizationType.None)
            {
                // The apodization row shows the name of the ApodizationType value, e.g. "None" for
                // a spectrum view with no window.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Apodization, ftSpectrum.Apodization.ToString(), PropertyGroupType.Acquisition));
            }
            // Zero fill is listed only for spectrum and raw spectrum views, never for
            // interferogram views.
            if (IsDisplayedAsSpectrum(ftSpectrum) || IsDisplayedAsRawSpectrum(ftSpectrum))
            {
                // -1 marks a zero-fill factor that is not a single known value and is shown as
                // "Mixed/Unknown".
                if (ftSpectrum.ZeroFillFactor != -1)
                {
                    // Any factor other than -1 is shown as a number, including 0.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ZeroFill, ftSpectrum.ZeroFillFactor.ToString(), PropertyGroupType.Acquisition));
                }
                else
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ZeroFill, "Mixed/Unknown", PropertyGroupType.Acquisition));
                }
            }
            // Stitched OSA300 traces list gain indices and offsets for each part, because no
            // single gain or offset applies to them.
            if (IsOSA300(ftSpectrum))
            {
                // An unstitched OSA300 trace has one gain and one offset, so single values are
                // listed.
                if (!IsStitched(ftSpectrum))
                {
                    // Shows the gain index within the allowed gains, followed by the first gain
                    // value rounded to a whole number, e.g. "3 (1000)".
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.GainIndexLevel, string.Format(NumberFormatInfo.InvariantInfo, "{0} ({1:F0})", new object[] { ftSpectrum.GetCurrentGainIndexWithinAllowedGains(), ftSpectrum.GetGain(0) }), PropertyGroupType.Acquisition));
                    // The offset row uses GetSignalOffset's ToString text, with no unit and no
                    // fixed culture.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Offset, ftSpectrum.GetSignalOffset().ToString(), PropertyGroupType.Acquisition));
                }
                else
                {
                    // Stitched traces use the GainIndex identifier rather than GainIndexLevel, so
                    // the row label differs from the unstitched case.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.GainIndex, ftSpectrum.GetStitchedGainIndicesString(), PropertyGroupType.Acquisition));
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Offset, ftSpectrum.GetStitchedOffsetsString(), PropertyGroupType.Acquisition));
                }
            }
            else if (IsOSA200(ftSpectrum))
            {
                // OSA200 traces get the same gain text as unstitched OSA300 traces but no offset
                // row.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.GainIndexLevel, string.Format(NumberFormatInfo.InvariantInfo, "{0} ({1:F0})", new object[] { ftSpectrum.GetCurrentGainIndexWithinAllowedGains(), ftSpectrum.GetGain(0) }), PropertyGroupType.Acquisition));
                // Detector cooling is listed only for OSA200 models whose name contains "OSA203".
                if (spectrum.InstrumentModel.Contains("OSA203"))
                {
                    // For example, a DetectorCoolingState of 1 adds "High", and 65535 adds
                    // "Disabled".
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.DetectorCoolingState, GetDetectorCoolingStateString(ftSpectrum.DetectorCoolingState), PropertyGroupType.Acquisition));
                }
            }
            // Smoothing, phase correction and trigger rows are hidden from basic users.
            if (!IsBasicUser(userExperienceLevel))
            {
                // Spectrum views list spectrum smoothing, and interferogram views list
                // interferogram smoothing. Raw views get neither row.
                if (IsDisplayedAsSpectrum(ftSpectrum))
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpectrumSmooth, ftSpectrum.SmoothApplied.MethodName(), PropertyGroupType.Acquisition));
                }
                else if (IsDisplayedAsInterferogram(ftSpectrum))
                {
                    // The text comes from MethodName on the applied interferogram smoothing.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InterferogramSmooth, ftSpectrum.InterferogramSmoothApplied.MethodName(), PropertyGroupType.Acquisition));
                }
                if (IsDisplayedAsSpectrum(ftSpectrum))
                {
                    // Phase correction is listed only for spectrum views, by its ShortName.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.PhaseCorrection, ftSpectrum.PhaseCorrection.ShortName(), PropertyGroupType.Acquisition));
                }
                if (IsOSA300(ftSpectrum))
                {
                    // For example, a TriggerType of 1 adds "External". OSA200 traces never get a
                    // trigger row.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.TriggerType, GetTriggerTypeString(ftSpectrum.TriggerType), PropertyGroupType.Acquisition));
                }
            }
            // The list now holds the base rows followed by every acquisition row chosen above.
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// Appends rows to the Properties group: dynamic range for interferogram views, resolution
        /// or sampling distance depending on the view, contrast and sampling rate for non-basic
        /// users, and the attenuation state for OSA300.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateGeneralPropertiesInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
        {
            // Maps the stored attenuation code: 0 is "Off", 1 is "On", 65535 is "N/A", and
            // anything else is "Unknown".
            string GetIsAttenuatedString(ushort filterStatus)
            {
                switch (filterStatus)
                {
                    case 0:
                        {
                            return "Off";
                        }
                    case 1:
                        {
                            return "On";
                        }
                    case 65535:
                        {
                            return "N/A";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            // Base general-property rows come first.
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateGeneralPropertiesInfo(spectrum, userExperienceLevel);
            FTSpectrum ftSpectrum = spectrum as FTSpectrum;
            if (ftSpectrum == null)
            {
                // The cast check runs before any FT member is read.
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // For interferogram views the span of the displayed Y values is used against ADC full
            // scale, as in the validity group.
            if (IsDisplayedAsInterferogram(ftSpectrum) || IsDisplayedAsRawInterferogram(ftSpectrum))
            {
                // Full scale is 2^bits - 1, the same formula the validity group uses.
                double maxAdcValue = Math.Pow(2, ftSpectrum.ADCBitCount) - 1;
                // Uses the displayed YMax and YMin instead of the stored interferogram extremes.
                // With 14 bits, full scale is 16383, and a span of 8191.5 gives exactly 50 %.
                double dynamicRange = 100 * (ftSpectrum.YMax - ftSpectrum.YMin) / maxAdcValue;
                // For example, 0.3 % is printed with one digit and 12.5 % with two.
                string strFreeDR = NumberFormat.FormatValue(dynamicRange, new RalleLin.Percent(), (dynamicRange < 0.5 ? 1 : 2));
                // This dynamic range row goes into the Properties group, unlike the one added in
                // the validity method.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Signal, strFreeDR, PropertyGroupType.Properties));
            }
            if (IsDisplayedAsSpectrum(ftSpectrum))
            {
                // Resolution is shown only for spectrum views; raw spectrum views get no
                // resolution row here.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpectrumResolution, FormatResolution(ftSpectrum), PropertyGroupType.Properties));
            }
            else if (IsDisplayedAsInterferogram(ftSpectrum))
            {
                // Converts the vacuum sampling distance from cm to nm by multiplying by 1e7, e.g.
                // 6.33e-5 cm gives 633 nm.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SamplingDistanceNmVac, NumberFormat.FormatValue(ftSpectrum.SamplingDistance_cm_vac * 10000000, RalleLin.Unit.nmVac), PropertyGroupType.Properties));
            }
            // Contrast and sampling rate are hidden from basic users.
            if (!IsBasicUser(userExperienceLevel))
            {
                // The stitched test comes first and applies to any model, so a stitched trace
                // lists per-part contrasts even when it is not OSA300.
                if (IsStitched(ftSpectrum))
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InterferogramContrast, ftSpectrum.GetStitchedContrastsString(), PropertyGroupType.Properties));
                }
                else if (IsOSA300(ftSpectrum))
                {
                    // Contrast is stored as a fraction, so 0.85 prints as "85 % ".
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InterferogramContrast, string.Format(NumberFormatInfo.InvariantInfo, "{0:F0} % ", new object[] { ftSpectrum.Contrast * 100 }), PropertyGroupType.Properties));
                }
                // Only OSA300 traces report a sampling rate.
                if (IsOSA300(ftSpectrum))
                {
                    // The rate is stored in MHz and scaled by 1e6 before it is passed to the
                    // formatter with the MHz unit.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SamplingRate, NumberFormat.FormatValue(ftSpectrum.SamplingRate_MHz * 1000000, RalleLin.Unit.hz), PropertyGroupType.Properties));
                }
            }
            // The attenuation row is shown to every user level, but only for OSA300.
            if (IsOSA300(ftSpectrum))
            {
                if (IsStitched(ftSpectrum))
                {
                    // Stitched traces list the attenuation state of each part as one string.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.IsAttenuated, ftSpectrum.GetStitchedIsAttenuatedString(), PropertyGroupType.Properties));
                }
                else
                {
                    // 65535 means the attenuation state does not apply and shows "N/A".
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.IsAttenuated, GetIsAttenuatedString(ftSpectrum.IsAttenuated), PropertyGroupType.Properties));
                }
            }
            // The list returned holds the base rows followed by the rows added here.
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// Appends service rows: source type and pulse state for every FT spectrum, then a long
        /// block of stage, status, ZPD and reference channel values for OSA300, or two laser power
        /// flags for OSA200.
        /// </summary>
        protected override System.Collections.Generic.IList<TraceInfoPropertyEntry> UpdateServiceModeInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
        {
            // Code 3 and any unlisted code both read "Unknown". 65535 reads "N/A".
            string GetSourceTypeString(ushort sourceType)
            {
                switch (sourceType)
                {
                    case 0:
                        {
                            return "Monochromatic";
                        }
                    case 1:
                        {
                            return "Broadband";
                        }
                    case 2:
                        {
                            return "Noise";
                        }
                    case 3:
                        {
                            return "Unknown";
                        }
                    case 65535:
                        {
                            return "N/A";
                        }
                    default:
                        {
                            return "Unknown";
                        }
                }
            }
            System.Collections.Generic.IList<TraceInfoPropertyEntry> traceInfoPropertyEntries = base.UpdateServiceModeInfo(spectrum, userExperienceLevel);
            FTSpectrum ftSpectrum = spectrum as FTSpectrum;
            if (ftSpectrum == null)
            {
                throw new ArgumentException("Cannot update the ft spectrum info on a non ft spectrum.", "spectrum");
            }
            // The source type row is added for every FT spectrum.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SourceType, GetSourceTypeString(ftSpectrum.SourceType), PropertyGroupType.Service));
            // The pulse flag is listed even when it is 0.
            traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.IsPulsed, NumberFormat.FormatValue(ftSpectrum.IsPulsed), PropertyGroupType.Service));
            // The pulse frequency row is added only when IsPulsed equals exactly 1.
            if (ftSpectrum.IsPulsed == 1)
            {
                // The frequency is passed to the formatter unscaled, in Hz, with two digits.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ApproximatePulseFrequency, NumberFormat.FormatValue(ftSpectrum.ApproximatePulseFrequency, RalleLin.Unit.hz, 2), PropertyGroupType.Service));
            }
            // Only OSA300 traces get the stage, status and ZPD rows below.
            if (IsOSA300(ftSpectrum))
            {
                // Stage positions are scaled by 1e-4 and shown with four decimals, e.g. 123456
                // becomes 12.3456 mm. The ZPD position below is passed on unscaled.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.StageStartPos, NumberFormat.FormatValue(ftSpectrum.StageStartPos * 0.0001, RalleLin.Unit.cm, 4), PropertyGroupType.Service));
                // For example, a StageEndPos of 250000 becomes 25 before it is formatted with the
                // cm unit and four digits.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.StageEndPos, NumberFormat.FormatValue(ftSpectrum.StageEndPos * 0.0001, RalleLin.Unit.cm, 4), PropertyGroupType.Service));
                // The trigger position uses the same 1e-4 scale and four digits as the start and
                // end positions.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.StageTrigPos, NumberFormat.FormatValue(ftSpectrum.StageTrigPos * 0.0001, RalleLin.Unit.cm, 4), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.StageZPDPos, NumberFormat.FormatValue(ftSpectrum.StageZPDPos, RalleLin.Unit.cm), PropertyGroupType.Service));
                // Stitched traces list one channel status for each part; others list the single
                // status.
                if (IsStitched(ftSpectrum))
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ChannelStatus, ftSpectrum.GetStitchedChannelStatusesString(), PropertyGroupType.Service));
                }
                else
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ChannelStatus, ftSpectrum.ChannelStatus.ToString(), PropertyGroupType.Service));
                }
                // 65535 marks an instrument status that is not one value, shown as "Mixed".
                if (ftSpectrum.InstrumentStatus != 65535)
                {
                    // Any status other than 65535 is shown as a plain number.
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InstrumentStatus, ftSpectrum.InstrumentStatus.ToString(), PropertyGroupType.Service));
                }
                else
                {
                    traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InstrumentStatus, "Mixed", PropertyGroupType.Service));
                }
                // Three fixed decimals in the invariant culture, e.g. 1.23456 prints as "1.235".
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpeedFactor, string.Format(NumberFormatInfo.InvariantInfo, "{0:F3}", new object[] { ftSpectrum.SpeedFactor }), PropertyGroupType.Service));
                // The ZPD fractional indices are each printed with two fixed decimals, e.g.
                // 12.345678 becomes "12.35".
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference, string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", new object[] { ftSpectrum.FractionalIdxZeroPathDifference }), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_BBref, string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", new object[] { ftSpectrum.FractionalIdxZeroPathDifference_BBref }), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_Ref, string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", new object[] { ftSpectrum.FractionalIdxZeroPathDifference_Ref }), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_DUT1, string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", new object[] { ftSpectrum.FractionalIdxZeroPathDifference_DUT1 }), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_DUT2, string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", new object[] { ftSpectrum.FractionalIdxZeroPathDifference_DUT2 }), PropertyGroupType.Service));
                // The D format applies to integer values and prints them without group separators,
                // e.g. 1234 becomes "1234".
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ApproximateSamplesPerRefInRawIgram, string.Format(NumberFormatInfo.InvariantInfo, "{0:D}", new object[] { ftSpectrum.ApproximateSamplesPerRefInRawIgram }), PropertyGroupType.Service));
                // The half ranges are passed to the formatter with the cm unit and no digit count.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.HalfRangeDoubleSidedLowResCm, NumberFormat.FormatValue(ftSpectrum.HalfRangeDoubleSidedLowResCm, RalleLin.Unit.cm), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.HalfRangeSingleSidedFullResCm, NumberFormat.FormatValue(ftSpectrum.HalfRangeSingleSidedFullResCm, RalleLin.Unit.cm), PropertyGroupType.Service));
                // The low-power flag also appears for OSA200, but OSA300 has no high-power row.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefLaserLowPower, NumberFormat.FormatValue(ftSpectrum.RefLaserLowPower), PropertyGroupType.Service));
                // The reference gain index is printed as an integer, like the broadband reference
                // gain index below.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefGainIndex, string.Format(NumberFormatInfo.InvariantInfo, "{0:D}", new object[] { ftSpectrum.RefGainIndex }), PropertyGroupType.Service));
                // Uses the same rule as dynamic range: one decimal below 0.5 %, two otherwise.
                string signalText = NumberFormat.FormatValue(ftSpectrum.RefSignalInPercent, new RalleLin.Percent(), (ftSpectrum.RefSignalInPercent < 0.5 ? 1 : 2));
                // For example, a reference signal of 0.42 % is printed with one digit, and 3.7 %
                // with two.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefSignalInPercent, signalText, PropertyGroupType.Service));
                // The broadband reference rows repeat the pattern of the reference rows: a gain
                // index first, then a signal percentage.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.BBRefGainIndex, string.Format(NumberFormatInfo.InvariantInfo, "{0:D}", new object[] { ftSpectrum.BBRefGainIndex }), PropertyGroupType.Service));
                // signalText is reused, and the same 0.5 % threshold picks one or two digits.
                signalText = NumberFormat.FormatValue(ftSpectrum.BBRefSignalInPercent, new RalleLin.Percent(), (ftSpectrum.BBRefSignalInPercent < 0.5 ? 1 : 2));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.BBRefSignalInPercent, signalText, PropertyGroupType.Service));
            }
            else if (IsOSA200(ftSpectrum))
            {
                // OSA200 traces get both the low-power and the high-power laser flags and nothing
                // else in this block.
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefLaserLowPower, NumberFormat.FormatValue(ftSpectrum.RefLaserLowPower), PropertyGroupType.Service));
                traceInfoPropertyEntries.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RefLaserHighPower, NumberFormat.FormatValue(ftSpectrum.RefLaserHighPower), PropertyGroupType.Service));
            }
            // Traces of neither family get only the base rows, source type, pulse state and, when
            // pulsed, the frequency.
            return traceInfoPropertyEntries;
        }

        /// <summary>
        /// The resolution text depends on the x-axis unit and the displayed X range, and the Raman
        /// excitation wavelength matters for Raman-shift axes.
        /// </summary>
        private static string FormatResolution(FTSpectrum spectrum)
        {
            // The Raman excitation wavelength is given both to the constructor and to
            // SetExcitationWavelengthRaman, so the formatter holds the spectrum's current value.
            SpectralResolution spectralResolution = new SpectralResolution(spectrum.ExcitationWavelengthRaman);
            spectralResolution.SetExcitationWavelengthRaman(spectrum.ExcitationWavelengthRaman);
            // Resolution is formatted for the spectrum's x-axis unit, using XMin and XMax as the
            // displayed range.
            return spectralResolution.FormatResolution(spectrum.Resolution, spectrum.xAxisUnit, spectrum.XMin, spectrum.XMax);
        }
    }
}
