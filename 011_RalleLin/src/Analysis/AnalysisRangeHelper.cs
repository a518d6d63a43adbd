/*
 * Works out the x-axis range to analyse a spectrum over: the XMin/XMax limits in the options are
 * read, brought into the spectrum's x unit where possible, clamped to the spectrum's own extent
 * and put in ascending order. Limits that changed are then written back into the options. Setup
 * must run first, because it stores the spectrum and options in fields that every private helper
 * reads. GetAnalysisRange clears those fields before it returns.
 */
using System;

namespace RalleLin.Analysis
{
    class AnalysisRangeHelper : IAnalysisRangeHelper
    {
        IDataWithUnitInfo _spectrumToAnalyze;
        IAnalysisOptions _options;

        /// <summary>
        /// Throws ArgumentNullException for either null argument. Otherwise it stores both in the
        /// fields the helpers below share.
        /// </summary>
        private void Setup(IDataWithUnitInfo spectrumToAnalyze, IAnalysisOptions options)
        {
            if (spectrumToAnalyze == null)
            {
                throw new ArgumentNullException("spectrumToAnalyze", "Cannot analyze a null spectrum.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "The analysis options must not be null.");
            }
            _spectrumToAnalyze = spectrumToAnalyze;
            _options = options;
        }

        /// <summary>
        /// Determines the x axis range that a given spectrum should be analyzed at.
        /// The return range will be within the range of the spectrum's x axis dimension.
        /// Typically, the return range is bound by the options as described in @a options, but
        /// if the options range is outside the spectrum range (or the options has no XMin or XMax
        /// values) then the range is narrowed to lie within the spectrum range.
        /// </summary>
        /// <param name="spectrumToAnalyze">The spectrum which the range is to be applied to.</param>
        /// <param name="options">The options which provides min and max.</param>
        /// <returns>The XAxisRange which the given spectrum should be analyzed at</returns>
        /// 
        public XAxisRange GetAnalysisRange(IDataWithUnitInfo spectrumToAnalyze, IAnalysisOptions options)
        {
            Setup(spectrumToAnalyze, options);

            PhysicalValue xMin = GetXMinFromOptions();
            PhysicalValue xMax = GetXMaxFromOptions();
            // Unit handling is skipped when the spectrum's x unit is noUnit, or when the lower
            // limit's unit is noUnit. Only xMin's unit is tested here. In the skipped case the raw
            // numbers are clamped as they are.
            if (spectrumToAnalyze.xAxisUnit != Unit.noUnit &&
                xMin.unit != Unit.noUnit)
            {
                VerifyUnits(ref xMin, ref xMax);
            }
            // Each limit is clamped into [spectrum.XMin, spectrum.XMax]. For example, with a
            // spectrum spanning 1000–5000 and option limits 500 and 6000, the range becomes
            // 1000–5000. With option limits 6000 and 7000, both clamp to 5000.
            xMin.value = Math.Min(Math.Max(xMin.value, spectrumToAnalyze.XMin), spectrumToAnalyze.XMax);
            xMax.value = Math.Min(Math.Max(xMax.value, spectrumToAnalyze.XMin), spectrumToAnalyze.XMax);
            // Puts the limits in ascending order when the options give them reversed. For example,
            // 4000 and 2000 become 2000–4000.
            if(xMin.value > xMax.value)
            {
                var tmp = xMin;
                xMin = xMax;
                xMax = tmp;
            }
            var finalRange = new XAxisRange(xMin.value, xMax.value, spectrumToAnalyze.xAxisUnit);

            // The options are written back only when the final range is not empty.
            if(!finalRange.IsEmpty)
                UpdateOptions(finalRange);

            _spectrumToAnalyze = null;
            _options = null;
            return finalRange;
        }

        /// <summary>
        /// Only limits already present in the options are overwritten, so a missing key stays
        /// missing. The excitation wavelength is stored with each changed limit, because the
        /// comparison and any unit conversion depend on it.
        /// </summary>
        private void UpdateOptions(XAxisRange finalRange)
        {
            if (_options.Parameters.ContainsKey(FTSAnalysisOptions.XMin))
            {
                if (!finalRange.LowValue().Equals(_options.Parameters[FTSAnalysisOptions.XMin], _spectrumToAnalyze.ExcitationWavelengthRaman))
                {
                    _options.Parameters[FTSAnalysisOptions.XMin] = finalRange.LowValue();
                    _options.Parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(_spectrumToAnalyze.ExcitationWavelengthRaman, Unit.nmVac);
                }
            }
            if (_options.Parameters.ContainsKey(FTSAnalysisOptions.XMax))
            {
                if (!finalRange.HighValue().Equals(_options.Parameters[FTSAnalysisOptions.XMax], _spectrumToAnalyze.ExcitationWavelengthRaman))
                {
                    _options.Parameters[FTSAnalysisOptions.XMax] = finalRange.HighValue();
                    _options.Parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(_spectrumToAnalyze.ExcitationWavelengthRaman, Unit.nmVac);
                }
            }

        }

        /// <summary>
        /// A missing XMin falls back to the spectrum's own lower limit in the spectrum's unit. That
        /// bound is then open to the whole spectrum.
        /// </summary>
        private PhysicalValue GetXMinFromOptions()
        {
            PhysicalValue xMin;
            if (_options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out xMin))
            {
                return xMin;
            }
            else {
                return new PhysicalValue(_spectrumToAnalyze.XMin, _spectrumToAnalyze.xAxisUnit);
            }

        }

        private PhysicalValue GetXMaxFromOptions()
        {
            PhysicalValue xMax;
            if (_options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out xMax))
            {
                return xMax;
            }
            else {
                return new PhysicalValue(_spectrumToAnalyze.XMax, _spectrumToAnalyze.xAxisUnit);
            }

        }

        /// <summary>
        /// Order matters. Unitless limits first take the spectrum's unit, so they pass the later
        /// equality test unchanged. Limits in other units are converted.
        /// </summary>
        private void VerifyUnits(ref PhysicalValue xMin, ref PhysicalValue xMax)
        {
            UpdateUnitIfNoUnit(ref xMin);
            UpdateUnitIfNoUnit(ref xMax);
            UpdateUnitIfNotSameAsSpectrum(ref xMin, _spectrumToAnalyze.XMin);
            UpdateUnitIfNotSameAsSpectrum(ref xMax, _spectrumToAnalyze.XMax);
        }

        private void UpdateUnitIfNotSameAsSpectrum(ref PhysicalValue value, double spectrumLimit)
        {
            if (!value.unit.Equals(_spectrumToAnalyze.xAxisUnit))
            {
                if (value.unit.CanConvertTo(_spectrumToAnalyze.xAxisUnit))
                {
                    value = _spectrumToAnalyze.xAxisUnit.ConvertValueTo(value, _spectrumToAnalyze.ExcitationWavelengthRaman);
                }
                else
                {
                    // A limit in a unit that cannot be converted to the spectrum's unit is
                    // replaced by the spectrum's own limit on that side.
                    value = new PhysicalValue(spectrumLimit, _spectrumToAnalyze.xAxisUnit);
                }
            }
        }

        private void UpdateUnitIfNoUnit(ref PhysicalValue value)
        {
            if (Unit.IsNoUnit(value.unit))
            {
                value.unit = _spectrumToAnalyze.xAxisUnit;
            }
        }
    }
}
