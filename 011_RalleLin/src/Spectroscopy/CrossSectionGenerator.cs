using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SelteTia;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Factory class for generating a cross section over a given range.
    /// You should call SetEnvironmentParameters to set the temperature, pressure, and partial pressure any time
    /// you intend on using this to generate a cross section.
    /// </summary>
    public class CrossSectionGenerator : IDisposable
    {
        /// <summary>
        /// Version of the constructor without isotopologue information; every line is given an abundance of one.
        /// </summary>
        /// <param name="lines">The line data to use when calculating the spectrum.</param>
        /// <param name="molecularMass"></param>
        public CrossSectionGenerator(IEnumerable<HITRANSpectrumLine> lines, double molecularMass)
            : this(lines, molecularMass, null)
        {
        }

        /// <summary>
        /// Full Constructor.  The style you should be using to create a cross section calculator.
        /// </summary>
        /// <param name="lines">The line data to use when calculating the spectrum.</param>
        /// <param name="molecularMass"></param>
        /// <param name="isotopologues"></param>
        public CrossSectionGenerator(IEnumerable<HITRANSpectrumLine> lines, double molecularMass, Dictionary<uint, RalleLin.Spectroscopy.IsotopologueInfo> isotopologues)
        {
            if (null == lines)
                throw new ArgumentNullException("lines", "The lines must not be null when calculating a cross section.");

            // Count() can enumerate a lazy sequence in full; it is enumerated again here, at
            // construction and on every generation.
            if (0 == lines.Count())
                throw new ArgumentException("Cannot calculate a cross section based on an empty set of spectrum lines.", "lines");

            spectralLines = lines;
            // Cached only as the capacity hint when building the line array.
            spectralLineLength = lines.Count();
            this.isotopologues = isotopologues;

            MolecularMass_gPerMol = molecularMass;
            // Defaults of 296 K, 1 atm total and 1 atm partial pressure (pure gas) apply until
            // SetEnvironmentParameters is called.
            Temperature_K = 296.0;
            Pressure_atm = 1.0;
            PartialPressure_atm = 1.0;
            
            isDisposed = false;
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CrossSectionGenerator()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            if (disposing)
            {
                (_calculator as CrossSectionCalculation)?.Dispose();
            }

            isDisposed = true;
        }
        #endregion

        /// <summary>
        /// Sets the parameters to use when calculating an absorption cross section.
        /// </summary>
        /// <param name="pressureInAtmospheres">The absolute pressure, in atmospheres.</param>
        /// <param name="temperatureInKelvin">The absolute temperature in Kelvins.</param>
        /// <param name="partialPressure">The partial pressure of the gas.</param>
        public void SetEnvironmentParameters(double pressureInAtmospheres, double temperatureInKelvin, double partialPressure)
        {
            if (0 > temperatureInKelvin)
                throw new ArgumentException("The temperature in Kelvins can not be negative.", "temperatureInKelvin");

            if (0 > pressureInAtmospheres)
                throw new ArgumentException("The total pressure, measured in atmospheres, can not be negative.", "pressureInAtmospheres");

            // Checked before the sign of the partial pressure, so a negative total pressure is
            // already rejected and this ordering cannot let a negative partial pressure pass.
            if (partialPressure > pressureInAtmospheres)
                throw new ArgumentException("The partial pressure cannot be greater than the total pressure", "partialPressure");

            if (0 > partialPressure)
                throw new ArgumentException("The partial pressure, measured in atmospheres, can not be negative.", "partialPressure");

            Temperature_K = temperatureInKelvin;
            Pressure_atm = pressureInAtmospheres;
            PartialPressure_atm = partialPressure;
        }

        /// <summary>
        /// Exposes the calculation object for this cross section calculator class.
        /// </summary>
        public ICrossSectionCalculation Calculator
        {
            get
            {
                // Created lazily with no worker, so by default no progress events are hooked up.
                if (null == _calculator)
                {
                    _calculator = new CrossSectionCalculation(null);
                }

                return _calculator;
            }
            set
            {
                _calculator = value;
            }
        }

        /// <summary>
        /// Use this function to generate a cross section.  Make sure you've already called SetEnvironmentParameters(...)
        /// to set the temperature, pressure, and partial pressure of the gas.
        /// </summary>
        /// <param name="minimumWavenumber">The minimum wavenumber to obtain cross section data for.</param>
        /// <param name="maximumWavenumber">The maximum wavenumber to obtain cross section data for.</param>
        /// <param name="resolution">The spacing, in wavenumbers, between the points of the returned cross section.</param>
        /// <returns>A CrossSection object filled with data over the given range.</returns>
        public CrossSection GenerateCrossSection(double minimumWavenumber, double maximumWavenumber, double resolution)
        {
            // A reversed range passes this check, because only the size of the difference is
            // tested.
            if (Math.Abs(maximumWavenumber - minimumWavenumber) < float.Epsilon)
            {
                throw new ArgumentException("The wavenumber range is empty.");
            }

            if (0 >= resolution)
            {
                throw new ArgumentException("The resolution must be greater than zero.");
            }

            // Set up our wavenumber range.
            XAxisRange wavenumberRange = new XAxisRange(minimumWavenumber, maximumWavenumber, new Wavenumbers());
            // Clamps the spacing to at least 0.0001 wavenumbers, so a smaller requested resolution
            // yields fewer points than asked for.
            resolution = Math.Max(resolution, 0.0001); // not too narrow to minimize the risk of premature floating point error.
            // pointCount is the number of intervals, truncated toward zero; e.g. a width of 10 at
            // resolution 0.3 gives 33, and a width smaller than the resolution gives zero and is
            // rejected below.
            uint pointCount = (uint)((double)wavenumberRange.Width / resolution);
            if (1 > pointCount)
            {
                throw new ArgumentException("Invalid arguments to CrossSectionGenerator, the number of data points will be less than one. ");
            }

            // Calculate the cross section.
            MoleculeState moleculeState = SetupMoleculeState();
            MolecularAbsorptionLine[] lines = GenerateLineArray(wavenumberRange);
            // One more sample than intervals so that both ends of the range are included; 33
            // intervals need 34 points.
            CrossSection returnSpectrum = new CrossSection(pointCount + 1);
            SelteTia.ValueRange range = new SelteTia.ValueRange(wavenumberRange.Low, wavenumberRange.High, pointCount);

            ICrossSectionCalculation calc = Calculator;
            // Progress is relayed only when the calculator has a worker to report through; the
            // handlers below dereference Worker unconditionally.
            if (null != calc.Worker)
            {
                // These handlers are attached on every call and never detached, so reusing one
                // calculator with a worker adds another set of subscriptions each time.
                calc.OnOperationCancelled += OnComplete;
                calc.OnOperationCompleted += OnComplete;
                calc.OnOperationProgess += OnProgress;
            }

            calc.State = moleculeState;
            calc.WavenumberRange = range;
            OperationResult result = calc.CalculateCrossSection(returnSpectrum.ViewData(), lines);
            if (result.Failure)
            {
                throw new RalleLin.TraceMath.CalculationFailureFromFTSLibException("Failed to calculate the cross section.", result);
            }

            // Finally, we need to record the environment parameters that we used to calculate this cross section.
            returnSpectrum.Temperature = (float)(new DegreesCelsius().ConvertValueTo(Temperature_K, new Kelvin(), double.MaxValue));
            // Pressures are stored in hectopascals, while the calculation itself ran in
            // atmospheres.
            returnSpectrum.Pressure = (float)(Pressure_atm * Constant.AtmosphereInHectoPascal);
            // Marks the y values as being per unit of partial pressure.
            returnSpectrum.yAxisUnit = Unit.cm2PerMolecule;
            returnSpectrum.PartialPressure_hPa = (float)(PartialPressure_atm * Constant.AtmosphereInHectoPascal);
            return returnSpectrum;
        }

        private void OnComplete(object sender, EventArgs args)
        {
            // Cancellation also reports 100 percent, so a listener cannot tell a cancelled run
            // from a finished one by progress alone.
            this.Calculator.Worker.ReportProgress(100);
        }

        private void OnProgress(object sender, OperationProgressEventArgs args)
        {
            // Fractional percentages are truncated toward zero.
            this.Calculator.Worker.ReportProgress((int)(args.PercentProgress));
        }

        private MoleculeState SetupMoleculeState()
        {
            MoleculeState returnValue = new MoleculeState()
            {
                MolecularMass_gPerMol = MolecularMass_gPerMol,
                PartialPressure_atm = PartialPressure_atm,
                Pressure_atm = Pressure_atm,
                Temperature_K = Temperature_K
            };

            return returnValue;
        }

        private MolecularAbsorptionLine[] GenerateLineArray(XAxisRange wavenumberRange)
        {
            List<MolecularAbsorptionLine> returnValue = new List<MolecularAbsorptionLine>(spectralLineLength);
            foreach (HITRANSpectrumLine line in spectralLines)
            {
                // Don't include the line if its outside of our range.
                if (!wavenumberRange.Contains(line.Wavenumber, 500.0))
                    continue;

                // Create a line in the format that the other assemblies understand...
                MolecularAbsorptionLine addThisLine = new MolecularAbsorptionLine();
                addThisLine.airBroadenedHalfWidth = line.AirBroadenedHalfWidth;
                addThisLine.airBroadenedPressureShift = line.AirBroadenedPressureShift;
                addThisLine.airBroadeningCoefficient = line.AirBroadeningCoefficient;
                addThisLine.lineStrength = line.LineStrength;
                addThisLine.lowerEnergyLevel = line.LowerEnergyLevel;
                addThisLine.selfBroadenedHalfWidth = line.SelfBroadenedHalfWidth;
                addThisLine.wavenumber = line.Wavenumber;
                // Abundance scales how much each line contributes; it is 1.0 unless an
                // isotopologue table with more than one entry lists this line's isotopologue.
                addThisLine.abundance = AbundanceOfIsotopologue(line.IsotopologueNumber);

                returnValue.Add(addThisLine);
            }

            // May be empty if no line falls within the widened range; that array is still handed
            // to the calculation.
            return returnValue.ToArray();
        }

        private double AbundanceOfIsotopologue(uint HITRANIsotopologueNumber)
        {
            // A lone isotopologue, or one missing from the table, is treated as fully abundant, so
            // a single-entry table never scales line strengths.
            if ((null != isotopologues) && isotopologues.ContainsKey(HITRANIsotopologueNumber) && (isotopologues.Count > 1))
            {
                return isotopologues[HITRANIsotopologueNumber].NaturalAbundance;
            }

            return 1.0;
        }

        /// <summary>
        /// The spectral lines used to calculate the cross section.
        /// </summary>
        IEnumerable<HITRANSpectrumLine> spectralLines;
        int spectralLineLength;

        private ICrossSectionCalculation _calculator = null;
        Dictionary<uint, RalleLin.Spectroscopy.IsotopologueInfo> isotopologues = null;
        double MolecularMass_gPerMol;
        double Temperature_K;
        double Pressure_atm;
        double PartialPressure_atm;
        bool isDisposed;
    }

}
