/*
 * Turns a trace info field identifier into display text from the project's string resources. The
 * single method is an extension method, so callers can write identifier.GetResourceString(). It is
 * one switch in which every listed identifier reads the resource property of exactly the same
 * name, which makes the mapping one to one and by name. Nothing is cached, so each call reads the
 * resource property again. An identifier that the switch does not list yields an empty string
 * rather than an exception, so a missing case shows up as a blank label.
 */
using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// The class is static and has no fields, so it holds no state, and any code that has an
    /// identifier value can call the method.
    /// </summary>
    public static class TraceInfoFieldIdentifierResourceMapper
    {
        /// <summary>
        /// Returns the resource text for the identifier, or string.Empty when no case matches.
        /// Example: TraceInfoFieldIdentifier.Date reaches the Date case and returns
        /// Properties.Resources.Date. A value with no case, such as an integer cast to the
        /// identifier type that matches no listed member, skips every case and returns the initial
        /// empty string. To add a field, add both a case here and a resource entry with the same
        /// name; without the case, the field's label comes out blank.
        /// </summary>
        public static string GetResourceString(this TraceInfoFieldIdentifier identifier)
        {
            // The switch below has no default branch, so this empty value is what reaches the
            // caller whenever no case matches.
            var resourceString = string.Empty;
            // Cases are listed alphabetically by identifier name. The order has no effect on which
            // case runs, because every label is a distinct constant and the compiler rejects
            // duplicate case values.
            switch (identifier)
            {
                // Every case below has the same shape: assign the same-named resource, then break.
                // The break is required because C# forbids falling through from a non-empty case.
                case TraceInfoFieldIdentifier.AcquisitionHumidity:
                    resourceString = Properties.Resources.AcquisitionHumidity;
                    break;
                case TraceInfoFieldIdentifier.AcquisitionPressure:
                    resourceString = Properties.Resources.AcquisitionPressure;
                    break;
                case TraceInfoFieldIdentifier.AcquisitionTemperature:
                    resourceString = Properties.Resources.AcquisitionTemperature;
                    break;
                case TraceInfoFieldIdentifier.Apodization:
                    resourceString = Properties.Resources.Apodization;
                    break;
                case TraceInfoFieldIdentifier.ApproximatePulseFrequency:
                    resourceString = Properties.Resources.ApproximatePulseFrequency;
                    break;
                case TraceInfoFieldIdentifier.ApproximateSamplesPerRefInRawIgram:
                    resourceString = Properties.Resources.ApproximateSamplesPerRefInRawIgram;
                    break;
                case TraceInfoFieldIdentifier.AutogainStatus:
                    resourceString = Properties.Resources.AutogainStatus;
                    break;
                // The BBRef and plain Ref forms of gain index and signal percent are separate
                // identifiers with separate resources, so changing the text of one leaves the
                // other unchanged.
                case TraceInfoFieldIdentifier.BBRefGainIndex:
                    resourceString = Properties.Resources.BBRefGainIndex;
                    break;
                case TraceInfoFieldIdentifier.BBRefSignalInPercent:
                    resourceString = Properties.Resources.BBRefSignalInPercent;
                    break;
                case TraceInfoFieldIdentifier.ChannelIndex:
                    resourceString = Properties.Resources.ChannelIndex;
                    break;
                case TraceInfoFieldIdentifier.ChannelStatus:
                    resourceString = Properties.Resources.ChannelStatus;
                    break;
                case TraceInfoFieldIdentifier.Date:
                    resourceString = Properties.Resources.Date;
                    break;
                case TraceInfoFieldIdentifier.DetectorCoolingState:
                    resourceString = Properties.Resources.DetectorCoolingState;
                    break;
                case TraceInfoFieldIdentifier.DetectorType:
                    resourceString = Properties.Resources.DetectorType;
                    break;
                case TraceInfoFieldIdentifier.FirmwareVersion:
                    resourceString = Properties.Resources.FirmwareVersion;
                    break;
                // The zero path difference field has a general form and four suffixed forms
                // (_BBref, _DUT1, _DUT2, _Ref). Each form reads its own resource, so the suffixed
                // labels can differ from the general one and from each other.
                case TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference:
                    resourceString = Properties.Resources.FractionalIdxZeroPathDifference;
                    break;
                case TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_BBref:
                    resourceString = Properties.Resources.FractionalIdxZeroPathDifference_BBref;
                    break;
                case TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_DUT1:
                    resourceString = Properties.Resources.FractionalIdxZeroPathDifference_DUT1;
                    break;
                case TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_DUT2:
                    resourceString = Properties.Resources.FractionalIdxZeroPathDifference_DUT2;
                    break;
                case TraceInfoFieldIdentifier.FractionalIdxZeroPathDifference_Ref:
                    resourceString = Properties.Resources.FractionalIdxZeroPathDifference_Ref;
                    break;
                case TraceInfoFieldIdentifier.GainIndex:
                    resourceString = Properties.Resources.GainIndex;
                    break;
                case TraceInfoFieldIdentifier.GainIndexLevel:
                    resourceString = Properties.Resources.GainIndexLevel;
                    break;
                case TraceInfoFieldIdentifier.GainLevel:
                    resourceString = Properties.Resources.GainLevel;
                    break;
                case TraceInfoFieldIdentifier.HalfRangeDoubleSidedLowResCm:
                    resourceString = Properties.Resources.HalfRangeDoubleSidedLowResCm;
                    break;
                case TraceInfoFieldIdentifier.HalfRangeSingleSidedFullResCm:
                    resourceString = Properties.Resources.HalfRangeSingleSidedFullResCm;
                    break;
                case TraceInfoFieldIdentifier.InputUnit:
                    resourceString = Properties.Resources.InputUnit;
                    break;
                case TraceInfoFieldIdentifier.InstrumentModel:
                    resourceString = Properties.Resources.InstrumentModel;
                    break;
                case TraceInfoFieldIdentifier.InstrumentSerial:
                    resourceString = Properties.Resources.InstrumentSerial;
                    break;
                case TraceInfoFieldIdentifier.InstrumentSeriesIdentifier:
                    resourceString = Properties.Resources.InstrumentSeriesIdentifier;
                    break;
                case TraceInfoFieldIdentifier.InstrumentStatus:
                    resourceString = Properties.Resources.InstrumentStatus;
                    break;
                case TraceInfoFieldIdentifier.IntegrationTime:
                    resourceString = Properties.Resources.IntegrationTime;
                    break;
                case TraceInfoFieldIdentifier.InterferogramAverages:
                    resourceString = Properties.Resources.InterferogramAverages;
                    break;
                case TraceInfoFieldIdentifier.InterferogramContrast:
                    resourceString = Properties.Resources.InterferogramContrast;
                    break;
                case TraceInfoFieldIdentifier.InterferogramLength:
                    resourceString = Properties.Resources.InterferogramLength;
                    break;
                case TraceInfoFieldIdentifier.InterferogramSmooth:
                    resourceString = Properties.Resources.InterferogramSmooth;
                    break;
                // The Is... identifiers only get their label text here; this method does not
                // decide how the value shown beside the label is formatted.
                case TraceInfoFieldIdentifier.IsAttenuated:
                    resourceString = Properties.Resources.IsAttenuated;
                    break;
                case TraceInfoFieldIdentifier.IsInterferogramNonLinear:
                    resourceString = Properties.Resources.IsInterferogramNonLinear;
                    break;
                case TraceInfoFieldIdentifier.IsInterferogramSaturated:
                    resourceString = Properties.Resources.IsInterferogramSaturated;
                    break;
                case TraceInfoFieldIdentifier.IsPulsed:
                    resourceString = Properties.Resources.IsPulsed;
                    break;
                case TraceInfoFieldIdentifier.MotorSpeed:
                    resourceString = Properties.Resources.MotorSpeed;
                    break;
                case TraceInfoFieldIdentifier.Offset:
                    resourceString = Properties.Resources.Offset;
                    break;
                case TraceInfoFieldIdentifier.Operator:
                    resourceString = Properties.Resources.Operator;
                    break;
                case TraceInfoFieldIdentifier.OutputUnit:
                    resourceString = Properties.Resources.OutputUnit;
                    break;
                case TraceInfoFieldIdentifier.PhaseCorrection:
                    resourceString = Properties.Resources.PhaseCorrection;
                    break;
                case TraceInfoFieldIdentifier.RamanExcitationLaserWavelength:
                    resourceString = Properties.Resources.RamanExcitationLaserWavelength;
                    break;
                case TraceInfoFieldIdentifier.RefGainIndex:
                    resourceString = Properties.Resources.RefGainIndex;
                    break;
                // Each of the four reference laser state identifiers reads its own resource, so
                // each state gets its own label rather than one shared status label.
                case TraceInfoFieldIdentifier.RefLaserHighPower:
                    resourceString = Properties.Resources.RefLaserHighPower;
                    break;
                case TraceInfoFieldIdentifier.RefLaserLocked:
                    resourceString = Properties.Resources.RefLaserLocked;
                    break;
                case TraceInfoFieldIdentifier.RefLaserLowPower:
                    resourceString = Properties.Resources.RefLaserLowPower;
                    break;
                case TraceInfoFieldIdentifier.RefLaserOff:
                    resourceString = Properties.Resources.RefLaserOff;
                    break;
                case TraceInfoFieldIdentifier.RefSignalInPercent:
                    resourceString = Properties.Resources.RefSignalInPercent;
                    break;
                case TraceInfoFieldIdentifier.ResolutionMode:
                    resourceString = Properties.Resources.ResolutionMode;
                    break;
                case TraceInfoFieldIdentifier.SamplingDistanceNmVac:
                    resourceString = Properties.Resources.SamplingDistanceNmVac;
                    break;
                case TraceInfoFieldIdentifier.SamplingRate:
                    resourceString = Properties.Resources.SamplingRate;
                    break;
                case TraceInfoFieldIdentifier.SensitivityMode:
                    resourceString = Properties.Resources.SensitivityMode;
                    break;
                case TraceInfoFieldIdentifier.Signal:
                    resourceString = Properties.Resources.Signal;
                    break;
                case TraceInfoFieldIdentifier.SoftwareVersion:
                    resourceString = Properties.Resources.SoftwareVersion;
                    break;
                case TraceInfoFieldIdentifier.SourceType:
                    resourceString = Properties.Resources.SourceType;
                    break;
                case TraceInfoFieldIdentifier.SpectrumAverages:
                    resourceString = Properties.Resources.SpectrumAverages;
                    break;
                case TraceInfoFieldIdentifier.SpectrumLength:
                    resourceString = Properties.Resources.SpectrumLength;
                    break;
                case TraceInfoFieldIdentifier.SpectrumResolution:
                    resourceString = Properties.Resources.SpectrumResolution;
                    break;
                case TraceInfoFieldIdentifier.SpectrumSmooth:
                    resourceString = Properties.Resources.SpectrumSmooth;
                    break;
                case TraceInfoFieldIdentifier.SpectrumType:
                    resourceString = Properties.Resources.SpectrumType;
                    break;
                case TraceInfoFieldIdentifier.SpeedFactor:
                    resourceString = Properties.Resources.SpeedFactor;
                    break;
                case TraceInfoFieldIdentifier.StageEndPos:
                    resourceString = Properties.Resources.StageEndPos;
                    break;
                case TraceInfoFieldIdentifier.StageStartPos:
                    resourceString = Properties.Resources.StageStartPos;
                    break;
                case TraceInfoFieldIdentifier.StageTrigPos:
                    resourceString = Properties.Resources.StageTrigPos;
                    break;
                case TraceInfoFieldIdentifier.StageZPDPos:
                    resourceString = Properties.Resources.StageZPDPos;
                    break;
                // Date and Time are separate identifiers and read separate resources.
                case TraceInfoFieldIdentifier.Time:
                    resourceString = Properties.Resources.Time;
                    break;
                case TraceInfoFieldIdentifier.TriggerMode:
                    resourceString = Properties.Resources.TriggerMode;
                    break;
                case TraceInfoFieldIdentifier.TriggerType:
                    resourceString = Properties.Resources.TriggerType;
                    break;
                // The axis fields come as unit, max and min for each axis, with one resource per
                // field; X and Y are handled the same way.
                case TraceInfoFieldIdentifier.XAxisUnit:
                    resourceString = Properties.Resources.XAxisUnit;
                    break;
                case TraceInfoFieldIdentifier.XMax:
                    resourceString = Properties.Resources.XMax;
                    break;
                case TraceInfoFieldIdentifier.XMin:
                    resourceString = Properties.Resources.XMin;
                    break;
                case TraceInfoFieldIdentifier.YAxisUnit:
                    resourceString = Properties.Resources.YAxisUnit;
                    break;
                case TraceInfoFieldIdentifier.YMax:
                    resourceString = Properties.Resources.YMax;
                    break;
                case TraceInfoFieldIdentifier.YMin:
                    resourceString = Properties.Resources.YMin;
                    break;
                case TraceInfoFieldIdentifier.ZeroFill:
                    resourceString = Properties.Resources.ZeroFill;
                    break;
            }

            // The result is either the matched resource text or the untouched string.Empty; an
            // unlisted identifier does not make the method throw.
            return resourceString;
        }
    }
}
