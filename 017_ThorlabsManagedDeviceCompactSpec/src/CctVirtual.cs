/*
 * A simulated compact spectrograph that runs with no hardware. On its first Open it tries to load
 * dark and light reference spectra from embedded XML resources, and if that fails it falls back to
 * computed ramps. AcquireSingleSpectrumAsync and UpdateDarkSpectrumAsync scale the selected source
 * by exposure, subtract a fixed offset, add random noise shrinking with averaging, and shift by
 * ManualOffset. The results pass through saturation clipping, optional dark subtraction and
 * amplitude correction into _lastSpectrum or _lastDark under _latestSpectrumLock. Callers read
 * clones of those containers.
 */
namespace Thorlabs.ManagedDevice.CompactSpectrographDriver;

using Dataset;
using Trace;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using Microsoft.Extensions.Logging.Abstractions;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class CctVirtual : ICompactSpectrographDriver
{
    /// <summary>
    /// Sensor length for zeroed buffers and the noise array; the generated ramps below have 2047
    /// points, and Zip trims to the shorter sequence.
    /// </summary>
    internal const int VirtualSensorWidth = 2048;
    internal const double DefaultOptimalOffset = 180;
    internal const double DefaultOffsetStepNoise = 3;
    internal const double DefaultHalfNoise = 30;

    /// <summary>
    /// One shared empty list, returned by LatestError for every instance.
    /// </summary>
    private static readonly List<string> s_emptyErrors = new();

    /// <summary>
    /// Linear axis: x = 0 gives 200, x = 2046 gives 200 + 2046*800/2047, just under 1000.
    /// </summary>
    private static readonly double[] DefaultVirtualWavelengths = Enumerable.Range(0, 2047).Select(x => (double)x * 800.0 / 2047.0 + 200).ToArray();
    /// <summary>
    /// Linear correction factors rising from 1.0 at x = 0 to just under 10 at x = 2046.
    /// </summary>
    private static readonly double[] DefaultVirtualAmplitudeCorrection = Enumerable.Range(0, 2047).Select(x => (double)x * 9.0 / 2047.0 + 1.0).ToArray();
    /// <summary>
    /// Fallback raw signal when no uploaded data exists: with the shutter open it falls from 10.0
    /// toward 1.0, and with it closed it is a flat 1.0.
    /// </summary>
    internal static readonly Func<bool, IEnumerable<double>> VirtualAcquisition =
        shutter => Enumerable.Range(0, 2047).Select(x => shutter ? 10.0 - (double)x * 9.0 / 2047.0 : 1.0);
    private enum Source { DispersionNm, AmplitudeCorrection, DarkSpectrum, LightSpectrum, CleanSpectrum }
    private readonly ILogger _logger;
    private readonly SpectrumXY _dummyCalibration;

    private readonly SpectrumXY _lastDark;
    private readonly SpectrumXY _lastSpectrum;

    private readonly object _latestSpectrumLock = new();
    /// <summary>
    /// Stays empty until UploadVirtualData succeeds; its emptiness serves as the "not loaded" flag
    /// and decides IsOffline.
    /// </summary>
    private readonly Dictionary<Source, IEnumerable<double>> _virtualSource = new();
    /// <summary>
    /// Saturation ceiling derived from a 16-bit ADC, matching ResolutionAdc.
    /// </summary>
    private readonly double _maxIntensityValue = CctCore.MaxIntensityFromAdc(16);

    private bool _disposedValue;

    public bool IsOffline { get; private set; } = true;
    public float ManualExposure { get; private set; } = 1;
    public float ManualOffset { get; private set; } = 64;
    public bool ShutterOpen { get; private set; } = true;
    public bool LedIndicatorOn { get; private set; } = true;
    public float TemperatureElectronics { get; private set; } = 25.14f;
    public int HwAverage { get; private set; } = 1;
    public DateTime HardwareStarted { get; private set; }
    public DateTime OfflineTimestamp { get; private set; } = DateTime.MinValue;
    public string DeviceId { get; private set; }
    public DateTime HandshakingTimestamp => HardwareStarted;

    internal const float DefaultTemperature = 25.14f;
    internal const double DefaultVirtualStartWavelength_nm = 200;
    internal const double DefaultVirtualFinishWavelength_nm = 1000;

    /// <summary>
    /// Seeds calibration and both spectra with the default axis so getters return data even if Open
    /// never loads resources.
    /// </summary>
    public CctVirtual(ILogger logger, string deviceId)
    {
        _logger = logger;

        if (string.IsNullOrEmpty(deviceId))
        {
            throw new CompactSpectrographDriverException(_logger, """Empty ID for Virtual Device""");
        }

        DeviceId = deviceId;

        HardwareStarted = DateTime.UtcNow;
        _dummyCalibration = new(HardwareStarted, 0)
        {
            Wavelength = DefaultVirtualWavelengths,
            Intensity = DefaultVirtualAmplitudeCorrection
        };
        _lastDark = new(HardwareStarted, 0)
        {
            Wavelength = DefaultVirtualWavelengths,
            Intensity = new double[VirtualSensorWidth]
        };
        _lastSpectrum = new(HardwareStarted, 0)
        {
            Wavelength = DefaultVirtualWavelengths,
            Intensity = new double[VirtualSensorWidth]
        };
        // Takes the initial client exposure limit from InMemoryStorage for this device ID.
        ClientLimitExposure = InMemoryStorage.GetDefaultRecommendedLimitExposure(DeviceId);
    }

    public override string ToString()
    {
        // The type label is the literal "CctCore", not this class's name.
        return $$"""{{"CctCore"}} [id: {{DeviceId}}{{"; "}}Open: {{IsOpen}}{{"; "}}Offline: {{IsOffline}}]""";
    }

    /// <summary>
    /// Returns null rather than throwing for every failure: empty name, no matching resource, null
    /// stream, empty or invalid deserialized data, or any exception, and each case except the
    /// driver exception logs a warning.
    /// </summary>
    internal static ISpectrumXY UploadVirtualDataItem(string name, ILogger logger = null)
    {
        if (string.IsNullOrEmpty(name))
        {
            logger?.LogWarning(TracedDeviceException.CombineHeaderWithMessage("""Error in Virtual Compact Spectrometer data""", """Cannot upload virtualization dataset from empty filename"""));
            return default;
        }

        try
        {
            ISpectrumXY data = default;
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Matches by substring, so the first manifest resource whose name contains the
            // fragment wins.
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(u => u.Contains(name));
            if (string.IsNullOrEmpty(resourceName))
            {
                logger?.LogWarning($$"""Error in Virtual Compact Spectrometer data{{" - Cannot find resource with virtualization dataset named: '"}}{{name}}{{"'"}}""");
                return default;
            }

            using (XmlReader reader = XmlReader.Create(assembly.GetManifestResourceStream(resourceName) ?? throw new CompactSpectrographDriverException(logger, $$"""Cannot find virtualization dataset from file: '{{resourceName}}{{"'"}}""")))
            {
                XmlSerializer serializer = new(typeof(SpectrumXY));
                data = serializer?.Deserialize(reader) as ISpectrumXY;
            }
            if (data == null)
            {
                logger?.LogWarning($$"""Error in Virtual Compact Spectrometer data{{" - Empty virtualization dataset from file: '"}}{{resourceName}}{{"'"}}""");
                return default;
            }

            // Runs InMemoryStorage validation and lists every reported error message in the
            // warning.
            if (!InMemoryStorage.ValidateObject(data, out var result))
            {
                logger?.LogWarning($$"""Error in Virtual Compact Spectrometer data{{" - Invalid virtualization dataset from file: '"}}{{resourceName}}{{"'\n"}}{{string.Join("\n", result.Select(x => x.ErrorMessage).ToArray())}}""");
                return default;
            }

            return data;
        }
        catch (CompactSpectrographDriverException) { }
        catch (Exception ex)
        {
            logger?.LogWarning(ex, string.Format("Error in Virtual Compact Spectrometer data - Cannot upload virtualization dataset from file: '{0}' - {1}", name, ex));
        }

        return default;
    }

    /// <summary>
    /// Returns false when data is already loaded, any of the four items is missing, or their
    /// lengths differ; only a full success fills _virtualSource.
    /// </summary>
    private bool UploadVirtualData()
    {
        if (_virtualSource.Any()) //virtual data already uploaded
        {
            return false;
        }

        ISpectrumXY dispersionNm = UploadVirtualDataItem("Instrument_Snapshot_2024-12-03_13-33-08-125", _logger);
        ISpectrumXY darkSpectrum = UploadVirtualDataItem("Averaged-Dark_Snapshot_2024-12-02_13-53-38-886", _logger);
        ISpectrumXY lightSpectrum = UploadVirtualDataItem("Averaged-Light_Snapshot_2024-12-02_13-55-13-357", _logger);
        ISpectrumXY cleanSpectrum = UploadVirtualDataItem("Averaged_Snapshot_2024-12-02_13-55-54-906", _logger);

        if (null == dispersionNm || null == darkSpectrum || null == lightSpectrum || null == cleanSpectrum)
        {
            return false;
        }

        var readWavelength = dispersionNm.Wavelength;
        // The dispersion wavelength axis sets the length that every intensity array must match.
        if (readWavelength.Length != darkSpectrum.Intensity.Length || readWavelength.Length != lightSpectrum.Intensity.Length || readWavelength.Length != cleanSpectrum.Intensity.Length)
        {
            return false;
        }

        _dummyCalibration.Wavelength = readWavelength;
        _lastDark.Wavelength = readWavelength;
        _lastSpectrum.Wavelength = readWavelength;
        _dummyCalibration.Intensity = dispersionNm.Intensity;
        // The loaded dispersion intensity serves as the amplitude correction from here on.
        _dummyCalibration.AmplitudeCorrected = true;

        //virtual device raw dark intensity offset from 0 opt offset
        var floor = darkSpectrum.Intensity.Min();

        _virtualSource.Add(Source.DispersionNm, readWavelength);
        _virtualSource.Add(Source.AmplitudeCorrection, dispersionNm.Intensity);
        _virtualSource.Add(Source.DarkSpectrum, darkSpectrum.Intensity.Select(d => d - floor));
        _virtualSource.Add(Source.LightSpectrum, lightSpectrum.Intensity.Select(l => l - floor));
        _virtualSource.Add(Source.CleanSpectrum, cleanSpectrum.Intensity.Select(c => c - floor));

        return true;
    }

    #region Device full control

    /// <summary>
    /// Always returns true, also when loading fails; the load outcome shows only in IsOffline.
    /// </summary>
    public bool Open(string[] args)
    {
        var alreadyOpen = false;
        // The check-and-set under the lock lets only the first concurrent caller reach the data
        // upload.
        lock (_latestSpectrumLock)
        {
            alreadyOpen = IsOpen;
            if (!alreadyOpen)
            {
                IsOpen = true;
            }
        }

        if (alreadyOpen)
        {
            return true;
        }

        UploadVirtualData();

        // Offline means no resource data, so acquisitions use the computed VirtualAcquisition
        // ramps.
        IsOffline = !_virtualSource.Any();
        return true;
    }

    public Task<bool> OpenAsync(string[] args)
    {
        return Task.FromResult(Open(args));
    }

    /// <summary>
    /// The requested mode is ignored; the result only reports whether resource data was loaded.
    /// </summary>
    public Task<bool> ControlOnlineModeAsync(bool offlineMode)
    {
        return Task.FromResult(!IsOffline);
    }

    public bool Close()
    {
        IsOpen = false;
        return true;
    }

    public Task<bool> CloseAsync()
    {
        return Task.FromResult(Close());
    }

    public bool IsOpen { get; private set; }

    public bool IsSaturated { get; private set; }

    /// <summary>
    ///     False if Local Amplitude Calibration should not be used in any case
    /// </summary>
    public bool UseAmplitudeCorrection { get; set; }

    public float ClientLimitExposure { get; private set; }

    /// <summary>
    /// Accepts 0.01 to 60000; out-of-range values are left unset and return false. The value is
    /// stored before the delay, so cancellation throws but keeps it.
    /// </summary>
    public async Task<bool> SetManualExposureAsync(float exposure, CancellationToken cancellationToken)
    {
        var check = exposure >= 0.01f && exposure <= 60000f;
        if (check)
        {
            ManualExposure = exposure;
        }
        await Task.Delay(10, cancellationToken);
        return check;
    }

    public async Task<bool> SetManualOffsetAsync(float offset, CancellationToken cancellationToken)
    {
        // Accepts -300 to 300; the stored value later shifts data by ManualOffset *
        // DefaultOffsetStepNoise.
        var check = offset >= -300f && offset <= 300f;
        if (check)
        {
            ManualOffset = offset;
        }
        await Task.Delay(10, cancellationToken);
        return check;
    }
    
    public async Task<bool> SetHwAverageAsync(int ave, CancellationToken cancellationToken)
    {
        // Accepts 1 to 10000; the average sets both acquisition delay and noise amplitude.
        var check = ave >= 1 && ave <= 10000;
        if (check)
        {
            HwAverage = ave;
        }
        await Task.Delay(10, cancellationToken);
        return check;
    }

    public async Task<bool> SetShutterAsync(bool open, CancellationToken cancellationToken)
    {
        ShutterOpen = open;

        await Task.Delay(10, cancellationToken);
        return true;
    }

    public async Task<bool> SetLedIndicatorAsync(bool on, CancellationToken cancellationToken)
    {
        LedIndicatorOn = on;
        await Task.Delay(10, cancellationToken);
        
        return true;
    }

    /// <summary>
    /// No range check; any value is stored.
    /// </summary>
    public async Task<bool> SetClientLimitExposureAsync(float limitExposure, CancellationToken cancellationToken)
    {
        ClientLimitExposure = limitExposure;
        await Task.Delay(10, cancellationToken);
        return true;
    }

    public Task<float> FetchTemperatureElectronicsAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(TemperatureElectronics);
    }

    public ISpectrumXY GetActiveDispersionAndAmplitudeCorrection()
    {
        return _dummyCalibration;
    }

    public IReadOnlyDictionary<int, double> GetHotPixelsWavelengths()
    {
        return new Dictionary<int, double>();
    }

    /// <summary>
    /// Returns a Clone taken under the lock, so the caller does not hold the container that later
    /// updates rewrite.
    /// </summary>
    public ISpectrumXY GetDarkSpectrum()
    {
        SpectrumXY ret = null;

        lock (_latestSpectrumLock)
        {
            if (_lastDark != null)
            {
                ret = _lastDark.Clone() as SpectrumXY;
            }
        }
        return ret;
    }
    public ISpectrumXY GetLatestSpectrum()
    {
        SpectrumXY ret = null;
        lock (_latestSpectrumLock)
        {
            if (_lastSpectrum != null)
            {
                ret = _lastSpectrum.Clone() as SpectrumXY;
            }
        }
        return ret;
    }

    /// <summary>
    /// Pipeline: source times exposure minus DefaultOptimalOffset, rounded, plus noise, then the
    /// ManualOffset shift. Example offline with shutter closed, exposure 1, ave 1, offset 64: 1 -
    /// 180 = -179, noise in [-30, 30], then values above -192 gain 192, giving 0 to 43.
    /// </summary>
    private IEnumerable<double> GenerateVirtualRawSpectrum(bool shutterOpen, float exposure, int ave)
    {
        IEnumerable<double> raw;
        // Uses uploaded light or dark data by shutter state and falls back to the computed ramp
        // when absent.
        if (!_virtualSource.TryGetValue(shutterOpen ? Source.LightSpectrum : Source.DarkSpectrum, out raw) || null==raw) //via Upload
        {
            raw = VirtualAcquisition(shutterOpen);
        }

        var transformed = AddWhiteNoise(raw.Select(s => Math.Round(s * exposure - DefaultOptimalOffset)), ave);
        return ApplyVirtualOffset(transformed);
    }

    /// <summary>
    /// With ManualOffset 64 the threshold is -192: a sample of 10 becomes 202, and anything at or
    /// below -192 becomes 0, so output is never negative.
    /// </summary>
    internal IEnumerable<double> ApplyVirtualOffset(IEnumerable<double> measured)
    {
        var offset = -1.0 * ManualOffset * DefaultOffsetStepNoise;

        return measured.Select(d => d > offset ? d - offset : 0);
    }

    /// <summary>
    /// Uniform integer noise in [-h, h] with h = round(30 / sqrt(ave)); ave 100 gives h = 3.
    /// Non-positive ave counts as 1. Output has at most VirtualSensorWidth samples.
    /// </summary>
    internal static IEnumerable<double> AddWhiteNoise(IEnumerable<double> measured, int ave)
    {
        var sqrt = Math.Sqrt(ave > 0 ? ave : 1);
        var halfNoise = (int)Math.Round(DefaultHalfNoise / sqrt);
        var length = VirtualSensorWidth;
        int[] noise = new int[length];
        Random random = new Random();
        for (int i = 0; i < length; i++)
        {
            // Random.Next excludes its upper bound, hence the +1.
            noise[i] = random.Next(-1 * halfNoise, halfNoise + 1);
        }

        return measured.Zip(noise, (d, n) => d + n);
    }

    /// <summary>
    /// With drop the dark becomes all zeros at once. Otherwise it waits exposure * ave ms (exposure
    /// 2, ave 5 gives 10 ms) and uses the current shutter state, which is not forced closed.
    /// </summary>
    public async Task<bool> UpdateDarkSpectrumAsync(bool drop, CancellationToken cancellationToken)
    {
        // Settings are read once up front, so changes during the wait do not affect this
        // acquisition.
        var shutter = ShutterOpen;
        var exposure = ManualExposure;
        var ave = HwAverage;
        var delay = (double)exposure * ave;

        IEnumerable<double> raw = null;
        if (drop)
        {
            raw = new double[VirtualSensorWidth];
        }
        else
        {
            await Task.Delay((int)Math.Ceiling(delay), cancellationToken);
            raw = GenerateVirtualRawSpectrum(shutter, exposure, ave);
        }

        // A dark frame stays uncorrected: no dark subtraction and no amplitude correction.
        return SetSpectrumWithSaturationCheckAndAmplitudeCorrection(applyAmplitudeCorrection: false, applyDark: false,
            container: _lastDark, data: raw, exposure: exposure, ave: ave);
    }

    /// <summary>
    /// Returns a clone of the new spectrum, or null if storing it fails.
    /// </summary>
    public async Task<ISpectrumXY> AcquireSingleSpectrumAsync(CancellationToken cancellationToken)
    {
        var shutter = ShutterOpen;
        var exposure = ManualExposure;
        var ave = HwAverage;
        await Task.Delay((int)Math.Ceiling((double)exposure * ave), cancellationToken);

        var raw = GenerateVirtualRawSpectrum(shutter, exposure, ave);
        if (SetSpectrumWithSaturationCheckAndAmplitudeCorrection(applyAmplitudeCorrection: true, applyDark: true,
            container: _lastSpectrum, data: raw, exposure: exposure, ave: ave))
        {
            return GetLatestSpectrum();
        }

        return null;
    }

    /// <summary>
    /// Returns false for null data. Otherwise it clips to the ADC ceiling, optionally subtracts
    /// _lastDark, and multiplies by the calibration only when both the argument and
    /// UseAmplitudeCorrection are true.
    /// </summary>
    internal bool SetSpectrumWithSaturationCheckAndAmplitudeCorrection(bool applyAmplitudeCorrection, bool applyDark,
        ISpectrumXY container, IEnumerable<double> data, float exposure, int ave)
    {
        var ret = false;
        if (data == null)
        {
            return ret;
        }

        var isSaturated = CctCore.CheckSaturation(_maxIntensityValue, data);
        //Clip the data to maxIntensity if 'saturated'
        if (isSaturated)
        {
            data = data.Select(s => s > _maxIntensityValue ? _maxIntensityValue : s);
        }
        //APPLY LOCAL DARK CORRECTION IF AVAILABLE
        if (applyDark)
        {
            // Zip pairs by index and stops at the shorter sequence, so a dark of different length
            // trims the result.
            data = data.Zip(_lastDark.Intensity, (m, d) => m - d);
        }

        // APPLY LOCAL AMPLITUDE CORRECTION IF AVAILABLE
        var hasAmplitudeCorrection = false;
        if (applyAmplitudeCorrection && UseAmplitudeCorrection) 
        {
            data = data.Zip(_dummyCalibration.Intensity, (x, y) => x * y);
            hasAmplitudeCorrection = true;
        }

        var now = DateTime.UtcNow;
        // The cast applies to whole milliseconds before scaling to microseconds, so
        // sub-millisecond time is dropped.
        var timeUs = (ulong)(now - HardwareStarted).TotalMilliseconds * 1000;

        lock (_latestSpectrumLock)
        {
            IsSaturated = isSaturated;
            // ToArray runs the whole lazy chain here, inside the lock, together with the
            // IsSaturated update.
            ret = SpectrumXY.UpdateSpectrum(container, now, timeUs, exposure, ave, false, hasAmplitudeCorrection, data.ToArray());
        }
        return ret;
    }

    #endregion

    #region interface not supported

    /// <summary>
    /// Members below return fixed values or throw NotSupportedException, since the simulated device
    /// has none of these features.
    /// </summary>
    public string ElectronicsId => string.Empty;
    public string FirmwareVersion => string.Empty;
    public float ManualGain => 2.7f;
    public bool HwTriggerIn => false;
    public bool HwTriggerInAveNoWait => false;
    public bool HwTriggerInSlope => false;
    public float HwTriggerOutDelayMs => 0;
    public int ResolutionAdc => 16;
    public IEnumerable<string> LatestError => s_emptyErrors;
    public bool EthernetConnected => false;

    /// <summary>
    /// Plain auto-properties with no effect on the simulated data.
    /// </summary>
    public ParamSpace ActiveSourceDispersionCorrection { get; set; }
    public ParamSpace ActiveSourceAmplitudeCorrection { get; set; }

    public Task<IInstrumentCorrection> FetchDispersionAndAmplitudeCorrectionAsync(ParamSpace srcDispersion, ParamSpace srcAmp, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public IInstrumentCorrection GetDispersionAndAmplitudeCorrection(ParamSpace srcDispersion, ParamSpace srcAmp)
    {
        throw new NotSupportedException();
    }

    public ISpectrumXY GetBackgroundSpectrum()
    {
        throw new NotSupportedException();
    }

    public IEthernetSettings GetEthernetSettings()
    {
        throw new NotSupportedException();
    }

    public Task<bool> RestoreFactorySettingsAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetEthernetSettingsAsync(IEthernetSettings ethernetConnection, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetInputHwTriggerAsync(bool enabled, bool aveNoWait, bool slopeFallingEdge, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public bool SetLocalAmplitudeCorrection(IInstrumentCorrection local)
    {
        throw new NotSupportedException();
    }

    public bool SetLocalDispersionCorrection(IInstrumentCorrection local)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetManualGainAsync(float gain, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetOutputHwTriggerDelayAsync(float delay, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> UpdateBackgroundSpectrumAsync(bool drop, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> WriteLocalAmplitudeCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> WriteLocalConfigurationAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<bool> WriteLocalDispersionCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    #endregion

    #region IDisposable Support

    /// <summary>
    /// Replaces every array with an empty one and clears loaded data; later calls do nothing
    /// because of _disposedValue.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _dummyCalibration.Wavelength = new double[0];
                _dummyCalibration.Intensity = new double[0];
                _lastDark.Wavelength = new double[0];
                _lastDark.Intensity = new double[0];
                _lastSpectrum.Wavelength = new double[0];
                _lastSpectrum.Intensity = new double[0];
                _virtualSource.Clear();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
