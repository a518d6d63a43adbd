/*
 * Declares the driver contract for one compact spectrograph on top of the general managed-device
 * contract. Read-only properties report hardware state, and asynchronous Set, Fetch, Update, Write
 * and Acquire methods take a cancellation token and return either a bool status or the fetched
 * value. Correction data is addressed by ParamSpace, so the caller picks which stored space
 * supplies dispersion and amplitude corrections and where local sets are written. The connection
 * manager uses this contract to open drivers and to switch the indicator LED off before taking a
 * device offline.
 */
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver;

public interface ICompactSpectrographDriver : IManagedDevice, IDisposable
{
    DateTime HardwareStarted { get; }

    string? ElectronicsId { get; }

    /// <summary>
    /// Dataset - volatile parameters
    /// </summary>

    string FirmwareVersion { get; }

    float ManualExposure { get; }
    float ManualGain { get; }
    float ManualOffset { get; }

    bool ShutterOpen { get; }

    bool LedIndicatorOn { get; }

    bool IsSaturated { get; }

    int HwAverage { get; }

    bool HwTriggerIn { get; }

    bool HwTriggerInAveNoWait { get; }

    bool HwTriggerInSlope { get; }

    float HwTriggerOutDelayMs { get; }

    float TemperatureElectronics { get; }

    int ResolutionAdc { get; }

    float ClientLimitExposure { get; }

    IEnumerable<string> LatestError { get; }

    bool EthernetConnected { get; }

    IEthernetSettings? GetEthernetSettings();

    /// <summary>
    /// The settings passed in implement IValidatableObject, so they can be checked before they are
    /// sent.
    /// </summary>
    Task<bool> SetEthernetSettingsAsync(IEthernetSettings ethernetConnection, CancellationToken cancellationToken);

    #region Parameters of File System database

    /// <summary>
    /// Accepts any ParamSpace member. Because the kLevel names alias Factory, Custom and Local,
    /// only three sources exist.
    /// </summary>
    ParamSpace ActiveSourceDispersionCorrection { get; set; }

    ParamSpace ActiveSourceAmplitudeCorrection { get; set; }

    bool UseAmplitudeCorrection { get; set; }

    /// <summary>
    /// compiles a result structure with pixel index, but not wavelength stored!! 
    /// </summary>
    ISpectrumXY? GetActiveDispersionAndAmplitudeCorrection();

    /// <summary>
    /// Unlike the active variant, this takes a separate source space for dispersion and for
    /// amplitude, and it may return null.
    /// </summary>
    Dataset.IInstrumentCorrection? GetDispersionAndAmplitudeCorrection(ParamSpace srcDispersion, ParamSpace srcAmp);

    IReadOnlyDictionary<int, double> GetHotPixelsWavelengths();

    bool SetLocalDispersionCorrection(IInstrumentCorrection local);

    bool SetLocalAmplitudeCorrection(IInstrumentCorrection local);

    /// <summary>
    /// Async counterpart of the getter above, taking the same two sources plus a cancellation
    /// token.
    /// </summary>
    Task<IInstrumentCorrection?> FetchDispersionAndAmplitudeCorrectionAsync(ParamSpace srcDispersion,
        ParamSpace srcAmp,
        CancellationToken cancellationToken);

    /// <summary>
    /// The destination can be any of the three ParamSpace values.
    /// </summary>
    Task<bool> WriteLocalDispersionCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken);

    Task<bool> WriteLocalAmplitudeCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken);

    Task<bool> WriteLocalConfigurationAsync(CancellationToken cancellationToken);

    Task<bool> SetClientLimitExposureAsync(float exposureLimit, CancellationToken cancellationToken);

    #endregion

    /// <summary>
    /// OOC - out of controller
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> RestoreFactorySettingsAsync(CancellationToken cancellationToken);

    Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken);

    Task<bool> SetShutterAsync(bool open, CancellationToken cancellationToken);

    Task<bool> SetLedIndicatorAsync(bool on, CancellationToken cancellationToken);

    /// <summary>
    /// the newly acquired spectrum is checked of a saturation - overflow 
    /// </summary>
    /// <param name="drop"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> UpdateDarkSpectrumAsync(bool drop, CancellationToken cancellationToken);

    /// <summary>
    /// the newly acquired spectrum is checked of a saturation - overflow 
    /// </summary>
    /// <param name="drop"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> UpdateBackgroundSpectrumAsync(bool drop, CancellationToken cancellationToken);

    ISpectrumXY? GetDarkSpectrum();

    ISpectrumXY? GetBackgroundSpectrum();

    /// <summary>
    /// The three input-trigger options are set together in one call, matching the HwTriggerIn,
    /// HwTriggerInAveNoWait and HwTriggerInSlope properties.
    /// </summary>
    Task<bool> SetInputHwTriggerAsync(bool enabled, bool aveNoWait, bool slopeFallingEdge,
        CancellationToken cancellationToken);

    /// <summary>
    /// Hw Trigger delay for TTL CCD readout
    /// </summary>
    /// <param name="delay">in milliseconds</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> SetOutputHwTriggerDelayAsync(float delay, CancellationToken cancellationToken);

    Task<bool> SetManualExposureAsync(float exposure, CancellationToken cancellationToken);

    Task<bool> SetManualGainAsync(float gain, CancellationToken cancellationToken);

    Task<bool> SetManualOffsetAsync(float offset, CancellationToken cancellationToken);

    Task<bool> SetHwAverageAsync(int ave, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the reading itself as a float rather than a bool status.
    /// </summary>
    Task<float> FetchTemperatureElectronicsAsync(CancellationToken cancellationToken);

    Task<ISpectrumXY?> AcquireSingleSpectrumAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Synchronous getter that sits alongside AcquireSingleSpectrumAsync; both may yield null.
    /// </summary>
    ISpectrumXY? GetLatestSpectrum();
}
