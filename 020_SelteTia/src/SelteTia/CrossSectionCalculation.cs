/*
 * Sums one pseudo-Voigt line shape per absorption line on an evenly spaced wavenumber grid.
 * CalculateCrossSection needs WavenumberRange and State set first. It checks Worker for
 * cancellation before each line, raises progress every 100 lines, and writes into the destination
 * only after the last line, then raises OnOperationCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Absorption cross section [cm2/molecule] of a gas from its HITRAN lines: line intensities
    /// scaled to the temperature, pressure shifted, and Voigt profiles approximated by the
    /// pseudo-Voigt of the Doppler and pressure-broadened widths.
    /// </summary>
    public class CrossSectionCalculation : ICrossSectionCalculation, IDisposable
    {
        private const double ReferenceTemperature_K = 296.0;

        private const double SecondRadiationConstant_cmK = 1.4387769;

        public CrossSectionCalculation(BackgroundWorker worker)
        {
            Worker = worker;
        }

        public event EventHandler OnOperationCancelled;

        public event EventHandler<OperationProgressEventArgs> OnOperationProgess;

        public event EventHandler OnOperationCompleted;

        public BackgroundWorker Worker { get; set; }

        public ValueRange WavenumberRange { get; set; }

        public MoleculeState State { get; set; }

        public virtual unsafe OperationResult CalculateCrossSection(SpectrumStruct destination, IEnumerable<MolecularAbsorptionLine> absorptionLines)
        {
            // Written as !(T > 0), the temperature test also rejects NaN.
            if (null == destination || null == absorptionLines || null == WavenumberRange || null == State || 0 == WavenumberRange.NumberOfPoints || !(State.Temperature_K > 0))
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            MolecularAbsorptionLine[] lines = absorptionLines.ToArray();
            // The grid includes both ends: Low 1000, High 1010 and NumberOfPoints 10 give step 1
            // and 11 points, 1000 to 1010.
            uint points = WavenumberRange.NumberOfPoints + 1;
            double step = (WavenumberRange.High - WavenumberRange.Low) / WavenumberRange.NumberOfPoints;
            double[] sigma = new double[points];
            double T = State.Temperature_K;
            double p = State.Pressure_atm, ps = State.PartialPressure_atm;
            // Molar mass in g/mol times the atomic mass constant gives the mass of one molecule in
            // kg, for the Doppler width.
            double mass_kg = State.MolecularMass_gPerMol * 1.66053906660e-27;
            double ln2 = Math.Log(2.0);
            for (int l = 0; l < lines.Length; l++)
            {
                // On cancel the destination is left unchanged and OnOperationCompleted is not
                // raised.
                if (null != Worker && Worker.CancellationPending)
                {
                    OnOperationCancelled?.Invoke(this, EventArgs.Empty);
                    return new OperationResult(FTSFlag.Cancel);
                }
                MolecularAbsorptionLine line = lines[l];
                double centre = line.wavenumber + line.airBroadenedPressureShift * p;
                // Scales the line strength from 296 K to T with the lower-state Boltzmann factor
                // and the stimulated-emission ratio.
                double strength = line.lineStrength * Math.Exp(-SecondRadiationConstant_cmK * line.lowerEnergyLevel * (1.0 / T - 1.0 / ReferenceTemperature_K))
                    * (1.0 - Math.Exp(-SecondRadiationConstant_cmK * line.wavenumber / T)) / (1.0 - Math.Exp(-SecondRadiationConstant_cmK * line.wavenumber / ReferenceTemperature_K))
                    * Math.Pow(ReferenceTemperature_K / T, 1.0);
                // The Lorentz half width is the air width on the foreign pressure p - ps plus the
                // self width on ps, scaled by the temperature exponent.
                double lorentz = Math.Pow(ReferenceTemperature_K / T, line.airBroadeningCoefficient) * (line.airBroadenedHalfWidth * (p - ps) + line.selfBroadenedHalfWidth * ps);
                double doppler = mass_kg > 0 ? centre / 299792458.0 * Math.Sqrt(2.0 * 1.380649e-23 * T * ln2 / mass_kg) : 0.0;
                double fl = 2 * lorentz, fg = 2 * doppler;
                // fl and fg are full widths, f the combined width and eta the Lorentzian share.
                // With no Doppler width, f equals fl and eta is 1.36603 - 0.47719 + 0.11116 = 1, a
                // pure Lorentzian.
                double f = Math.Pow(Math.Pow(fg, 5) + 2.69269 * Math.Pow(fg, 4) * fl + 2.42843 * Math.Pow(fg, 3) * fl * fl + 4.47163 * fg * fg * Math.Pow(fl, 3) + 0.07842 * fg * Math.Pow(fl, 4) + Math.Pow(fl, 5), 0.2);
                double eta = f > 0 ? 1.36603 * (fl / f) - 0.47719 * Math.Pow(fl / f, 2) + 0.11116 * Math.Pow(fl / f, 3) : 1.0;
                // The 1e-9 floor keeps both profiles finite when both widths are zero.
                double hw = Math.Max(f / 2, 1e-9);
                double gaussNorm = Math.Sqrt(ln2 / Math.PI) / hw;
                for (uint i = 0; i < points; i++)
                {
                    double d = WavenumberRange.Low + i * step - centre;
                    // Both profiles have unit area for half width hw, so on an unbounded axis each
                    // line adds its full strength.
                    double lorentzian = hw / Math.PI / (d * d + hw * hw);
                    double gaussian = gaussNorm * Math.Exp(-ln2 * d * d / (hw * hw));
                    sigma[i] += strength * (eta * lorentzian + (1 - eta) * gaussian);
                }
                if (0 == l % 100)
                {
                    OnOperationProgess?.Invoke(this, new OperationProgressEventArgs(100.0 * (l + 1) / lines.Length));
                }
            }
            Module1.SetData(destination.Contents(), null, sigma, WavenumberRange.Low, WavenumberRange.High, null);
            destination.XAxisUnit = 2;
            destination.YAxisUnit = 32793;
            destination.type = 9;
            OnOperationCompleted?.Invoke(this, EventArgs.Empty);
            return new OperationResult(0);
        }

        public void Dispose()
        {
            Worker = null;
        }
    }
}
