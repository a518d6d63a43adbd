using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;


namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset
{
    /// <summary> Data for XY Spectrum: Wavelength and Intesity </summary>
    public sealed class SpectrumXY : ISpectrumXY, IValidatableObject, ICloneable, IEquatable<ISpectrumXY>, IDisposable, IEquatable<SpectrumXY>
    {
        /// <summary> ctor </summary>
        public SpectrumXY() : this(DateTime.UtcNow, 0) { }

        /// <summary> ctor </summary>
        public SpectrumXY(KeyValuePair<DateTime, ulong> handshake) : this(handshake.Key, handshake.Value) { }

        /// <summary> ctor </summary>
        public SpectrumXY(DateTime timestamp, ulong tick)
        {
            // The default constructor stamps the current UTC time and tick 0.
            Acquired = timestamp;
            Tick = tick;
        }

        /// <summary> copy-ctor </summary>
        public SpectrumXY(ISpectrumXY source)
        { 
            // The source must be non-null, and so must its Wavelength and Intensity arrays, since
            // CopyFrom dereferences them without checks.
            CopyFrom(source);
        }

        #region ISpectrumXY

        /// <summary> Time of the Snapshot acquisition </summary>
        public DateTime Acquired { get; set; }

        /// <summary> Internal XMC tick of the Snapshot acquisition </summary>
        public ulong Tick { get; set; }

        /// <summary> Sensor exposure time, in ms </summary>
        public float SensorExposureMs { get; set; } = 10;

        /// <summary> Amount of frames to be acquired and averaged on hardware </summary>
        public int HardwareAverage { get; set; } = 1;

        /// <summary> Receive Hardware Trigger status on board </summary>
        public bool InputHardwareTrigger { get; set; } = false;

        /// <summary> Implemented Amplitude Correction in Hardware </summary>
        /// <remarks> If Instrument Correction is enabled, then its value is copied from current Instrument Calibration </remarks>
        public bool AmplitudeCorrected { get; set; } = false;

        /// <summary> Wavelength data, in nm </summary>
        public double[] Wavelength { get; set; } = new double[0] {};

        /// <summary> Spectral Intensity data, fraction of 1 </summary>
        public double[] Intensity { get; set; } = new double[0] {};

        /// <summary> clone !deep! </summary>
        public object Clone()
        {
            var other = new SpectrumXY(Acquired, Tick);
            other.CopyFrom(this);
            return other;
        }

        /// <summary> Copy From Original Object </summary>
        public void CopyFrom(ISpectrumXY other)
        {
            //General Settings
            Acquired = other.Acquired;
            Tick = other.Tick;
            SensorExposureMs = other.SensorExposureMs;
            HardwareAverage = other.HardwareAverage;
            InputHardwareTrigger = other.InputHardwareTrigger;
            AmplitudeCorrected = other.AmplitudeCorrected;

            //Data
            Wavelength = (double[])other.Wavelength.Clone();
            // Arrays are cloned so later writes on either object do not reach the other.
            Intensity = (double[])other.Intensity.Clone();
        }

        /// <summary> Update from original Spectrum, if Wavelength array is the same </summary>
        public bool CopySpectrumFrom(ISpectrumXY other)
        {
            var otherIntensity = other?.Intensity;
            // Wavelength is kept, and only metadata and Intensity are replaced. This happens only
            // when the new intensity has as many points as the current wavelength axis; lengths
            // alone are compared, not wavelength values. This object's Wavelength must be
            // non-null. On false nothing is changed.
            if (other == null || otherIntensity == null || otherIntensity.Length != Wavelength.Length) return false;

            //General Settings
            Acquired = other.Acquired;
            Tick = other.Tick;
            SensorExposureMs = other.SensorExposureMs;
            HardwareAverage = other.HardwareAverage;
            InputHardwareTrigger = other.InputHardwareTrigger;
            AmplitudeCorrected = other.AmplitudeCorrected;

            //Data
            Intensity = (double[])other.Intensity.Clone();
            return true;
        }

        /// <summary> Update Spectrum from new Snapshot Data, true if success </summary>
        public bool UpdateSpectrum(DateTime acquired, ulong tick, float exposure, int ave, bool trig, bool ampl, double[] intensity)
            => UpdateSpectrum(this, acquired, tick, exposure, ave, trig, ampl, intensity);

        /// <summary> Update Spectrum from new Snapshot Data, true if success </summary>
        public static bool UpdateSpectrum(ISpectrumXY spectrum, DateTime acquired, ulong tick, 
            float exposure, int ave, bool trig, bool ampl, double[] intensity)
        {
            if (spectrum == null) return false;

            // The target's Wavelength must be non-null. Every check runs before the first write,
            // so a false result leaves the spectrum untouched.
            if(intensity == null || intensity.Length != spectrum.Wavelength.Length) return false;
            // Same lower bounds as Validate: exposure above zero and at least one frame.
            if(exposure <= 0f ||  ave < 1) return false;

            spectrum.Acquired = acquired;
            spectrum.Tick = tick;

            spectrum.SensorExposureMs = exposure;
            spectrum.HardwareAverage = ave;

            spectrum.InputHardwareTrigger = trig;
            spectrum.AmplitudeCorrected = ampl;

            // Cloned so the caller's buffer and the stored data stay independent.
            spectrum.Intensity = (double[])intensity.Clone();

            return true;
        }
        #endregion

        #region IEquatable

        /// <summary> Equals </summary>
        public bool Equals(Dataset.ISpectrumXY other)
        {
            // Any ISpectrumXY implementation can compare equal; there is no type check.
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Timestamp and tick take part, so the same data acquired at another time is unequal.
            // DateTime.Equals compares ticks only and ignores Kind.
            if (!Acquired.Equals(other.Acquired) || Tick != other.Tick) return false;
            if (SensorExposureMs != other.SensorExposureMs || HardwareAverage != other.HardwareAverage) return false;
            if (InputHardwareTrigger != other.InputHardwareTrigger || AmplitudeCorrected != other.AmplitudeCorrected) return false;

            // Unlike InstrumentCorrection, a null array never equals an empty one here.
            if ((Wavelength == null && other.Wavelength != null || Wavelength != null && other.Wavelength == null ||
                Intensity == null && other.Intensity != null || Intensity != null && other.Intensity == null)) return false;

            var res = true;

            if(Wavelength != null && other.Wavelength != null)
            {
                if(Wavelength.Length != other.Wavelength.Length) return false;
                for (int i = 0; i < Wavelength.Length; i++)
                {
                    // Exact comparison; a NaN element makes the spectrum unequal to its own copy.
                    res &= Wavelength[i] == other.Wavelength[i];
                }
            }

            if (Intensity != null && other.Intensity != null)
            {
                if(Intensity.Length != other.Intensity.Length) return false;
                for (int i = 0; i < Intensity.Length; i++)
                {
                    res &= Intensity[i] == other.Intensity[i];
                }
            }
            return res;
        }

        /// <summary> Equals </summary>
        public bool Equals(SpectrumXY other) => Equals((ISpectrumXY)other);
        #endregion

        #region IValidatableObject

        /// <summary> Validate, result is an empty collection if no errors found </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Null arrays yield this single result and skip the per-element checks.
            if (Wavelength == null || Intensity == null)
            {
                yield return new ValidationResult("Wavelength and Intensity arrays cannot be null.");
            }
            else
            {
                if (Wavelength.Length != Intensity.Length)
                    yield return new ValidationResult("Wavelength and Intensity lists must have the same number of elements.");

                // Runs over the shorter array only, so with mismatched lengths the extra tail is
                // not checked for NaN or Infinity.
                for (int i = 0; i < Wavelength.Length && i < Intensity.Length; i++)
                {
                    if (double.IsNaN(Wavelength[i]) || double.IsInfinity(Wavelength[i]))
                        yield return new ValidationResult($"Wavelength element at index {i} cannot be NaN or Infinity.");

                    if (double.IsNaN(Intensity[i]) || double.IsInfinity(Intensity[i]))
                        yield return new ValidationResult($"Intensity element at index {i} cannot be NaN or Infinity.");
                }
            }

            if (SensorExposureMs <= 0) yield return 
                    new ValidationResult($"Sensor Exposure must exceed zero, while this property is set to {SensorExposureMs}.");

            if(HardwareAverage < 1) yield return
                    new ValidationResult($"Minimum amount for hardware averaging is 1, while this property is set to {HardwareAverage}.");
        }
        #endregion

        #region IDisposable

        private bool _disposedValue = false; 

        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Arrays become empty rather than null, so later reads and CopyFrom on this
                    // object do not throw. Only the first call has any effect.
                    Wavelength = new double[0] {}; 
                    Intensity = new double[0] {}; 
                }

                _disposedValue = true;
            }
        }

        /// <summary> To dispose managed resources </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
