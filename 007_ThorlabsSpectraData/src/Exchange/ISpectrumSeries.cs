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
        MeasuredWavelengthHighFreqR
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
