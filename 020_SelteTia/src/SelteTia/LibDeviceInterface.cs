/*
 * Wraps one spectrometer, chosen by index, over the native FTS functions exposed through Module1,
 * and turns native callbacks into .NET events. The constructor checks the index, binds a delegate
 * field to each handler method and builds one LibChannelInterface per channel. While doing so it
 * records which channel reports the "BBREF" detector. Most members pass m_spectrometerIndex to a
 * single native call, wrap any integer return code in an OperationResult and call
 * GC.KeepAlive(this) so the object stays reachable until that call returns. The callback handlers
 * filter by spectrometer index or forward their arguments unchanged, then raise the matching
 * event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SelteTia;

public partial class LibDeviceInterface : IDeviceInterface, IDisposable
{

    /// <summary>
    /// Native index of this spectrometer; every Module1 call and every child settings object is
    /// keyed by it.
    /// </summary>
    private ushort m_spectrometerIndex;

    /// <summary>
    /// One interface per channel, stored at the position equal to its channel index, so the array
    /// and m_channelIndices must stay consistent.
    /// </summary>
    private IChannelInterface[] m_channelInterfaces;

    /// <summary>
    /// Channel indices the device-wide loops visit; the constructor fills it with 0..m_nChannels-1,
    /// and the setter below can replace it with a subset.
    /// </summary>
    private ushort[] m_channelIndices;

    private ushort m_nChannelIndices;

    private ushort m_nChannels;

    /// <summary>
    /// Index of the channel whose detector identifier equals "BBREF"; it stays ushort.MaxValue when
    /// no channel matches.
    /// </summary>
    private ushort m_bbRefIndex;

    private IOSAProperties m_instrumentSettings;

    private IDeviceAcquisitionSettings m_deviceAcquisitionSettings;

    /// <summary>
    /// Points to one byte allocated by Module1.@new in the constructor; CancelAutoSetup writes true
    /// through it.
    /// </summary>
    private unsafe bool* m_cancellationFlagForAutoSetup;

    /// <summary>
    /// Each of these fields holds a delegate bound to one of the handler methods below; keeping the
    /// delegates in fields keeps them reachable for as long as this object is.
    /// </summary>
    private ContinuousProcessingCallback SingleUpdateCallback;

    private ContinuousProcessingCallback ContinuousUpdateCallback;

    private ContinuousProcessingMsgCallback OnAutoSetupCallback;

    private ContinuousProcessingCallback DetectorTemperatureModeChangeCallback;

    private ContinuousProcessingCallback ResolutionModeChangeCallback;

    private ContinuousProcessingCallback SensitivityModeChangeCallback;

    private ContinuousProcessingCallback ForceGainCalibrationCallback;

    private ContinuousProcessingCallback OscilloscopeAcquisitionTimeChangeCallback;

    private ContinuousProcessingCallback OscilloscopeSampleRateChangeCallback;

    private ContinuousProcessingCallback OscilloscopeTriggerTypeChangeCallback;

    private StringCallback MotorTriggStatusCallback;

    public virtual IDeviceAcquisitionSettings AcquisitionSettings => m_deviceAcquisitionSettings;

    public virtual event EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> OnAutoSetupProgress;

    /// <summary>
    /// Copies the event to a local before the null check so an unsubscribe on another thread
    /// between the check and the call cannot cause a null invocation; the other raise_ methods
    /// follow the same pattern.
    /// </summary>
    protected virtual void raise_OnAutoSetupProgress(object sender, ContinuousProcessingCallbackWithMessageEventArgs e)
    {
        EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> handler = this.OnAutoSetupProgress;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> OnAutoSetupDone;

    protected virtual void raise_OnAutoSetupDone(object sender, ContinuousProcessingCallbackWithMessageEventArgs e)
    {
        EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> handler = this.OnAutoSetupDone;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler<string> OnMotorTriggStatus;

    protected virtual void raise_OnMotorTriggStatus(object sender, string e)
    {
        EventHandler<string> handler = this.OnMotorTriggStatus;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    /// <summary>
    /// Raises OnResolutionModeChanged only when the callback concerns this spectrometer; the
    /// channel, spectrum and status arguments are dropped and subscribers get EventArgs.Empty. The
    /// five handlers that follow work the same way for their own events.
    /// </summary>
    public void OnChangeResolutionCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnResolutionModeChanged(this, EventArgs.Empty);
        }
    }

    public void OnChangeSensitivityCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnSensitivityModeChanged(this, EventArgs.Empty);
        }
    }

    public void OnChangeDetectorTemperatureModeCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnDetectorTemperatureModeChanged(this, EventArgs.Empty);
        }
    }

    public void OnChangeOscilloscopeAcquisitionTimeCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnOscilloscopeAcquisitionTimeChanged(this, EventArgs.Empty);
        }
    }

    public void OnChangeOscilloscopeSampleRateCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnOscilloscopeSampleRateChanged(this, EventArgs.Empty);
        }
    }

    public void OnChangeOscilloscopeTriggerTypeCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        if (specIndex == m_spectrometerIndex)
        {
            this.raise_OnOscilloscopeTriggerTypeChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Unlike the mode-change handlers, this does not filter by spectrometer index and forwards all
    /// five values unchanged in the event args.
    /// </summary>
    public void SingleAcquisitionCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        raise_OnSingleAcquisition(this, new ContinuousProcessingCallbackEventArgs(specIndex, channelIndex, updatedSpec, statusCode, typeOfStatus));
    }

    public void ContinuousAcquisitionCB(ushort specIndex, ushort channelIndex, uint updatedSpec, uint statusCode, ushort typeOfStatus)
    {
        raise_OnContinuousAcquisitionUpdate(this, new ContinuousProcessingCallbackEventArgs(specIndex, channelIndex, updatedSpec, statusCode, typeOfStatus));
    }

    /// <summary>
    /// Builds the status text from length bytes at message; a length of 0 or 1 yields an empty
    /// string, so for example length 5 converts five bytes while length 1 converts none.
    /// </summary>
    public unsafe void OnMotorTriggStatusCB(sbyte* message, uint length)
    {
        var text = String.Empty;
        if (length > 1)
        {
            text = new String(message, 0, (int)length);
        }
        this.raise_OnMotorTriggStatus(this, text);
    }

    public unsafe LibDeviceInterface(uint indexOfSpectrometer)
    {
        // Set before the index check, so the sentinel is in place before any channel is examined.
        m_bbRefIndex = ushort.MaxValue;
        // Accepts indices 0 through 6; 7 or more throws before any native memory is allocated.
        if (indexOfSpectrometer > 6)
        {
            throw new ArgumentException("The spectrometer index must be smaller than eight.", "indexOfSpectrometer");
        }
        m_spectrometerIndex = (ushort)indexOfSpectrometer;
        // Allocates the single native byte used as the auto-setup cancellation flag.
        m_cancellationFlagForAutoSetup = (bool*)Module1.@new(1uL);
        SingleUpdateCallback = SingleAcquisitionCB;
        ContinuousUpdateCallback = ContinuousAcquisitionCB;
        OnAutoSetupCallback = OnAutoSetupProgressCB;
        DetectorTemperatureModeChangeCallback = OnChangeDetectorTemperatureModeCB;
        ResolutionModeChangeCallback = OnChangeResolutionCB;
        SensitivityModeChangeCallback = OnChangeSensitivityCB;
        OscilloscopeAcquisitionTimeChangeCallback = OnChangeOscilloscopeAcquisitionTimeCB;
        OscilloscopeSampleRateChangeCallback = OnChangeOscilloscopeSampleRateCB;
        OscilloscopeTriggerTypeChangeCallback = OnChangeOscilloscopeTriggerTypeCB;
        MotorTriggStatusCallback = OnMotorTriggStatusCB;
        // m_nChannels is read right after this call, so the arrays below are sized by whatever
        // value it holds after the call.
        GetNumberOfChannels();
        // Identity mapping: with 3 channels the array becomes {0, 1, 2}, so each channel index is
        // also its position in m_channelInterfaces.
        m_channelIndices = new ushort[m_nChannels];
        for (ushort index = 0; index < m_nChannels; index++)
        {
            m_channelIndices[index] = index;
        }
        m_nChannelIndices = (ushort)m_channelIndices.Length;
        m_instrumentSettings = new DeviceProperties(m_spectrometerIndex);
        m_channelInterfaces = new IChannelInterface[m_nChannels];
        m_deviceAcquisitionSettings = new DeviceAcquisitionSettings(m_spectrometerIndex);
        // Creates each channel wrapper and checks its detector identifier; if several channels
        // report "BBREF", the last one found is kept.
        foreach (ushort channelIndex in m_channelIndices)
        {
            m_channelInterfaces[channelIndex] = new LibChannelInterface(m_spectrometerIndex, channelIndex);
            if (m_channelInterfaces[channelIndex].ChannelDescription.GetDetectorIdentifier().Equals("BBREF"))
            {
                m_bbRefIndex = channelIndex;
            }
        }
    }

    /// <summary>
    /// Has the same effect as Dispose(bool): both call ReleaseResources.
    /// </summary>
    private void Destroy()
    {
        ReleaseResources();
    }

    public virtual uint IndexOfSpectrometer
    {
        get
        {
            return m_spectrometerIndex;
        }
        // Accepts values up to 8, then rebuilds both settings objects and pushes the new index
        // into every channel interface. The channel count, the channel list and the BBREF index
        // are not read again.
        set
        {
            if (value > 8)
            {
                throw new ArgumentException("The spectrometer index must be smaller than eight.");
            }
            m_spectrometerIndex = (ushort)value;
            m_instrumentSettings = new DeviceProperties(m_spectrometerIndex);
            m_deviceAcquisitionSettings = new DeviceAcquisitionSettings(m_spectrometerIndex);
            foreach (IChannelInterface channelInterface in m_channelInterfaces)
            {
                channelInterface.IndexOfSpectrometer = value;
            }
        }
    }

    public virtual ushort[] IndicesOfChannels
    {
        get
        {
            return m_channelIndices;
        }
        // Replaces the list that GetDUTChannelIndices iterates. Each value indexes
        // m_channelInterfaces directly, so every entry must be below NumberOfChannels. A null
        // value throws at value.Length, after m_channelIndices has already been set to null.
        set
        {
            m_channelIndices = value;
            m_nChannelIndices = (ushort)value.Length;
        }
    }

    public virtual IChannelInterface[] ChannelInterfaces => m_channelInterfaces;

    public virtual ushort NumberOfChannels => m_nChannels;

    /// <summary>
    /// Returns the channels, in m_channelIndices order, whose detector identifier contains neither
    /// "REF" nor "Unknown". For example, identifiers "BBREF", "DET1" and "Unknown" at indices 0 to
    /// 2 give [1]. The substring test also excludes any other identifier containing REF.
    /// </summary>
    public virtual List<ushort> GetDUTChannelIndices()
    {
        List<ushort> list = new List<ushort>();
        foreach (ushort channelIndex in m_channelIndices)
        {
            string detectorIdentifier = m_channelInterfaces[channelIndex].ChannelDescription.GetDetectorIdentifier();
            if (!detectorIdentifier.Contains("REF") && !detectorIdentifier.Contains("Unknown"))
            {
                list.Add(channelIndex);
            }
        }
        // Keeps this object reachable until the loop has finished using its arrays; the same call
        // follows each native call below.
        GC.KeepAlive(this);
        return list;
    }

    public virtual event EventHandler<ContinuousProcessingCallbackEventArgs> OnSingleAcquisition;

    protected virtual void raise_OnSingleAcquisition(object sender, ContinuousProcessingCallbackEventArgs e)
    {
        EventHandler<ContinuousProcessingCallbackEventArgs> handler = this.OnSingleAcquisition;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler<ContinuousProcessingCallbackEventArgs> OnContinuousAcquisitionUpdate;

    protected virtual void raise_OnContinuousAcquisitionUpdate(object sender, ContinuousProcessingCallbackEventArgs e)
    {
        EventHandler<ContinuousProcessingCallbackEventArgs> handler = this.OnContinuousAcquisitionUpdate;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual bool MotorRunning
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            bool result = Module1.FTS_MotorRunning(m_spectrometerIndex);
            GC.KeepAlive(this);
            return result;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            // Passes the requested state straight to FTS_StartMotor, so false is sent through the
            // same call as true.
            Module1.FTS_StartMotor(m_spectrometerIndex, value);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// No bounds check: an index at or above NumberOfChannels throws IndexOutOfRangeException from
    /// the array access.
    /// </summary>
    public virtual IChannelInterface GetChannelInterface(ushort channelIndex)
    {
        return m_channelInterfaces[channelIndex];
    }

    public virtual OperationResult CloseSpectrometer()
    {
        int rc = Module1.FTS_CloseSpectrometer(m_spectrometerIndex);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual void ClearCallbacks()
    {
        // Takes no spectrometer index, unlike the other native calls in this class.
        Module1.FTS_ClearCallbacks();
        GC.KeepAlive(this);
    }

    public virtual void TurnOnAlignmentMode()
    {
        Module1.FTS_TurnOnAlignmentMode(m_spectrometerIndex);
        GC.KeepAlive(this);
    }

    public virtual void TurnOffAlignmentMode()
    {
        Module1.FTS_TurnOffAlignmentMode(m_spectrometerIndex);
        GC.KeepAlive(this);
    }

    public virtual void SetPiezoAlignmentToXY(int xVoltage, int yVoltage)
    {
        // Each int is cast to uint before the native call, so a negative value wraps; for example,
        // -1 is passed as 4294967295.
        Module1.FTS_SetPiezoAlignment(m_spectrometerIndex, (uint)xVoltage, (uint)yVoltage);
        GC.KeepAlive(this);
    }

    public virtual void RerunPiezoAlgorithm(ushort channelIndex)
    {
        Module1.FTS_RunPiezoAlgorithm(m_spectrometerIndex, channelIndex);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Runs the algorithm on the channel found as BBREF in the constructor; if none was found,
    /// ushort.MaxValue is passed as the channel index.
    /// </summary>
    public virtual void RerunPiezoAlgorithm()
    {
        Module1.FTS_RunPiezoAlgorithm(m_spectrometerIndex, m_bbRefIndex);
        GC.KeepAlive(this);
    }

    public virtual void ReadPowerCalibrationCoefficients()
    {
        Module1.FTS_ReadPowerCalibrationFromOSA(m_spectrometerIndex);
        GC.KeepAlive(this);
    }

    public virtual void ReadWavelengthCalibration()
    {
        Module1.FTS_ReadWavelengthCalibrationFromOSA(m_spectrometerIndex);
        GC.KeepAlive(this);
    }

    public virtual ushort GetStitchedSpectrumChannelIndex()
    {
        ushort result = (ushort)Module1.FTS_GetStitchedChannelIndex();
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Asks the native layer for the stitched channel index on every call instead of using a stored
    /// value.
    /// </summary>
    public virtual void ClearLastStitchedSpectrum()
    {
        ushort spectrometerIndex = m_spectrometerIndex;
        Module1.FTS_ClearLastSpectrum_ext(spectrometerIndex, GetStitchedSpectrumChannelIndex());
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Only writes true into the native flag byte; no native function is called here.
    /// </summary>
    public virtual unsafe void CancelAutoSetup()
    {
        *m_cancellationFlagForAutoSetup = true;
    }

    public virtual OperationResult PowerDownSpectrometer()
    {
        int rc = Module1.FTS_PowerDownSpectrometer(m_spectrometerIndex);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual IOSAProperties InstrumentDescription => m_instrumentSettings;

    /// <summary>
    /// Casts the raw native word to FTSFlag without validation, so any bits not named in the enum
    /// are kept in the result; the next two status getters work the same way.
    /// </summary>
    public virtual FTSFlag GetCommunicationStatusFlag()
    {
        uint status = Module1.FTS_GetInstrumentProperty_CommunicationStatus(m_spectrometerIndex);
        GC.KeepAlive(this);
        return (FTSFlag)status;
    }

    public virtual OSAInstrumentStatusFlags GetInstrumentStatusFlag()
    {
        uint status = Module1.FTS_GetInstrumentProperty_InstrumentStatus(m_spectrometerIndex);
        GC.KeepAlive(this);
        return (OSAInstrumentStatusFlags)status;
    }

    public virtual uint GetInstrumentDetailedStatusFlag()
    {
        uint result = Module1.FTS_GetInstrumentProperty_DetailedInstrumentStatus(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns the latest interferogram timestamp across all channels. It returns DateTime.MinValue
    /// when there are no channels or no timestamp is later than MinValue. For example, channel
    /// times of 10:00 and 10:05 give 10:05.
    /// </summary>
    public virtual DateTime GetLastAcquisitionTimeStamp()
    {
        DateTime dateTime = DateTime.MinValue;
        IChannelInterface[] channelInterfaces = this.ChannelInterfaces;
        foreach (IChannelInterface channelInterface in channelInterfaces)
        {
            DateTime lastInterferogramTimeStamp = channelInterface.GetLastInterferogramTimeStamp();
            if (lastInterferogramTimeStamp > dateTime)
            {
                dateTime = lastInterferogramTimeStamp;
            }
        }
        GC.KeepAlive(this);
        return dateTime;
    }

    public virtual event EventHandler OnSensitivityModeChanged;

    protected virtual void raise_OnSensitivityModeChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnSensitivityModeChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler OnResolutionModeChanged;

    protected virtual void raise_OnResolutionModeChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnResolutionModeChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler OnDetectorTemperatureModeChanged;

    protected virtual void raise_OnDetectorTemperatureModeChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnDetectorTemperatureModeChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler OnOscilloscopeAcquisitionTimeChanged;

    protected virtual void raise_OnOscilloscopeAcquisitionTimeChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnOscilloscopeAcquisitionTimeChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler OnOscilloscopeSampleRateChanged;

    protected virtual void raise_OnOscilloscopeSampleRateChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnOscilloscopeSampleRateChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler OnOscilloscopeTriggerTypeChanged;

    protected virtual void raise_OnOscilloscopeTriggerTypeChanged(object sender, EventArgs e)
    {
        EventHandler handler = this.OnOscilloscopeTriggerTypeChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual int GetCurrentDetectorTemperatureMode(ushort channelIndex)
    {
        int result = Module1.FTS_GetAcquisitionOption_DetectorTemperatureMode_ext(m_spectrometerIndex, channelIndex);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Passes the spectrum's Contents() buffer to the native call with the channel argument fixed
    /// at 6 and a final argument of 0. The native call fills that buffer, and the return code is
    /// wrapped in OperationResult.
    /// </summary>
    public virtual unsafe OperationResult GetLastStitchedSpectrum(SpectrumStruct spec)
    {
        ushort spectrometerIndex = m_spectrometerIndex;
        int rc = Module1.FTS_GetLastSpectrum_ext(spectrometerIndex, 6, spec.Contents(), 0L);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual OperationResult SetResolutionMode(ushort mode)
    {
        int rc = Module1.FTS_SetResolutionMode(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual int GetCurrentResolutionMode()
    {
        int result = Module1.FTS_GetAcquisitionOption_ResolutionMode(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual OperationResult SetSensitivityMode(ushort mode)
    {
        int rc = Module1.FTS_SetSensitivityMode(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual int GetCurrentSensitivityMode()
    {
        int result = Module1.FTS_GetAcquisitionOption_SensitivityMode(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns the native start code immediately. Any later notification arrives through the
    /// callbacks rather than through this return value.
    /// </summary>
    public virtual OperationResult ForceGainCalibrationAsynchrously()
    {
        int rc = Module1.FTS_ForceGainCalibration(m_spectrometerIndex);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual OperationResult SetDetectorTemperatureMode(ushort mode)
    {
        int rc = Module1.FTS_SetDetectorTemperatureMode(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual OperationResult SetOscilloscopeAcquisitionTime(ushort mode)
    {
        int rc = Module1.FTS_SetOscilloscopeAcquisitionTime_std(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual int GetCurrentOscilloscopeAcquisitionTime()
    {
        int result = Module1.FTS_GetAcquisitionOption_OscilloscopeAcquisitionTime(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual OperationResult SetOscilloscopeSampleRate(ushort mode)
    {
        int rc = Module1.FTS_SetOscilloscopeSampleRate_std(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual int GetCurrentOscilloscopeSampleRate()
    {
        int result = Module1.FTS_GetAcquisitionOption_OscilloscopeSampleRate(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual OperationResult SetOscilloscopeTriggerType(ushort mode)
    {
        int rc = Module1.FTS_SetOscilloscopeTriggerType_std(m_spectrometerIndex, mode);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    public virtual int GetCurrentOscilloscopeTriggerType()
    {
        int result = Module1.FTS_GetAcquisitionOption_OscilloscopeTriggerType(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CanChangeDetectorTemperature(ushort channelIndex)
    {
        bool result = Module1.FTS_GetInstrumentProperty_HasDetectorTemperatureControl_ext(m_spectrometerIndex, channelIndex);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Casts the native ushort straight to InstrumentModel, so values not defined in the enum pass
    /// through unchanged; GetInstrumentSeries does the same with InstrumentSeries.
    /// </summary>
    public virtual InstrumentModel GetInstrumentModel()
    {
        ushort model = Module1.FTS_GetInstrumentProperty_Model(m_spectrometerIndex);
        GC.KeepAlive(this);
        return (InstrumentModel)model;
    }

    public virtual InstrumentSeries GetInstrumentSeries()
    {
        ushort series = Module1.FTS_GetInstrumentProperty_Series(m_spectrometerIndex);
        GC.KeepAlive(this);
        return (InstrumentSeries)series;
    }

    /// <summary>
    /// The three environment readers return the native float unchanged, with no unit conversion or
    /// validation.
    /// </summary>
    public virtual float Read_Pressure()
    {
        float result = Module1.FTS_GetInstrumentProperty_AtmosphericPressure(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual float Read_Temperature()
    {
        float result = Module1.FTS_GetInstrumentProperty_Temperature(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual float Read_RelativeHumidity()
    {
        float result = Module1.FTS_GetInstrumentProperty_RelativeHumidity(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual void RebootDevice()
    {
        Module1.FTS_RebootInstrument(m_spectrometerIndex);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsRunningAcquisition()
    {
        bool result = Module1.FTS_IsAcquiring(m_spectrometerIndex);
        GC.KeepAlive(this);
        return result;
    }

    public virtual OperationResult StopContinuousAcquisition()
    {
        int rc = Module1.FTS_StopContinuousAcquisition(m_spectrometerIndex);
        GC.KeepAlive(this);
        return new OperationResult(rc);
    }

    /// <summary>
    /// Both branches call ReleaseResources, so the resources are released whether or not the call
    /// came from Dispose().
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseResources();
        }
        else
        {
            ReleaseResources();
        }
    }

    /// <summary>
    /// After releasing resources, SuppressFinalize tells the runtime that finalization is no longer
    /// needed for this object, so cleanup is not run a second time from the finalizer queue.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
