using System;
using System.Collections.Generic;

namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
    /// Category of spectrum series
    /// </summary>
    public enum SpectrumSeriesCategory
    {

        /// <summary>
        /// Measured 
        /// </summary>
        Measured = 10,

        /// <summary>
        /// Mixture 
        /// </summary>
        Mixture,

        /// <summary>
        /// Residual 
        /// </summary>
        Residual,

        /// <summary>
        /// Component First 
        /// </summary>
        ComponentFirst,

        /// <summary>
        /// Component Second 
        /// </summary>
        ComponentSecond,

        /// <summary>
        /// Component Third 
        /// </summary>
        ComponentThird,

        /// <summary>
        /// Component Fourth 
        /// </summary>
        ComponentFourth,

        /// <summary>
        /// Spectrum with baseline
        /// </summary>
        WithBaseline,




        /// <summary>
        /// Measured FngrPrntR. Substance fingerprint range detected value
        /// </summary>
        MeasuredFngrPrntR = 20,

        /// <summary>
        /// Mixture FngrPrntR 
        /// </summary>
        MixtureFngrPrntR,

        /// <summary>
        /// Residual FngrPrntR 
        /// </summary>
        ResidualFngrPrntR,

        /// <summary>
        /// Component First FngrPrntR 
        /// </summary>
        ComponentFirstFngrPrntR,

        /// <summary>
        /// Component Second FngrPrntR 
        /// </summary>
        ComponentSecondFngrPrntR,

        /// <summary>
        /// Component Third FngrPrntR 
        /// </summary>
        ComponentThirdFngrPrntR,

        /// <summary>
        /// Component Fourth FngrPrntR 
        /// </summary>
        ComponentFourthFngrPrntR,

        /// <summary>
        /// Spectrum with baseline FngrPrntR 
        /// </summary>
        WithBaselineFngrPrntR,




        /// <summary>
        /// Measured HighFreqR. Substance highFrequency range detected value
        /// </summary>
        MeasuredHighFreqR = 30,

        /// <summary>
        /// Mixture HighFreqR 
        /// </summary>
        MixtureHighFreqR,

        /// <summary>
        /// Residual HighFreqR 
        /// </summary>
        ResidualHighFreqR,

        /// <summary>
        /// Component First HighFreqR 
        /// </summary>
        ComponentFirstHighFreqR,

        /// <summary>
        /// Component Second HighFreqR 
        /// </summary>
        ComponentSecondHighFreqR,

        /// <summary>
        /// Component Third HighFreqR 
        /// </summary>
        ComponentThirdHighFreqR,

        /// <summary>
        /// Component Fourth HighFreqR 
        /// </summary>
        ComponentFourthHighFreqR,

        /// <summary>
        /// Spectrum with baseline HighFreqR 
        /// </summary>
        WithBaselineHighFreqR,




        /// <summary>
        /// Measured thrc band (lambda) on Wavelength axis without type range
        /// </summary>
        MeasuredWavelength = 40,

        /// <summary>
        /// Measured thrc band (lambda) on Wavelength axis at Fingerprint type range
        /// </summary>
        MeasuredWavelengthFngrPrntR,
        
        /// <summary>
        /// Measured thrc band (lambda) on Wavelength axis at HighFrequency type range
        /// </summary>
        MeasuredWavelengthHighFreqR,

        // Names of the mixture fit series under which chart and registration code read them

        /// <summary>
        /// Fitted mixture (same series as Mixture)
        /// </summary>
        Fitted = Mixture,

        /// <summary>
        /// Fitted mixture in fingerprint range (same series as MixtureFngrPrntR)
        /// </summary>
        FittedFngrPrntR = MixtureFngrPrntR,

        /// <summary>
        /// Fitted mixture in high-frequency range (same series as MixtureHighFreqR)
        /// </summary>
        FittedHighFreqR = MixtureHighFreqR,

        /// <summary>
        /// Fingerprint range intensities (same series as MeasuredFngrPrntR)
        /// </summary>
        Fingerprint = MeasuredFngrPrntR,

        /// <summary>
        /// High-frequency range intensities (same series as MeasuredHighFreqR)
        /// </summary>
        HighFrequency = MeasuredHighFreqR,

        /// <summary>
        /// Fingerprint range intensities before baseline removal (same series as WithBaselineFngrPrntR)
        /// </summary>
        FingerprintNoBaseline = WithBaselineFngrPrntR,

        /// <summary>
        /// High-frequency range intensities before baseline removal (same series as WithBaselineHighFreqR)
        /// </summary>
        HighFrequencyNoBaseline = WithBaselineHighFreqR,

        /// <summary>
        /// Fit of compounds in fingerprint range (same series as MixtureFngrPrntR)
        /// </summary>
        FitCompounds = MixtureFngrPrntR,

        /// <summary>
        /// Fit of compounds in high-frequency range (same series as MixtureHighFreqR)
        /// </summary>
        FitCompoundsHighF = MixtureHighFreqR,

        /// <summary>
        /// Measured minus fitted compounds in fingerprint range (same series as ResidualFngrPrntR)
        /// </summary>
        BaselineCompounds = ResidualFngrPrntR,

        /// <summary>
        /// Measured minus fitted compounds in high-frequency range (same series as ResidualHighFreqR)
        /// </summary>
        BaselineCompoundsHighF = ResidualHighFreqR,

        /// <summary>
        /// First compound in fingerprint range (same series as ComponentFirstFngrPrntR)
        /// </summary>
        CompoundA = ComponentFirstFngrPrntR,

        /// <summary>
        /// Second compound in fingerprint range (same series as ComponentSecondFngrPrntR)
        /// </summary>
        CompoundB = ComponentSecondFngrPrntR,

        /// <summary>
        /// Third compound in fingerprint range (same series as ComponentThirdFngrPrntR)
        /// </summary>
        CompoundC = ComponentThirdFngrPrntR,

        /// <summary>
        /// Fourth compound in fingerprint range (same series as ComponentFourthFngrPrntR)
        /// </summary>
        CompoundD = ComponentFourthFngrPrntR,

        /// <summary>
        /// First compound in high-frequency range (same series as ComponentFirstHighFreqR)
        /// </summary>
        CompoundAhFreq = ComponentFirstHighFreqR,

        /// <summary>
        /// Second compound in high-frequency range (same series as ComponentSecondHighFreqR)
        /// </summary>
        CompoundBhFreq = ComponentSecondHighFreqR,

        /// <summary>
        /// Third compound in high-frequency range (same series as ComponentThirdHighFreqR)
        /// </summary>
        CompoundChFreq = ComponentThirdHighFreqR,

        /// <summary>
        /// Fourth compound in high-frequency range (same series as ComponentFourthHighFreqR)
        /// </summary>
        CompoundDhFreq = ComponentFourthHighFreqR,

        // Names under which the coded-aperture measurement and stitching register the same series

        /// <summary>
        /// Neon lamp spectrum on the wavelength axis (same series as MeasuredWavelength)
        /// </summary>
        RAMAN_NEON = MeasuredWavelength,

        /// <summary>
        /// Fingerprint range intensities (same series as MeasuredFngrPrntR)
        /// </summary>
        FINGERPRINT = MeasuredFngrPrntR,

        /// <summary>
        /// Fingerprint range intensities with baseline (same series as WithBaselineFngrPrntR)
        /// </summary>
        FINGERPRINT_BASELINE = WithBaselineFngrPrntR,

        /// <summary>
        /// High-frequency range intensities (same series as MeasuredHighFreqR)
        /// </summary>
        HIGHFREQUENCY = MeasuredHighFreqR,

        /// <summary>
        /// High-frequency range intensities with baseline (same series as WithBaselineHighFreqR)
        /// </summary>
        HIGHFREQUENCY_BASELINE = WithBaselineHighFreqR,

        /// <summary>
        /// Measured mixture on the Raman shift axis, fingerprint range (same series as MeasuredFngrPrntR)
        /// </summary>
        MIXTURE_FP_RAMANSHIFT = MeasuredFngrPrntR,

        /// <summary>
        /// Measured mixture on the Raman shift axis, high-frequency range (same series as MeasuredHighFreqR)
        /// </summary>
        MIXTURE_HF_RAMANSHIFT = MeasuredHighFreqR,

        /// <summary>
        /// Compound of the mixture fit on library wavenumbers, fingerprint range (same series as MixtureFngrPrntR)
        /// </summary>
        MIXTURE_FP_WAVENUMBER = MixtureFngrPrntR,

        /// <summary>
        /// Compound of the mixture fit on library wavenumbers, high-frequency range (same series as MixtureHighFreqR)
        /// </summary>
        MIXTURE_HF_WAVENUMBER = MixtureHighFreqR,

        /// <summary>
        /// Measured minus compound, fingerprint range (same series as ResidualFngrPrntR)
        /// </summary>
        MIXTURE_FP_COMPOUND_SUBSTRACT = ResidualFngrPrntR,

        /// <summary>
        /// Measured minus compound, high-frequency range (same series as ResidualHighFreqR)
        /// </summary>
        MIXTURE_HF_COMPOUND_SUBSTRACT = ResidualHighFreqR
    }

    /// <summary>
    /// Source of spectrum series
    /// </summary>
    public enum TypeSignalSource
    {
        /// <summary>
        /// Dark color source
        /// </summary>
        Dark = 1,

        /// <summary>
        /// Monochrome color source
        /// </summary>
        Monochrome = 2,

        /// <summary>
        /// Neon color source
        /// </summary>
        Neon = 4,

        /// <summary>
        /// Xenon color source
        /// </summary>
        Xenon = 8,

        /// <summary>
        /// Polystyrene color source
        /// </summary>
        Polystyrene = 16,

        /// <summary>
        /// Unknown color source
        /// </summary>
        Unknown = 32,

        /// <summary>
        /// Substance color source
        /// </summary>
        Substance = 64,

        /// <summary>
        /// Custom mixture color source
        /// </summary>
        MixtureThree = 128,

        /// <summary>
        /// Amplitude Reference
        /// </summary>
        AmplitudeReference = 256
    }

    /// <summary>
    /// Type of data-containing box
    /// </summary>
    public interface ISpectrumSeries
    {

        /// <summary>
        /// Signal source for measurement as GUID ID of Substance or Polystyrene, else generated ID for e.g. Monochrome, Dark, Neon or Xenon
        /// </summary>
        Guid SourceID { get; set; }

        /// <summary>
        /// Content of Dataset property
        /// </summary>
        SpectrumSeriesCategory Category { get; set; }

        /// <summary>
        /// Content of Dataset property
        /// </summary>
        IEnumerable<double> Wavenumbers { get; set; }

        /// <summary>
        /// Content of Dataset property
        /// </summary>
        IEnumerable<double> Intensities { get; set; }

        /// <summary>
        /// Values set represented as single-linked List
        /// </summary>
        IReadOnlyDictionary<double, double> Dataset { get; }


        /// <summary>
        /// Marker description
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Dynamic range in percent, allowing redefinition of property AmountInPercentage
        /// </summary>
        double Amount { get; set; }

    }
}
