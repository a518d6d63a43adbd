using System;
using RalleLin.Devices;

namespace RalleLin
{
    /// <summary>
    /// Spectrum obtained from an interferometer, together with the processing settings that
    /// produced it.
    /// </summary>
    public interface IFourierTransformSpectrum: ISpectrum, IDataWithUnitInfo
    {
        // The acquisition mode that was used to capture this data and the type of data
        // i.e. Whether it is ac spectrum and all the tracing parameters (input values received from
        // DLL for motor, ranges and SMA connectors)
        ushort AcquisitionMode { get; }

        // Values used for Spectrum calculations
        double XMinWavenr { get; set; } // In units of cm-1 (wavenumbers)
        double XMaxWavenr { get; set; } // In units of cm-1 (wavenumbers)

        float OPDMin { get; }
        float OPDMax { get; }
        /// <summary>
        /// Vacuum or air values only. Converting to any other medium is up to the caller.
        /// </summary>
        double ReferenceWavelength_nm_vac { get; } // Reference Wavelength in air or vacuum (not in any other media)
        double SamplingDistance_cm_vac { get; } // Sampling distance in air or vacuum (not in any other media)

        // Settings used for building Spectrum from interferogram
        SmoothType InterferogramSmoothApplied { get; }
        PhaseCorrectionType PhaseCorrection { get; }
        ApodizationType Apodization { get; }
        float ZeroFillFactor { get; }
        SingleDeviceMode SensitivityMode { get; }
        SingleDeviceMode ResolutionMode { get; }

        // Returns gain amplification for the given gain level (size of 'level' determines device
        // A raw gain with range 0..3, a low gain with range 0..1, high gain with range 0..1,
        // Single gain with ranges 0..0
        double GetGain(uint level);
        double PhasePolynomialCoefficient(uint index); // Polynomial coefficient

        double InterferogramOffset { get; set; }
        double ApodizationPowerCompensation { get; set; }
        /// <summary>
        /// Exactly one of these Is* checks describes the data type of the instance.
        /// </summary>
        bool IsInterferogram(); // Normalized interferogram
        bool IsSpectrum();
        bool IsRawInterferogram();
        bool IsRawSpectrum();
        bool IsOscilloscopeSampling();

    }
}
