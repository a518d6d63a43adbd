/*
 * Converts an interferogram trace into a spectrum trace by passing its data, the instrument
 * settings and the acquisition options to LibraryMath.CalculateSpectrum. The converter holds one
 * settings object and one options object: the constructor creates defaults, the two setters
 * replace them, and Dispose disposes whichever pair is held at that time. Calculate validates the
 * inputs first. It then copies air data, calibration and reference laser values from the
 * interferogram into the instrument settings. Finally it sizes the output from the zero-fill
 * factor and the channel's wavenumber range.
 */
using System;

using RalleLin.Devices;
using SelteTia;
using RalleLin.TraceMath;

namespace RalleLin.Data
{
    public class InterferogramToSpectrum : IDisposable
    {
        private bool _isDisposed;
        private FTSInstrumentSettings _instrument;
        private FTSAcquisitionSettings _options;
        /// <summary>
        /// Selects the channel whose properties are read and written. Both setters assign it, so
        /// the last call decides.
        /// </summary>
        private ushort _channelIndex;

        public InterferogramToSpectrum()
        {
            _isDisposed = false;
            _instrument = new FTSInstrumentSettings();
            _options = new FTSAcquisitionSettings();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~InterferogramToSpectrum()
        {
            Dispose(false);
        }

        /// <summary>
        /// Managed members are disposed only on the Dispose path, not from the finalizer, and any
        /// repeat call returns at once. Afterwards both members are null, so Calculate then fails
        /// in CheckSetup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed) { return; }

            if (disposing)
            {
                if (_instrument != null)
                {
                    _instrument.Dispose();
                    _instrument = null;
                }

                if (_options != null)
                {
                    _options.Dispose();
                    _options = null;
                }
            }

            _isDisposed = true;
        }

        /// <summary>
        /// The object is kept by reference, not copied, and it is disposed together with this
        /// converter.
        /// </summary>
        public void SetAcquisitionOptions(FTSAcquisitionSettings options, ushort channelIndex)
        {
            _channelIndex = channelIndex;
            _options = options;
        }

        /// <summary>
        /// The settings object is kept by reference. Calculate writes into it, and Dispose later
        /// disposes it.
        /// </summary>
        public void SetInstrumentData(FTSInstrumentSettings settings, ushort channelIndex)
        {
            _channelIndex = channelIndex;
            _instrument = settings;
        }

        /// <summary>
        /// Steps run in a fixed order: validate, load this interferogram's values into the
        /// instrument settings, allocate the output, then calculate. The library sees the updated
        /// settings only because of this order.
        /// </summary>
        public TraceData_Spectrum Calculate(ITraceData interferogram)
        {
            SpectrumStruct interferogramData = (interferogram.GetSpectrum() as SpectrumBase).ViewData();

            CheckSetup(interferogramData);
            SetupInstrumentData(interferogramData);

            // The buffer holds twice the estimated length and includes X and phase arrays, which
            // leaves headroom beyond the estimate.
            FTSpectrum spectrum = new FTSpectrum(2 * GetEstimatedSpectrumLength(interferogramData), true, true);
            LibraryMath lib = new LibraryMath();

            OperationResult result = lib.CalculateSpectrum(interferogramData, spectrum.ViewData(), _instrument, _options);

            // A failed library result becomes an exception carrying the numeric return code.
            if (result.Failure) throw new Exception(string.Format("Failed to calculate spectrum from interferogram. " +
                    "Conversion failed, error given {0:D}", result.ReturnCode));

            return TraceDataWithArray.CreateWithCopyOfSpectrum(spectrum) as TraceData_Spectrum;
        }

        private void CheckSetup(SpectrumStruct interferogramData)
        {
            if (interferogramData is null || interferogramData.Length == 0)
            {
                throw new ArgumentException($"Failed to calculate spectrum from interferogram, interferogram empty");
            }
            if (_instrument is null)
            {
                throw new ArgumentException($"Failed to calculate spectrum from interferogram, instrument properties not set");
            }
            if (_options is null)
            {
                throw new ArgumentException($"Failed to calculate spectrum from interferogram, acquisition options not set");
            }
        }

        /// <summary>
        /// Each input sample becomes 2^ZeroFillFactor samples, rounded up to a power of two. Half
        /// of that is the usable spectrum size. Each wavenumber bound is turned into a bin by
        /// multiplying it by the scan length. Example: 1000 samples with factor 1 give 2000; if
        /// that rounds to 2048, the size is 1024. With a sampling distance of 0.0001 the scan
        /// length is 0.2047, so a range of 4000 to 6000 gives fmin = round(818.8) = 819 and fmax =
        /// round(1229.2) = 1229. The result is 1024 - 819 = 205.
        /// </summary>
        private uint GetEstimatedSpectrumLength(SpectrumStruct interferogramData)
        {
            LibraryMath lib = new LibraryMath();

            uint zfactor = (uint)((long)interferogramData.Length * (1 << _options.ZeroFillFactor));
            int powerOfTwo = lib.GetNearestHigherPowerOfTwo(zfactor);

            uint specSampSize = (uint)(powerOfTwo / 2);
            double sampLen = (uint)(powerOfTwo - 1) * interferogramData.samplingDistance_cm_vac;
            double fminDbl = _instrument.ChannelProperties[_channelIndex].MinimumWavenumber * sampLen;
            double fmaxDbl = 1 + _instrument.ChannelProperties[_channelIndex].MaximumWavenumber * sampLen;

            uint fmin = (uint)Math.Round(fminDbl);
            uint fmax = (uint)Math.Round(fmaxDbl);
            // The upper bin cannot exceed half the transform size.
            if (fmax >= specSampSize) { fmax = specSampSize; }

            return fmax - fmin;
        }

        /// <summary>
        /// Writes this interferogram's air pressure, temperature, humidity, ADC bits, calibration
        /// pairs and reference laser values into the shared settings object for the selected
        /// channel.
        /// </summary>
        private void SetupInstrumentData(SpectrumStruct interferogramData)
        {
            _instrument.Pressure = interferogramData.air_press;
            _instrument.Temperature = interferogramData.air_temp;
            _instrument.Humidity = interferogramData.air_relHum;

            _instrument.ChannelProperties[_channelIndex].SetCalibrationCoefficientNum(interferogramData.CalibrationCoefficientNum);
            _instrument.ChannelProperties[_channelIndex].SetAdcBits(interferogramData.adcBits);
            for (uint idx = 0; idx < interferogramData.CalibrationCoefficientNum; ++idx)
            {
                _instrument.ChannelProperties[_channelIndex].SetPowerCalibrationCoefficient(idx, interferogramData.GetCalibrationCoefficient((int)idx));
                _instrument.ChannelProperties[_channelIndex].SetPowerCalibrationWavenumber(idx, interferogramData.GetCalibrationWavenumber((int)idx));
            }

            _instrument.ReferenceWavelength = interferogramData.referenceWavelength_nm_vac;
            _instrument.SamplesPerReferenceWavel = (float)interferogramData.samplesPerReference;
        }
    }
}
