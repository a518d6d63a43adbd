using System;
using System.Collections.Generic;
using Thorlabs.SpectraData.Calibration;

namespace Thorlabs.CodedAperture.Calibration
{
    /// <summary>
    /// Common interface for calibraton datasets  
    /// </summary>
    public interface ICalibration : IDisposable
    {
        /// <summary>
        /// Specifies whether the calibration dataset has been uploaded successfully
        /// </summary>
        bool IsUploaded { get; }

        /// <summary>
        /// Calibration dataset tag
        /// </summary>
        string Version { get; }

        /// <summary>
        /// UTC date of calibration
        /// </summary>
        string Date { get; }

        /// <summary>
        /// Interface to relocate the coded aperture mask during mix-adjustment process
        /// </summary>
        Thorlabs.SpectraData.Calibration.CodedAperture Alignment { get; set; }

        /// <summary>
        /// Number of pixels per axis.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// Index of the "center" line of coded aperture mask
        /// </summary>
        int Central { get; }

        /// <summary>
        /// Product serial 
        /// </summary>
        string ProductionSeries { get; }

        /// <summary>
        /// coded aperture mask reference matrix
        /// </summary>
        float[,] BinaryMask { get; }

        /// <summary>
        /// sensor pixels reference matrix
        /// </summary>
        double[][] Operator { get; }

        /// <summary>
        /// Data capacity 
        /// </summary>
        ushort DynamicRange { get; }

        /// <summary>
        /// Sensor image size
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Sensor image size
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Excitation frequency band threshold
        /// </summary>
        uint LaserCut { get; }

        /// <summary>
        /// Dark values on sensor
        /// </summary>
        int DiscoveredDarkPixels { get; set; }

        /// <summary>
        /// Spline coefficients
        /// </summary>
        double[] ConfigNISTCoefficients { get; }

        /// <summary>
        /// Spline smoothing kernel parameters
        /// </summary>
        double[] ConfigSmoothingKernel { get; }

        /// <summary>
        /// ExcitationSource description data
        /// </summary>
        Excitation ExcitationSource { get; }

        /// <summary>
        /// Relative secondary ExcitationSource output power
        /// </summary>
        double LasersRatio { get; }

        /// <summary>
        /// Spectrum calculating range for Midrange (gas phase) device variant
        /// </summary>
        List<double> PrimaryWavenumbersRange { get; }

        /// <summary>
        /// Spectrum calculating range for Midrange (gas phase) device variant
        /// </summary>
        List<double> SecondaryWavenumbersRange { get; }
        
        /// <summary>
        /// Coded aperture relocation vector lookup
        /// </summary>
        short[] MaskXAlignAdjust { get; }

        /// <summary>
        /// colored rows lookup
        /// </summary>
        ushort[,] Binning { get; }

        /// <summary>
        /// Built from Binning when the row table is loaded.
        /// </summary>
        List<Tuple<int, int, int>> MaskRows { get; }

        /// <summary>
        /// Approximation shifts vector
        /// </summary>
        short[] Shifts { get; }

        /// <summary>
        /// Row fit coefficients reference matrix
        /// </summary>
        float[,] RowFitCoefficients { get; }

        /// <summary>
        /// Source indexes mask
        /// </summary>
        double[][] SrcIdx { get; }

        /// <summary>
        /// Source integer mask
        /// </summary>
        int[][][] SrcIdxInt { get; }

        /// <summary>
        /// Source weight mask
        /// </summary>
        double[][][] SrcIdxWgt { get; }

        /// <summary>
        /// NIST SRM 2241 uploaded
        /// </summary>
        double[][] ResponseNIST { get; }

        /// <summary>
        /// Coded aperture lens-amplitude relationship correction factors
        /// </summary>
        double[][] AmplitudeCorrectionFactor { get; }

        /// <summary>
        /// Set primary ExcitationSource wavelength for new calibration data computation
        /// </summary>
        /// <param name="wavelength">Target excitation wavelength</param>
        /// <param name="item">ExcitationSource source index</param>
        /// <returns></returns>
        bool SetLaserWavelength(double wavelength, int item = 0);

        /// <summary>
        /// Attempt to set secondary to primary ExcitationSource power ratio for new calibration data computation
        /// </summary>
        /// <param name="ratio">Target power ratio</param>
        /// <param name="item">ExcitationSource source index</param>
        /// <returns></returns>
        bool SetLasersRatio(double ratio, int item);

        /// <summary>
        /// Attempt to regulate ExcitationSource output power
        /// </summary>
        /// <param name="power">Target power</param>
        /// <param name="item">ExcitationSource source index</param>
        /// <returns></returns>
        bool SetLasersPower(int power, int item);

        /// <summary>
        /// Recalculate <code>AmplitudeCorrectionFactor</code> property based on the given device's reference response data
        /// </summary>
        /// <param name="responseNIST">Referenced data</param>
        /// <returns></returns>
        bool RecalculateAmplitudeCorrection(IEnumerable<double> responseNIST);

        /// <summary>
        /// Compute the drug spectrum's background and return resulting curve
        /// </summary>
        Tuple<IEnumerable<double>, IEnumerable<double>> RunBaselineCorrection(IEnumerable<double> spectrum);

        /// <summary>
        /// The index selects the excitation source; the reference spectrum loader asks for both 0
        /// and 1.
        /// </summary>
        IEnumerable<double> ConvertWavelenthsToWavenumbers(IEnumerable<double> wavelengths, int excitationSourceNumber = 0);
        IEnumerable<double> ConvertWavenumbersToWavelenths(IEnumerable<double> wavenumbers, int excitationSourceNumber = 0);
    }
}
