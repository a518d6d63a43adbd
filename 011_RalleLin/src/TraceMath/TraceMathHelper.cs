using RalleLin.Data;

namespace RalleLin.TraceMath
{
    using System;
    using Trace = RalleLin.Data.Trace;

    /// <summary>
    /// static helper methods for trace math
    /// </summary>
    internal abstract class TraceMathHelper
    {
        ///<summary>
        /// Calculates the Y-value of a scalar value in the unit of destinationunit
        /// </summary>
        /// <param name="scalarToConvert"></param>
        /// <param name="destinationUnit"></param>
        /// <returns></returns>
        public static double GetScalarInUnit(PhysicalValue scalarToConvert, Unit destinationUnit)
        {
            // When either side has no unit, or there is no target unit, the raw value is used
            // without conversion.
            if (null == destinationUnit || Unit.IsNoUnit(destinationUnit) || Unit.IsNoUnit(scalarToConvert.unit))
                return scalarToConvert.value;

            if (destinationUnit.CanConvertTo(scalarToConvert.unit))
                return (destinationUnit.ConvertValueTo(scalarToConvert, Double.MaxValue)).value;

            // Units that cannot be converted fall through and use the raw value as it is.
            return scalarToConvert.value;
        }

        /// <summary>
        /// Add a scalar (in the unit of the result trace) to each points of a spectrum
        /// </summary>
        /// <param name="outputTrace"></param>
        /// <param name="scalar"></param>
        public static void AddScalarToArray(TraceDataWithArray outputTrace, PhysicalValue scalar)
        {

            // 'adding' a percentage to a value means to multiply it
            if (scalar.unit == Unit.percent)
            {
                MultiplyArrayWithScalar(outputTrace, new PhysicalValue(1.0 + scalar.value / 100.0, new NoUnit()));
                return;
            }

            if (scalar.unit == Unit.dB)
            {
                double factor = Math.Pow(10.0, 0.1 * scalar.value);

                MultiplyArrayWithScalar(outputTrace, new PhysicalValue(factor, new NoUnit()));
                return;
            }

            // get the values of the spectrum
            ISpectrum s = outputTrace.GetSpectrum();

            // convert the scalar into the proper unit (converted value = value * Z0)
            double value = GetScalarInUnit(scalar, s.yAxisUnit);




            // adding means to add the value to all entries
            System.Collections.Generic.IList<float> values = s.Value;

            // The values are stored as float, so the sum is rounded back to single precision.
            for (int index = 0; index < s.Length; index++) { values[index] = (float)(values[index] + value); }

            // set y min/max to new value
            s.YMin = s.YMin + value;
            s.YMax = s.YMax + value;


        }

        public static void MultiplyArrayWithScalar(TraceDataWithArray outputTrace, PhysicalValue scalar)
        {
            MultiplySpectrumWithScalar(outputTrace.GetSpectrum(), scalar);
        }

        public static void MultiplySpectrumWithScalar(ISpectrum OutputSpectrum, PhysicalValue scalar)
        {
            // convert the scalar into the proper unit (converted value = value * Z0)
            double value = GetScalarInUnit(scalar, OutputSpectrum.yAxisUnit);

            // multiplying means to multiply all entries
            System.Collections.Generic.IList<float> values = OutputSpectrum.Value;

            for (int index = 0; index < OutputSpectrum.Length; index++) { values[index] = (float)(values[index] * value); }

            // set y min/max to new value; a negative value swaps them
            double yMin = OutputSpectrum.YMin * value;
            double yMax = OutputSpectrum.YMax * value;
            OutputSpectrum.YMin = Math.Min(yMin, yMax);
            OutputSpectrum.YMax = Math.Max(yMin, yMax);
        }

        public static void SetXAxisRangeOfTrace(TraceDataWithArray outputArgument, XAxisRange setRange, ITraceMathSettings settings)
        {
            // When extrapolation is turned off, or the range already matches, the trace is left
            // untouched.
            if (settings.XAxisRangeOption == TraceMathExtrapolation.None
                     || outputArgument.GetXAxisRange().Equals(setRange, outputArgument.ExcitationWavelengthRaman))
                return;

            CutTrace cut = new CutTrace(setRange);

            // This TraceArgument does NOT Get RID of the trace data held in the argument, as it is a reference.
            TraceArgument traceArg = new TraceArgument(outputArgument);
            cut.SetInput(traceArg);
            cut.SetOutput(traceArg);


            cut.DoOperation(settings);
        }

        public static void SetLengthOfTrace(TraceDataWithArray outputArgument, ISpectrum modelSpectrum, ITraceMathSettings settings)
        {
            if (settings.XAxisRangeOption == TraceMathExtrapolation.None
                     || outputArgument.GetSpectrum().Length == modelSpectrum.Length)
                return;

            // The trace is resampled onto the model spectrum's grid, in place, so that the two
            // lengths match.
            SpectrumResamplingUsingTemplateSpectrum resample = new SpectrumResamplingUsingTemplateSpectrum(modelSpectrum);

            TraceArgument traceArg = new TraceArgument(outputArgument);
            resample.SetInput(traceArg);
            resample.SetOutput(traceArg);


            resample.DoOperation(settings);
        }

        public static bool TracesHaveSameXAxisRange(ITraceMathInputArgument firstTrace, ITraceMathInputArgument secondTrace, Double excitationWavelength)
        {
            if (firstTrace == null) { throw new ArgumentNullException("firstTrace", "cannot compare x-min when the first trace is null."); }
            if (secondTrace == null) { throw new ArgumentNullException("secondTrace", "cannot compare x-min when the second trace is null."); }

            XAxisRange firstxrange = firstTrace.XRange;
            XAxisRange secondxrange = secondTrace.XRange;


            Double firstxMin = firstxrange.Low;
            Double firstxMax = firstxrange.High;

            Double secondxMin;
            Double secondxMax;

            if (firstxrange.Unit == secondxrange.Unit)
            {
                secondxMin = secondxrange.Low;
                secondxMax = secondxrange.High;
            }
            else
            {
                XAxisRange converted = firstxrange.Unit.ConvertValueTo(secondxrange, excitationWavelength);
                secondxMin = converted.Low;
                secondxMax = converted.High;
            }

            // do the comparison
            if (Math.Abs(firstxMin - secondxMin) > (double)0.001f * Math.Max(Math.Abs(firstxMin), Math.Abs(secondxMin)))
                return false;
            if (Math.Abs(firstxMax - secondxMax) > (double)0.001f * Math.Max(Math.Abs(firstxMax), Math.Abs(secondxMax)))
                return false;

            return true;
        }

        /// <summary>
        /// Makes the first letter uppercase and the rest lowercase; "DEFAULT" becomes "Default" and
        /// then an empty string. An empty input stays empty.
        /// </summary>
        public static string CleanChannelIdentifier(string channelIdentifier)
        {
            string capitalLetter = String.Empty;
            string restLetters = String.Empty;

            if (channelIdentifier.Length > 0)
            {
                // take the first letter as Upperc
                capitalLetter = channelIdentifier.Substring(0, 1).ToUpper();
            }
            if (channelIdentifier.Length > 1)
            {
                // take the rest as lower case
                restLetters = channelIdentifier.Substring(1).ToLower();
            }

            string newIdentifier = capitalLetter + restLetters;

            // If it's the default device as obtained via 'GetDefaultDevice' then it’s a trace not having a dedicated Device/Channel object.
            if (newIdentifier.Equals("Default"))
            {
                newIdentifier = String.Empty;
            }

            return newIdentifier;
        }

        public static string CleanChannelIdentifierFromWavelength(string channelIdentifier, string wavelengthRange)
        {
            // A channel identifier that only repeats the wavelength range, with or without a
            // leading space, is dropped.
            if (String.IsNullOrEmpty(channelIdentifier) || channelIdentifier.Equals(wavelengthRange) || channelIdentifier.Equals(" " + wavelengthRange))
            {
                return String.Empty;
            }

            return channelIdentifier;
        }

        /// <summary>
        /// Extracts serial number and device key from the given string, eg "OSA1 XX123R45".
        /// </summary>
        /// <param name="serialAndChannelIdentifier">The string to extract data from.</param>
        /// <param name="serial">Resulting serial number.</param>
        /// <param name="channelIdentifier">Resulting device key.</param>
        public static void ExtractSerialAndChannelIdentifier(string serialAndChannelIdentifier, ref string serial,
            ref string channelIdentifier)
        {
            // Example: "OSA2 sJc YgLqch".
            int index = serialAndChannelIdentifier.IndexOf(" ");
            // Splits at the first space only; without a space, the whole string is the serial and
            // the channel is empty.
            if (index >= 0)
            {
                int NoOfCharToSkip = index + 1;
                serial = serialAndChannelIdentifier.Substring(0, index); // "OSA2".
                channelIdentifier = serialAndChannelIdentifier.Substring(NoOfCharToSkip); // "sJc YgLqch".
            }
            else
            {
                serial = serialAndChannelIdentifier;
                channelIdentifier = String.Empty;
            }
        }
    }
}
