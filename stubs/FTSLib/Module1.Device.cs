// Replacement of the native FTS library (FTSLib), which is not part of this source tree: the
// instrument side. No real instrument is reachable through this replacement; an instrument
// exists only when it is created as a simulated (virtual) one. A simulated instrument builds its
// spectrum from its virtual source (lines or a black body), its interferogram by inverse Fourier
// transform, and reports acquisitions through the callback of each run. The option and instrument
// blocks of indices 0 to 7 always exist (zeroed), also without an instrument.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

internal static unsafe partial class Module1
{
    internal const int MaxInstruments = 8;

    internal const int StitchedChannelIndex = 6;

    internal const int FINISHED = (int)SelteTia.FTSFlag.FINISHED, AcquisitionAlreadyRunning = (int)SelteTia.FTSFlag.AcquisitionAlreadyRunning,
        Cancel = (int)SelteTia.FTSFlag.Cancel;

    private const int OptionsBlockSize = 2896, InstrumentBlockSize = 20168;

    private static readonly IntPtr[] s_optionBlocks = new IntPtr[MaxInstruments];

    private static readonly IntPtr[] s_instrumentBlocks = new IntPtr[MaxInstruments];

    private static readonly SimulatedInstrument[] s_instruments = new SimulatedInstrument[MaxInstruments];

    private static readonly object s_instrumentLock = new object();

    /// <summary>
    /// Settings of one channel of a simulated instrument.
    /// </summary>
    internal class ChannelState
    {
        public float MinWaveNumber;
        public float MaxWaveNumber;
        public uint AverageNum = 1;
        public bool RollingAverage;
        public bool AutoGain = true;
        public ushort SignalOffset;
        public ushort SpectrumSmoothType, SpectrumSmooth1, SpectrumSmooth2;
        public ushort InterferogramSmoothType, InterferogramSmooth1, InterferogramSmooth2;
        public ushort DetectorTemperatureMode;
        public readonly Dictionary<int, IntPtr> Last = new Dictionary<int, IntPtr>();
    }

    /// <summary>
    /// A simulated instrument: model, the name of the model it simulates (which its data carry),
    /// source and the last data of each channel.
    /// </summary>
    internal class SimulatedInstrument
    {
        public ushort Model;
        public string ModelName;
        public ushort Series;
        public string Serial;
        public float MinWaveNumber;
        public float MaxWaveNumber;
        public int ChannelCount;
        public readonly List<double[]> Peaks = new List<double[]>();
        public double BlackBodyTemperature_K;
        public bool WaterAbsorption;
        public IntPtr[] Replay;
        public uint Acquisitions;
        public ushort ResolutionMode, SensitivityMode, OscilloscopeTime, OscilloscopeRate, OscilloscopeTrigger;
        public ChannelState[] Channels;
        public volatile bool Acquiring;
        public volatile bool StopRequested;
        public Thread Worker;
    }

    private static SimulatedInstrument Instrument(ushort index)
    {
        lock (s_instrumentLock)
        {
            return index < MaxInstruments ? s_instruments[index] : null;
        }
    }

    private static ChannelState Channel(ushort index, ushort channel)
    {
        SimulatedInstrument instrument = Instrument(index);
        return null != instrument && channel < instrument.Channels.Length ? instrument.Channels[channel] : null;
    }

    #region Blocks

    public static acquisition_option_t* FTS_GetAcquisitionOptions(ushort specIdx)
    {
        return (acquisition_option_t*)Block(s_optionBlocks, specIdx, OptionsBlockSize);
    }

    public static fts_instrument_t* FTS_GetInstrumentData(ushort specIdx)
    {
        return (fts_instrument_t*)Block(s_instrumentBlocks, specIdx, InstrumentBlockSize);
    }

    private static void* Block(IntPtr[] blocks, ushort index, int size)
    {
        if (index >= MaxInstruments)
        {
            return null;
        }
        lock (s_instrumentLock)
        {
            if (IntPtr.Zero == blocks[index])
            {
                blocks[index] = new IntPtr(calloc(1UL, (ulong)size));
            }
            return (void*)blocks[index];
        }
    }

    /// <summary>
    /// The channel range of the instrument whose options block this is, if it is one.
    /// </summary>
    private static bool TryGetWaveNumberRange(acquisition_option_t* options, ushort channel, out float min, out float max)
    {
        min = 0f;
        max = 0f;
        int index = null == options ? -1 : Array.IndexOf(s_optionBlocks, new IntPtr(options));
        if (index < 0)
        {
            return false;
        }
        ChannelState state = Channel((ushort)index, channel) ?? Channel((ushort)index, 0);
        if (null != state && state.MaxWaveNumber > state.MinWaveNumber)
        {
            min = state.MinWaveNumber;
            max = state.MaxWaveNumber;
            return true;
        }
        return false;
    }

    #endregion

    #region Discovery and virtual instruments

    /// <summary>
    /// A new search for instruments closes the simulated ones and finds none, as no real
    /// instrument is reachable.
    /// </summary>
    public static int FTS_InitializeSpectrometers_ext(SelteTia.ContinuousProcessingMsgCallback progressCb)
    {
        for (ushort i = 0; i < MaxInstruments; i++)
        {
            FTS_CloseSpectrometer(i);
        }
        return GetInstrumentNum();
    }

    public static int FTS_InitializeSpectrometersWithoutAlignment_std()
    {
        return FTS_InitializeSpectrometers_ext(null);
    }

    internal static int GetInstrumentNum()
    {
        lock (s_instrumentLock)
        {
            return s_instruments.Count(i => null != i);
        }
    }

    /// <summary>
    /// Wavelength range [nm] of a model, as the program's model table gives it; 1000-2600 nm
    /// for the OSA203B, OSA203C and unknown models.
    /// </summary>
    private static void ModelRange(ushort model, out double nmLow, out double nmHigh)
    {
        switch ((SelteTia.InstrumentModel)model)
        {
            case SelteTia.InstrumentModel.OSA201: case SelteTia.InstrumentModel.OSA201B: nmLow = 350; nmHigh = 1000; break;
            case SelteTia.InstrumentModel.OSA201C: nmLow = 350; nmHigh = 1100; break;
            case SelteTia.InstrumentModel.OSA202: case SelteTia.InstrumentModel.OSA202C: nmLow = 600; nmHigh = 1700; break;
            case SelteTia.InstrumentModel.OSA203: nmLow = 1000; nmHigh = 2500; break;
            case SelteTia.InstrumentModel.OSA205: case SelteTia.InstrumentModel.OSA205C: case SelteTia.InstrumentModel.Redstone305: nmLow = 1000; nmHigh = 5600; break;
            case SelteTia.InstrumentModel.OSA206: case SelteTia.InstrumentModel.OSA206C: nmLow = 3300; nmHigh = 8000; break;
            case SelteTia.InstrumentModel.OSA207: case SelteTia.InstrumentModel.OSA207C: nmLow = 1000; nmHigh = 12000; break;
            case SelteTia.InstrumentModel.OSA212C: nmLow = 350; nmHigh = 1700; break;
            case SelteTia.InstrumentModel.Redstone302: nmLow = 250; nmHigh = 2500; break;
            default: nmLow = 1000; nmHigh = 2600; break;
        }
    }

    /// <summary>
    /// Creates a simulated instrument of the model at the first free index below 7, the indices
    /// that LibDeviceInterface takes; -1 when all are in use. Of a model or its virtual model (bit
    /// 8 set for a Redstone, the model's code in the upper byte for an OSA20x) it reports the
    /// virtual model where InstrumentModel has one, with the model's range. Redstone models (bit
    /// 13 and a Redstone number) are series 1 with the stitched channel 6, the others series 0
    /// with one channel.
    /// </summary>
    internal static int CreateVirtualInstrument(ushort model)
    {
        lock (s_instrumentLock)
        {
            for (ushort i = 0; i < MaxInstruments - 1; i++)
            {
                if (null != s_instruments[i])
                {
                    continue;
                }
                bool redstone = 0x2002 == (model & ~0x0100) || 0x2005 == (model & ~0x0100);
                ushort baseModel = (ushort)(redstone ? model & ~0x0100 : 0 == (model & 0xFF) ? model >> 8 : model);
                ushort virtualModel = (ushort)(redstone ? baseModel | 0x0100 : baseModel << 8);
                double low, high;
                ModelRange(baseModel, out low, out high);
                SimulatedInstrument instrument = new SimulatedInstrument
                {
                    Model = Enum.IsDefined(typeof(SelteTia.InstrumentModel), (int)virtualModel) ? virtualModel : model,
                    ModelName = ((SelteTia.InstrumentModel)baseModel).ToString(),
                    Series = (ushort)(redstone ? 1 : 0),
                    Serial = string.Format("VIRTUAL{0:D3}", i),
                    MinWaveNumber = (float)(1.0e7 / high),
                    MaxWaveNumber = (float)(1.0e7 / low),
                    ChannelCount = redstone ? 2 : 1,
                    Channels = new ChannelState[StitchedChannelIndex + 1],
                    BlackBodyTemperature_K = 1500.0,
                };
                for (int c = 0; c < instrument.Channels.Length; c++)
                {
                    instrument.Channels[c] = new ChannelState { MinWaveNumber = instrument.MinWaveNumber, MaxWaveNumber = instrument.MaxWaveNumber };
                }
                s_instruments[i] = instrument;
                byte[] serial = Encoding.ASCII.GetBytes(instrument.Serial);
                byte* block = (byte*)FTS_GetInstrumentData(i);
                for (int k = 0; k < serial.Length; k++)
                {
                    block[k] = serial[k];
                }
                LogMessage(SUCCESS, "opened the simulated instrument " + instrument.Serial + " at index " + i);
                return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// The source of a simulated instrument as lines: centre [nm], FWHM [nm] and amplitude.
    /// </summary>
    internal static int ConfigureVirtualSource(ushort index, double[] centre_nm, double[] fwhm_nm, double[] amplitude, int count)
    {
        SimulatedInstrument instrument = Instrument(index);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        if (count < 0 || count > centre_nm.Length || count > fwhm_nm.Length || count > amplitude.Length)
        {
            return ParameterError;
        }
        lock (instrument)
        {
            instrument.Peaks.Clear();
            for (int i = 0; i < count; i++)
            {
                instrument.Peaks.Add(new[] { centre_nm[i], fwhm_nm[i], amplitude[i] });
            }
            instrument.BlackBodyTemperature_K = 0.0;
            instrument.Replay = null;
        }
        return SUCCESS;
    }

    /// <summary>
    /// Sources of simulated Redstone instruments: 0 laser 1532.8323 nm, 1 SLD 1550 nm (40 nm
    /// wide), 2 laser 4600 nm, 3 black body of 1500 K, 4 the black body behind water vapour
    /// absorption, 5 laser 632.9918 nm.
    /// </summary>
    public static int FTS_SetupVirtualRedstoneSource(ushort specIdx, ushort sourceCode)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        switch (sourceCode)
        {
            case 0: return ConfigureVirtualSource(specIdx, new[] { 1532.8323 }, new[] { 0.0005 }, new[] { 1.0 }, 1);
            case 1: return ConfigureVirtualSource(specIdx, new[] { 1550.0 }, new[] { 40.0 }, new[] { 0.01 }, 1);
            case 2: return ConfigureVirtualSource(specIdx, new[] { 4600.0 }, new[] { 0.002 }, new[] { 1.0 }, 1);
            case 5: return ConfigureVirtualSource(specIdx, new[] { 632.9918 }, new[] { 0.0001 }, new[] { 1.0 }, 1);
            case 3:
            case 4:
                lock (instrument)
                {
                    instrument.Peaks.Clear();
                    instrument.Replay = null;
                    instrument.BlackBodyTemperature_K = 1500.0;
                    instrument.WaterAbsorption = 4 == sourceCode;
                }
                return SUCCESS;
            default:
                return ParameterError;
        }
    }

    /// <summary>
    /// The spectra of the (raw) interferograms of a file become the sources of the simulated
    /// instrument, which so replays the file's interferograms in turn, one an acquisition.
    /// </summary>
    public static int FTS_SetupVirtualRedstoneSourceFromSPF2(ushort specIdx, sbyte* ansiPath)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        string path = null == ansiPath ? null : new string(ansiPath);
        IntPtr[] replay = new IntPtr[Math.Max(1, CountSpectra(path))];
        for (uint n = 0; n < replay.Length; n++)
        {
            spectrum_t* spectrum = (spectrum_t*)calloc(1UL, (ulong)sizeof(spectrum_t));
            InitializeSpectrumHeader(spectrum);
            int rc = ReadSpectrum(spectrum, path, n);
            if (SUCCESS == rc)
            {
                rc = FTS_CalculateSpectrum_ext(spectrum, spectrum, null, null, 0L);
            }
            if (SUCCESS != rc)
            {
                FreeSpectrumArrays(spectrum);
                free(spectrum);
                return rc;
            }
            replay[n] = new IntPtr(spectrum);
        }
        lock (instrument)
        {
            instrument.Peaks.Clear();
            instrument.BlackBodyTemperature_K = 0.0;
            instrument.Replay = replay;
            instrument.Acquisitions = 0;
        }
        return SUCCESS;
    }

    #endregion

    #region Simulation

    /// <summary>
    /// The source spectrum on the wavenumber grid of the channel: Gaussian lines, no narrower
    /// than the resolution [cm-1], Planck's law (with optional water lines) or the replayed
    /// spectrum, plus a small noise floor.
    /// </summary>
    private static double[] SourceSpectrum(SimulatedInstrument instrument, double[] sigma, double resolution, Random random)
    {
        double[] y = new double[sigma.Length];
        lock (instrument)
        {
            for (int i = 0; i < sigma.Length; i++)
            {
                double nm = 1.0e7 / sigma[i];
                double value = 0.0;
                foreach (double[] peak in instrument.Peaks)
                {
                    double width = Math.Max(peak[1], nm * nm * resolution / 1.0e7);
                    double d = (nm - peak[0]) / (width / 2.3548200450309493);
                    value += peak[2] * Math.Exp(-0.5 * d * d);
                }
                if (instrument.BlackBodyTemperature_K > 0.0)
                {
                    // Planck's law per wavenumber, scaled to 1 at its maximum in wavenumbers.
                    double x = 1.4387769 * sigma[i] / instrument.BlackBodyTemperature_K;
                    double peakX = 2.821439;
                    value += Math.Pow(x / peakX, 3.0) * (Math.Exp(peakX) - 1.0) / (Math.Exp(x) - 1.0) * 0.01;
                    if (instrument.WaterAbsorption)
                    {
                        foreach (double line in new[] { 3657.05, 3755.93, 5331.0, 7249.8, 1594.75 })
                        {
                            double d = (sigma[i] - line) / 25.0;
                            value *= 1.0 - 0.6 * Math.Exp(-0.5 * d * d);
                        }
                    }
                }
                if (null != instrument.Replay)
                {
                    spectrum_t* replay = (spectrum_t*)instrument.Replay[instrument.Acquisitions % instrument.Replay.Length];
                    value += GetValueAtIndex(replay, GetIndexAtX(replay, sigma[i]));
                }
                y[i] = value + 1.0e-6 * random.NextDouble();
            }
        }
        return y;
    }

    private static spectrum_t* NewBlock(uint length)
    {
        spectrum_t* spec = (spectrum_t*)calloc(1UL, (ulong)sizeof(spectrum_t));
        InitializeSpectrumHeader(spec);
        Reallocate(spec, length, false, false);
        return spec;
    }

    private static void Store(ChannelState channel, int kind, spectrum_t* spec)
    {
        lock (channel)
        {
            IntPtr old;
            if (channel.Last.TryGetValue(kind, out old))
            {
                FreeSpectrumArrays((spectrum_t*)old);
                free((void*)old);
            }
            channel.Last[kind] = new IntPtr(spec);
        }
    }

    /// <summary>
    /// One acquisition of one channel at the resolution of the resolution mode (0.5 cm-1 in mode
    /// 0, halved in each higher mode; lines no narrower than the step of at most 2^20 points):
    /// spectrum, interferogram by inverse transform, raw data.
    /// </summary>
    private static void Acquire(ushort index, ushort channelIndex, SimulatedInstrument instrument, Random random)
    {
        ChannelState channel = instrument.Channels[channelIndex];
        double low = Math.Max(instrument.MinWaveNumber, Math.Min(channel.MinWaveNumber, channel.MaxWaveNumber));
        double high = Math.Min(instrument.MaxWaveNumber, Math.Max(channel.MinWaveNumber, channel.MaxWaveNumber));
        if (!(high > low))
        {
            low = instrument.MinWaveNumber;
            high = instrument.MaxWaveNumber;
        }
        double resolution = 0.5 / (1 << instrument.ResolutionMode);
        int points = (int)Math.Min(1 << 20, Math.Max(64, Math.Ceiling((high - low) / resolution) + 1));
        double step = (high - low) / (points - 1);
        double[] sigma = Enumerable.Range(0, points).Select(i => low + i * step).ToArray();
        double[] y = SourceSpectrum(instrument, sigma, Math.Max(resolution, step), random);
        if (channel.SpectrumSmoothType > 0)
        {
            y = Smooth(y, channel.SpectrumSmoothType, channel.SpectrumSmooth1, channel.SpectrumSmooth2) ?? y;
        }
        DateTime now = DateTime.Now;
        spectrum_t* spectrum = NewBlock((uint)points);
        SetData(spectrum, null, y, low, high, null);
        spectrum->type = SPEC_EMISSION;
        spectrum->xAxisUnit = X_UNIT_CM_1;
        spectrum->yAxisUnit = Y_UNIT_MW_NORM;
        spectrum->x_minWnr = (float)low;
        spectrum->x_maxWnr = (float)high;
        spectrum->resolution = (float)resolution;
        spectrum->channelIndex = channelIndex;
        spectrum->series = instrument.Series;
        spectrum->instrument_model = instrument.Model;
        spectrum->averageNum = channel.AverageNum;
        spectrum->interferogramAverageNum = channel.AverageNum;
        spectrum->adcBits = 16;
        spectrum->referenceWavelength_nm_vac = 632.9918;
        spectrum->interferogramProperty = 0;
        spectrum->resolutionMode = instrument.ResolutionMode;
        spectrum->sensitivityMode = instrument.SensitivityMode;
        SelteTia.SpectrumStruct.SetText(spectrum->interferometerSerial, 32, instrument.Serial);
        SelteTia.SpectrumStruct.SetText(spectrum->instr_model_str, 24, instrument.ModelName);
        spectrum->date = (uint)(now.Year * 10000 + now.Month * 100 + now.Day);
        spectrum->time = (uint)now.TimeOfDay.TotalMilliseconds;
        spectrum->gmtTime = (uint)now.ToUniversalTime().TimeOfDay.TotalMilliseconds;
        spectrum_t* interferogram = NewBlock(1);
        FTS_CalculateInterferogram(spectrum, interferogram, 0f, 0f, 0f);
        spectrum_t* raw = NewBlock(1);
        CopySpectrum(raw, interferogram);
        raw->type = SPEC_RAW_INTERFEROGRAM;
        spectrum_t* rawSpectrum = NewBlock(1);
        CopySpectrum(rawSpectrum, spectrum);
        rawSpectrum->type = 13;
        spectrum_t* oscilloscope = NewBlock(1);
        CopySpectrum(oscilloscope, raw);
        oscilloscope->type = 11;
        Store(channel, (int)SelteTia.AcquisitionUpdateFlag.RawInterferogram, raw);
        Store(channel, (int)SelteTia.AcquisitionUpdateFlag.Interferogram, interferogram);
        Store(channel, (int)SelteTia.AcquisitionUpdateFlag.Spectrum, spectrum);
        Store(channel, (int)SelteTia.AcquisitionUpdateFlag.RawSpectrum, rawSpectrum);
        Store(channel, (int)SelteTia.AcquisitionUpdateFlag.OscilloscopeSampling, oscilloscope);
    }

    /// <summary>
    /// Runs count acquisitions (0: until stopped) of every channel on a worker thread and calls
    /// the callback with interferogram and spectrum updates per channel (raw interferogram first
    /// for a Redstone instrument) and the stitched spectrum for a Redstone instrument; the last
    /// spectrum update of each acquisition carries FINISHED. When the run ends, it reports
    /// AcquisitionStopped with FINISHED, or with Cancel when it was stopped.
    /// </summary>
    internal static int StartAcquisition(ushort index, uint count, SelteTia.ContinuousProcessingCallback callback, bool oscilloscopeOnly)
    {
        SimulatedInstrument instrument = Instrument(index);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        lock (instrument)
        {
            if (instrument.Acquiring)
            {
                return AcquisitionAlreadyRunning;
            }
            instrument.Acquiring = true;
            instrument.StopRequested = false;
        }
        Thread worker = new Thread(() =>
        {
            Random random = new Random(index);
            DateTime start = DateTime.Now;
            try
            {
                for (uint n = 0; (0 == count || n < count) && !instrument.StopRequested; n++)
                {
                    for (ushort c = 0; c < instrument.ChannelCount && !instrument.StopRequested; c++)
                    {
                        Acquire(index, c, instrument, random);
                        uint elapsed = (uint)(DateTime.Now - start).TotalMilliseconds;
                        if (oscilloscopeOnly)
                        {
                            callback?.Invoke(index, c, (uint)SelteTia.AcquisitionUpdateFlag.OscilloscopeSampling, SUCCESS, 0);
                            continue;
                        }
                        if (1 == instrument.Series)
                        {
                            callback?.Invoke(index, c, (uint)SelteTia.AcquisitionUpdateFlag.RawInterferogram, SUCCESS, 0);
                        }
                        callback?.Invoke(index, c, (uint)SelteTia.AcquisitionUpdateFlag.Interferogram, SUCCESS, 0);
                        callback?.Invoke(index, c, (uint)SelteTia.AcquisitionUpdateFlag.Spectrum, (uint)(1 != instrument.Series && c + 1 == instrument.ChannelCount ? FINISHED : SUCCESS), 0);
                    }
                    if (1 == instrument.Series && !oscilloscopeOnly && !instrument.StopRequested)
                    {
                        Stitch(instrument);
                        callback?.Invoke(index, StitchedChannelIndex, (uint)SelteTia.AcquisitionUpdateFlag.Spectrum, FINISHED, 0);
                    }
                    instrument.Acquisitions++;
                    Thread.Sleep(50);
                }
            }
            finally
            {
                callback?.Invoke(index, 0, (uint)SelteTia.AcquisitionUpdateFlag.AcquisitionStopped, (uint)(instrument.StopRequested ? Cancel : FINISHED), 0);
                instrument.Acquiring = false;
            }
        });
        worker.IsBackground = true;
        instrument.Worker = worker;
        worker.Start();
        return SUCCESS;
    }

    private static void Stitch(SimulatedInstrument instrument)
    {
        spectrum_t* result = NewBlock(1);
        IntPtr first, second;
        lock (instrument.Channels[0])
        {
            instrument.Channels[0].Last.TryGetValue((int)SelteTia.AcquisitionUpdateFlag.Spectrum, out first);
        }
        lock (instrument.Channels[1])
        {
            instrument.Channels[1].Last.TryGetValue((int)SelteTia.AcquisitionUpdateFlag.Spectrum, out second);
        }
        if (IntPtr.Zero == first || IntPtr.Zero == second || SUCCESS != FTS_StitchSpectra(result, (spectrum_t*)first, (spectrum_t*)second, STITCH_OPTION.STITCH_RAMP))
        {
            FreeSpectrumArrays(result);
            free(result);
            return;
        }
        result->channelIndex = StitchedChannelIndex;
        Store(instrument.Channels[StitchedChannelIndex], (int)SelteTia.AcquisitionUpdateFlag.Spectrum, result);
    }

    public static int FTS_StopContinuousAcquisition(ushort specIdx)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        instrument.StopRequested = true;
        // The run has ended when the call returns, as on an instrument; a stop from the run's own
        // callbacks cannot wait for it.
        while (instrument.Acquiring && Thread.CurrentThread != instrument.Worker)
        {
            Thread.Sleep(5);
        }
        return SUCCESS;
    }

    public static bool FTS_IsAcquiring(ushort specIdx)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        return null != instrument && instrument.Acquiring;
    }

    public static int FTS_StopOnGUIClose()
    {
        for (ushort i = 0; i < MaxInstruments; i++)
        {
            FTS_StopContinuousAcquisition(i);
        }
        return SUCCESS;
    }

    /// <summary>
    /// Nothing to clear: each acquisition run keeps its own callback until it ends.
    /// </summary>
    public static int FTS_ClearCallbacks()
    {
        return SUCCESS;
    }

    /// <summary>
    /// Stops the simulated instrument and frees its index and detector records, so a later
    /// virtual instrument can take them.
    /// </summary>
    public static int FTS_CloseSpectrometer(ushort specIdx)
    {
        if (null == Instrument(specIdx))
        {
            return LogMessage(SpectrometerNotFound, "no instrument to close at index " + specIdx);
        }
        int result = FTS_StopContinuousAcquisition(specIdx);
        lock (s_instrumentLock)
        {
            s_instruments[specIdx] = null;
        }
        lock (s_detectors)
        {
            foreach (var key in s_detectors.Keys.Where(k => k.Key == s_instrumentBlocks[specIdx]).ToList())
            {
                s_detectors.Remove(key);
            }
        }
        return LogMessage(result, "closed the instrument at index " + specIdx);
    }

    #endregion

    #region Last data

    private static spectrum_t* Last(ushort specIdx, ushort ch, int kind)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return null;
        }
        lock (channel)
        {
            IntPtr data;
            return channel.Last.TryGetValue(kind, out data) ? (spectrum_t*)data : null;
        }
    }

    private static int CopyLast(ushort specIdx, ushort ch, int kind, spectrum_t* spec)
    {
        if (null == Instrument(specIdx))
        {
            return SpectrometerNotFound;
        }
        if (null == spec)
        {
            return ParameterError;
        }
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return ParameterError;
        }
        lock (channel)
        {
            spectrum_t* last = Last(specIdx, ch, kind);
            if (null == last)
            {
                return NoData;
            }
            CopySpectrum(spec, last);
            return SUCCESS;
        }
    }

    private static int ClearLast(ushort specIdx, ushort ch, int kind)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return SpectrometerNotFound;
        }
        lock (channel)
        {
            IntPtr data;
            if (channel.Last.TryGetValue(kind, out data))
            {
                FreeSpectrumArrays((spectrum_t*)data);
                free((void*)data);
                channel.Last.Remove(kind);
            }
        }
        return SUCCESS;
    }

    /// <summary>
    /// The reserved argument is ignored. Each getter copies the data that the last simulated
    /// acquisition stored for the channel, and returns NoData until a run has stored some.
    /// </summary>
    public static int FTS_GetLastInterferogram_ext(ushort specIdx, ushort ch, spectrum_t* spec, long reserved) { return CopyLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Interferogram, spec); }
    public static int FTS_GetLastSpectrum_ext(ushort specIdx, ushort ch, spectrum_t* spec, long reserved) { return CopyLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Spectrum, spec); }
    public static int FTS_GetLastRawInterferogram(ushort specIdx, ushort ch, spectrum_t* spec, long reserved) { return CopyLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawInterferogram, spec); }
    public static int FTS_GetLastRawSpectrum(ushort specIdx, ushort ch, spectrum_t* spec, long reserved) { return CopyLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawSpectrum, spec); }
    public static int FTS_GetLastOscilloscopeSampling(ushort specIdx, ushort ch, spectrum_t* spec, long reserved) { return CopyLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.OscilloscopeSampling, spec); }
    public static int FTS_ClearLastInterferogram_ext(ushort specIdx, ushort ch) { return ClearLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Interferogram); }
    public static int FTS_ClearLastSpectrum_ext(ushort specIdx, ushort ch) { return ClearLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Spectrum); }
    public static int FTS_ClearLastRawInterferogram(ushort specIdx, ushort ch) { return ClearLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawInterferogram); }
    public static int FTS_ClearLastRawSpectrum(ushort specIdx, ushort ch) { return ClearLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawSpectrum); }
    public static int FTS_ClearLastOscilloscopeSampling(ushort specIdx, ushort ch) { return ClearLast(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.OscilloscopeSampling); }

    internal static uint LastLength(ushort specIdx, ushort ch, int kind)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return 0;
        }
        lock (channel)
        {
            spectrum_t* last = Last(specIdx, ch, kind);
            return null == last ? 0u : last->length;
        }
    }

    /// <summary>
    /// Peak-to-peak signal and its index in the last data of the kind, or 0 without data.
    /// </summary>
    private static double PeakToPeak(ushort specIdx, ushort ch, int kind, bool position)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return 0.0;
        }
        lock (channel)
        {
            spectrum_t* last = Last(specIdx, ch, kind);
            if (null == last || 0 == last->length)
            {
                return 0.0;
            }
            double[] y = GetY(last);
            return position ? ZeroPathIndex(y) : y.Max() - y.Min();
        }
    }

    /// <summary>
    /// A signal is saturated when it reaches the full scale of the 16-bit converter.
    /// </summary>
    private static bool IsSaturated(ushort specIdx, ushort ch, int kind)
    {
        return PeakToPeak(specIdx, ch, kind, false) >= 65535.0;
    }

    /// <summary>
    /// Broadband: the last spectrum is above half its maximum over more than 1 % of its points.
    /// </summary>
    private static bool IsBroadband(ushort specIdx, ushort ch)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return false;
        }
        lock (channel)
        {
            spectrum_t* last = Last(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Spectrum);
            if (null == last || 0 == last->length)
            {
                return false;
            }
            double[] y = GetY(last);
            double max = y.Max();
            return y.Count(v => v > max / 2) > 0.01 * y.Length;
        }
    }

    /// <summary>
    /// Saturation is judged only from the peak-to-peak span of the stored simulated data against
    /// 65535. The library takes the property from the instrument's acquisition.
    /// </summary>
    public static bool FTS_GetLastInterferogramProperty_IsSaturated_ext(ushort specIdx, ushort ch) { return IsSaturated(specIdx, ch, 1); }
    public static bool FTS_GetLastRawInterferogramProperty_IsSaturated(ushort specIdx, ushort ch) { return IsSaturated(specIdx, ch, 4); }
    public static bool FTS_GetLastOscilloscopeSamplingProperty_IsSaturated(ushort specIdx, ushort ch) { return IsSaturated(specIdx, ch, 6); }
    /// <summary>
    /// The raw interferogram counts as settled as soon as one has been stored for the channel, with
    /// no check of the signal itself.
    /// </summary>
    public static bool FTS_GetLastRawInterferogramProperty_IsSettled(ushort specIdx, ushort ch) { return null != Last(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawInterferogram); }
    public static bool FTS_GetLastInterferogramProperty_IsBroadBand_ext(ushort specIdx, ushort ch) { return IsBroadband(specIdx, ch); }
    public static bool FTS_GetLastInterferogramProperty_IsMonochromatic_ext(ushort specIdx, ushort ch) { return null != Last(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.Spectrum) && !IsBroadband(specIdx, ch); }
    public static double FTS_GetLastInterferogramProperty_MaxPeakToPeakSignal_ext(ushort specIdx, ushort ch) { return PeakToPeak(specIdx, ch, 1, false); }
    public static double FTS_GetLastInterferogramProperty_MaxPeakToPeakPosition_ext(ushort specIdx, ushort ch) { return PeakToPeak(specIdx, ch, 1, true); }
    public static double FTS_GetLastRawInterferogramProperty_MaxPeakToPeakSignal(ushort specIdx, ushort ch) { return PeakToPeak(specIdx, ch, 4, false); }
    public static double FTS_GetLastRawInterferogramProperty_MaxPeakToPeakPosition(ushort specIdx, ushort ch) { return PeakToPeak(specIdx, ch, 4, true); }

    /// <summary>
    /// Contrast of the last raw interferogram: (max - min) / (max + min).
    /// </summary>
    public static double FTS_GetLastRawInterferogramProperty_InterferogramContrast(ushort specIdx, ushort ch)
    {
        spectrum_t* last = Last(specIdx, ch, (int)SelteTia.AcquisitionUpdateFlag.RawInterferogram);
        if (null == last || 0 == last->length)
        {
            return 0.0;
        }
        double[] y = GetY(last);
        double max = y.Max(), min = y.Min();
        return max + min != 0.0 ? Math.Abs((max - min) / (max + min)) : 1.0;
    }

    #endregion

    #region Instrument properties and options

    /// <summary>
    /// The status comes only from whether a simulated instrument exists at the index, with no
    /// connection checked. The library reports the state of its link to a real instrument.
    /// </summary>
    public static uint FTS_GetInstrumentProperty_CommunicationStatus(ushort specIdx) { return null == Instrument(specIdx) ? (uint)CommunicationNotOpened : (uint)SUCCESS; }
    /// <summary>
    /// The status is fixed at 0 for every index, with or without an instrument. The library reports
    /// the instrument's own state here.
    /// </summary>
    public static uint FTS_GetInstrumentProperty_InstrumentStatus(ushort specIdx) { return 0; }
    public static uint FTS_GetInstrumentProperty_DetailedInstrumentStatus(ushort specIdx) { return 0; }
    public static ushort FTS_GetInstrumentProperty_Model(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? (ushort)0 : i.Model; }
    public static ushort FTS_GetInstrumentProperty_Series(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? (ushort)2 : i.Series; }
    /// <summary>
    /// The reference wavelength, samples per reference, temperature, pressure and humidity below
    /// are fixed numbers for any simulated instrument, and 0 without one. The library reads these
    /// values from the instrument.
    /// </summary>
    public static double FTS_GetInstrumentProperty_ReferenceWavelength(ushort specIdx) { return null == Instrument(specIdx) ? 0.0 : 632.9918; }
    public static float FTS_GetInstrumentProperty_SamplesPerReference(ushort specIdx) { return null == Instrument(specIdx) ? 0f : 2f; }
    public static float FTS_GetInstrumentProperty_Temperature(ushort specIdx) { return null == Instrument(specIdx) ? 0f : 20f; }
    public static float FTS_GetInstrumentProperty_AtmosphericPressure(ushort specIdx) { return null == Instrument(specIdx) ? 0f : 1013.25f; }
    public static float FTS_GetInstrumentProperty_RelativeHumidity(ushort specIdx) { return null == Instrument(specIdx) ? 0f : 40f; }
    /// <summary>
    /// The sensor, aiming-beam and detector temperature control queries below answer false for
    /// every index without asking an instrument, where the library asks the instrument.
    /// </summary>
    public static bool FTS_GetInstrumentProperty_HasPressureSensor(ushort specIdx) { return false; }
    public static bool FTS_GetInstrumentProperty_HasTemperatureSensor(ushort specIdx) { return false; }
    public static bool FTS_GetInstrumentProperty_HasHumiditySensor(ushort specIdx) { return false; }
    public static bool FTS_GetInstrumentProperty_HasBlockingAimingBeam(ushort specIdx) { return false; }
    public static bool FTS_GetInstrumentProperty_IsBlockingAimingBeamOn(ushort specIdx) { return false; }
    public static bool FTS_GetInstrumentProperty_HasDetectorTemperatureControl_ext(ushort specIdx, ushort ch) { return false; }
    /// <summary>
    /// There is no power calibration here: the count, power and wavenumber are 0 for every channel
    /// and index. The library returns the calibration stored for the instrument's detector.
    /// </summary>
    public static uint FTS_GetInstrumentProperty_CalibrationCoefficients_ext(ushort specIdx, ushort ch) { return 0; }
    public static double FTS_GetInstrumentProperty_CalibrationPower_ext(ushort specIdx, ushort ch, uint index) { return 0.0; }
    public static double FTS_GetInstrumentProperty_CalibrationWavenumber_ext(ushort specIdx, ushort ch, uint index) { return 0.0; }
    /// <summary>
    /// Every existing channel reports detector type 0, and a missing channel or instrument reports
    /// 65535. The library reports the type of the fitted detector.
    /// </summary>
    public static int FTS_GetInstrumentProperty_DetectorType_std(ushort specIdx, ushort ch) { return null == Channel(specIdx, ch) ? 65535 : 0; }
    /// <summary>
    /// The channel argument is ignored: every channel, including the stitched one, reports the
    /// instrument's whole range. The library gives each detector's own range.
    /// </summary>
    public static float FTS_GetInstrumentProperty_MinWavenumber_ext_std(ushort specIdx, ushort ch) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0f : i.MinWaveNumber; }
    public static float FTS_GetInstrumentProperty_MaxWavenumber_ext_std(ushort specIdx, ushort ch) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0f : i.MaxWaveNumber; }
    public static int FTS_GetStitchedChannelIndex() { return StitchedChannelIndex; }
    internal static int ChannelCount(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.ChannelCount; }
    internal static string Serial(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? string.Empty : i.Serial; }

    private static int SetChannel(ushort specIdx, ushort ch, Action<ChannelState> set)
    {
        ChannelState channel = Channel(specIdx, ch);
        if (null == channel)
        {
            return null == Instrument(specIdx) ? SpectrometerNotFound : ParameterError;
        }
        set(channel);
        return SUCCESS;
    }

    internal static ChannelState GetChannel(ushort specIdx, ushort ch) { return Channel(specIdx, ch); }

    public static float FTS_GetAcquisitionOption_MinWaveNr_ext(ushort specIdx, ushort ch) { ChannelState c = Channel(specIdx, ch); return null == c ? 0f : c.MinWaveNumber; }
    public static float FTS_GetAcquisitionOption_MaxWaveNr_ext(ushort specIdx, ushort ch) { ChannelState c = Channel(specIdx, ch); return null == c ? 0f : c.MaxWaveNumber; }
    public static int FTS_SetAcquisitionOption_MinWaveNr_ext(ushort specIdx, ushort ch, float value) { return SetChannel(specIdx, ch, c => c.MinWaveNumber = value); }
    public static int FTS_SetAcquisitionOption_MaxWaveNr_ext(ushort specIdx, ushort ch, float value) { return SetChannel(specIdx, ch, c => c.MaxWaveNumber = value); }
    /// <summary>
    /// The auto-gain, rolling-average, signal-offset and interferogram-smoothing settings below are
    /// stored but not used by the simulated acquisition. Only the range, the averaging count (as a
    /// number written into the data) and the spectrum smoothing reach the data.
    /// </summary>
    public static int FTS_SetAcquisitionOption_AutoGain_ext(ushort specIdx, ushort ch, bool value) { return SetChannel(specIdx, ch, c => c.AutoGain = value); }
    public static int FTS_SetAcquisitionOption_AverageSpectrum_ext(ushort specIdx, ushort ch, uint value) { return 0 == value ? ParameterError : SetChannel(specIdx, ch, c => c.AverageNum = value); }
    public static int FTS_SetAcquisitionOption_RollingAverage_ext(ushort specIdx, ushort ch, bool value) { return SetChannel(specIdx, ch, c => c.RollingAverage = value); }
    public static int FTS_SetAcquisitionOption_SignalOffset(ushort specIdx, ushort ch, ushort value) { return SetChannel(specIdx, ch, c => c.SignalOffset = value); }

    public static int FTS_SetAcquisitionOption_SpectrumSmoothing_ext(ushort specIdx, ushort ch, ushort type, ushort param1, ushort param2)
    {
        return type > 5 ? ParameterError : SetChannel(specIdx, ch, c => { c.SpectrumSmoothType = type; c.SpectrumSmooth1 = param1; c.SpectrumSmooth2 = param2; });
    }

    public static int FTS_SetAcquisitionOption_InterferogramSmoothing_ext(ushort specIdx, ushort ch, ushort type, ushort param1, ushort param2)
    {
        return type > 5 ? ParameterError : SetChannel(specIdx, ch, c => { c.InterferogramSmoothType = type; c.InterferogramSmooth1 = param1; c.InterferogramSmooth2 = param2; });
    }

    public static int FTS_SetAcquisitionOptions_Default_ext(ushort specIdx, ushort ch)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        return null == instrument ? SpectrometerNotFound : SetChannel(specIdx, ch, c =>
        {
            c.MinWaveNumber = instrument.MinWaveNumber;
            c.MaxWaveNumber = instrument.MaxWaveNumber;
            c.AverageNum = 1;
            c.RollingAverage = false;
            c.AutoGain = true;
            c.SpectrumSmoothType = 0;
            c.InterferogramSmoothType = 0;
        });
    }

    private static int SetInstrument(ushort specIdx, Action<SimulatedInstrument> set)
    {
        SimulatedInstrument instrument = Instrument(specIdx);
        if (null == instrument)
        {
            return SpectrometerNotFound;
        }
        set(instrument);
        return SUCCESS;
    }

    public static int FTS_SetResolutionMode(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => i.ResolutionMode = mode); }
    /// <summary>
    /// The sensitivity mode and the three oscilloscope settings below are only stored and read
    /// back. Of all these modes, only the resolution mode changes the simulated data, by halving
    /// the resolution in each higher mode.
    /// </summary>
    public static int FTS_SetSensitivityMode(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => i.SensitivityMode = mode); }
    public static int FTS_SetOscilloscopeAcquisitionTime_std(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => i.OscilloscopeTime = mode); }
    public static int FTS_SetOscilloscopeSampleRate_std(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => i.OscilloscopeRate = mode); }
    public static int FTS_SetOscilloscopeTriggerType_std(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => i.OscilloscopeTrigger = mode); }
    /// <summary>
    /// One temperature mode is set on all channels of the instrument and nothing else changes. The
    /// library passes the mode to the instrument's detector temperature control.
    /// </summary>
    public static int FTS_SetDetectorTemperatureMode(ushort specIdx, ushort mode) { return SetInstrument(specIdx, i => { foreach (ChannelState c in i.Channels) { c.DetectorTemperatureMode = mode; } }); }
    public static int FTS_GetAcquisitionOption_ResolutionMode(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.ResolutionMode; }
    public static int FTS_GetAcquisitionOption_SensitivityMode(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.SensitivityMode; }
    public static int FTS_GetAcquisitionOption_OscilloscopeAcquisitionTime(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.OscilloscopeTime; }
    public static int FTS_GetAcquisitionOption_OscilloscopeSampleRate(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.OscilloscopeRate; }
    public static int FTS_GetAcquisitionOption_OscilloscopeTriggerType(ushort specIdx) { SimulatedInstrument i = Instrument(specIdx); return null == i ? 0 : i.OscilloscopeTrigger; }
    public static int FTS_GetAcquisitionOption_DetectorTemperatureMode_ext(ushort specIdx, ushort ch) { ChannelState c = Channel(specIdx, ch); return null == c ? 0 : c.DetectorTemperatureMode; }

    /// <summary>
    /// Hardware functions that a simulated instrument does not have.
    /// </summary>
    private static int NoHardware(ushort specIdx)
    {
        // An existing simulated instrument gets NotImplemented and a log line instead of any
        // hardware action. The library acts on the instrument.
        return LogMessage(null == Instrument(specIdx) ? SpectrometerNotFound : NotImplemented, "instrument " + specIdx + " has no such hardware function");
    }

    public static int FTS_ForceGainCalibration(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_PowerDownSpectrometer(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_ReadPowerCalibrationFromOSA(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_ReadWavelengthCalibrationFromOSA(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_RebootInstrument(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_RunPiezoAlgorithm(ushort specIdx, ushort ch) { return NoHardware(specIdx); }
    public static int FTS_SetPiezoAlignment(ushort specIdx, uint xVoltage, uint yVoltage) { return NoHardware(specIdx); }
    public static int FTS_TurnOnAlignmentMode(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_TurnOffAlignmentMode(ushort specIdx) { return NoHardware(specIdx); }
    public static int FTS_StartMotor(ushort specIdx, bool value) { return NoHardware(specIdx); }
    /// <summary>
    /// There is no motor: running means only that a simulated acquisition run is under way, and
    /// FTS_StartMotor above does not start one.
    /// </summary>
    public static bool FTS_MotorRunning(ushort specIdx) { return FTS_IsAcquiring(specIdx); }
    /// <summary>
    /// Opening connects to nothing. It succeeds exactly when a simulated instrument was created at
    /// the index, and fails otherwise.
    /// </summary>
    public static int FTS_OpenSpectrometer_std(ushort specIdx) { return null == Instrument(specIdx) ? SpectrometerNotFound : SUCCESS; }
    /// <summary>
    /// Attenuation filters are reported as absent, inactive and not automatic on every channel, and
    /// setting one returns NotImplemented. The library reports the filter of the instrument.
    /// </summary>
    public static int FTS_GetAttenuationFilterStatus_std(ushort specIdx, ushort ch) { return 0; }
    public static bool FTS_GetDetectorProperty_AttenuationFilterActive_std(ushort specIdx, ushort ch) { return false; }
    public static bool FTS_GetDetectorProperty_AttenuationFilterAutomatic_std(ushort specIdx, ushort ch) { return false; }
    public static bool FTS_GetDetectorProperty_AttenuationFilterAvailable_std(ushort specIdx, ushort ch) { return false; }
    public static int FTS_SetAttenuationFilterOnAndOff_std(ushort specIdx, ushort ch, byte attenuatorStatus) { return NoHardware(specIdx); }
    public static int FTS_SetInstrumentParameter_Signed_std(short specIdx, ushort parameterIndex, short value) { return NoHardware((ushort)specIdx); }
    public static int FTS_SetInstrumentParameter_Unsigned_std(short specIdx, ushort parameterIndex, ushort value) { return NoHardware((ushort)specIdx); }
    public static short FTS_WriteUnsignedChannelProperty_std(ushort specIdx, ushort ch, ushort propertyIndex, ushort propertyValue) { return (short)NoHardware(specIdx); }
    /// <summary>
    /// No auto-store options are kept. Only the index is checked against the eight blocks, so the
    /// call has no effect beyond its return code.
    /// </summary>
    public static int FTS_SetAutoStoreOptions_Default(ushort specIdx) { return specIdx < MaxInstruments ? SUCCESS : ParameterError; }

    #endregion

    #region Library settings

    private static ushort s_debugLevel;

    private static sbyte* s_emptyText = (sbyte*)calloc(1UL, 1UL);

    public static ushort FTS_GetDebugLevel_std() { return s_debugLevel; }
    public static int FTS_SetDebugLevel_std(ushort debugLevel) { s_debugLevel = debugLevel; return SUCCESS; }
    /// <summary>
    /// The flag is ignored, and each call returns the same empty text allocated once, where the
    /// library uses the flag.
    /// </summary>
    public static sbyte* FTS_SetDebugAutoGain_std(bool debugAutoGain) { return s_emptyText; }

    /// <summary>
    /// The file that the trace log is written to, once started.
    /// </summary>
    private static string s_traceLogFile;

    /// <summary>
    /// Writes the trace log to OperatorLibrary + "TraceLog_" + value + ".txt": the lines kept so
    /// far, then every new line while LogTraceLogMessages stays set.
    /// </summary>
    public static int FTS_StartWriteTraceLog(uint value)
    {
        lock (TraceLog)
        {
            s_traceLogFile = OperatorLibrary + "TraceLog_" + value + ".txt";
            LogTraceLogMessages = true;
            try
            {
                System.IO.File.WriteAllLines(s_traceLogFile, Enumerable.Reverse(TraceLog).ToArray());
            }
            catch (Exception)
            {
                return FileError;
            }
        }
        return SUCCESS;
    }

    /// <summary>
    /// Keeps a message of the library in its trace log, and in the file while writing is on;
    /// a failure code is named in front of it. Returns the code, so that an error is logged where
    /// it is returned.
    /// </summary>
    internal static int LogMessage(int code, string message)
    {
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + (SUCCESS == code ? string.Empty : "Error " + (SelteTia.FTSFlag)code + ": ") + message;
        lock (TraceLog)
        {
            TraceLog.Insert(0, line);
            if (TraceLog.Count > TraceLogLength)
            {
                TraceLog.RemoveAt(TraceLogLength);
            }
            if (LogTraceLogMessages && null != s_traceLogFile)
            {
                try
                {
                    System.IO.File.AppendAllText(s_traceLogFile, line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
        return code;
    }

    #endregion
}

internal static partial class Module1
{
    /// <summary>
    /// Library settings (LibSettings). An instrument powers down after 60 unused minutes, one of
    /// the sleep times that the system settings offer.
    /// </summary>
    internal static string SoftwareVersion = "3.39";
    internal static string OperatorName = string.Empty;
    internal static string OperatorLibrary = string.Empty;
    internal static uint InstrumentSleepTimeMinutes = 60;
    internal static bool LogTraceLogMessages;

    /// <summary>
    /// The library's trace log, newest line first, as its tail is read; the last TraceLogLength
    /// lines are kept.
    /// </summary>
    internal static readonly System.Collections.Generic.List<string> TraceLog = new System.Collections.Generic.List<string>();
    internal const int TraceLogLength = 100;
}

internal static unsafe partial class Module1
{
    /// <summary>
    /// Values kept with an option block: the spectrometer it belongs to (-1 for a free one) and
    /// the zero-fill factor.
    /// </summary>
    internal class OptionValues
    {
        public int SpectrometerIndex = -1;
        public int ZeroFillFactor = 1;
    }

    private static readonly System.Collections.Generic.Dictionary<IntPtr, OptionValues> s_optionValues = new System.Collections.Generic.Dictionary<IntPtr, OptionValues>();

    internal static OptionValues Options(acquisition_option_t* block)
    {
        lock (s_optionValues)
        {
            OptionValues values;
            if (!s_optionValues.TryGetValue(new IntPtr(block), out values))
            {
                values = new OptionValues { SpectrometerIndex = Array.IndexOf(s_optionBlocks, new IntPtr(block)) };
                s_optionValues[new IntPtr(block)] = values;
            }
            return values;
        }
    }
}
