/*
 * Starts acquisitions and oscilloscope samplings, runs the auto-setup, changes modes in the
 * background and answers instrument queries for one spectrometer. GetNumberOfChannels stores the
 * channel count that RunAutoSetup loops over, so it is called first. Auto-setup and the
 * asynchronous setters return at once and report their outcome later through callbacks from other
 * threads. The timing figures come from a fixed table of stage travel per resolution mode.
 */
using System;

namespace SelteTia;

/// <summary>
/// Acquisition, auto-setup and instrument queries of one spectrometer.
/// </summary>
public partial class LibDeviceInterface
{
    /// <summary>
    /// There is one entry per resolution mode, each half of the one before; the table sets both the
    /// number of modes and the expected acquisition times.
    /// </summary>
    private double[] m_motorTravel = { 0.5, 0.25, 0.125, 0.0625 };

    /// <summary>
    /// The library takes the managed callback itself.
    /// </summary>
    public static ContinuousProcessingMsgCallback GetNativeCallbackMsg(ContinuousProcessingMsgCallback callback)
    {
        return callback;
    }

    public virtual OperationResult GetNumberOfChannels()
    {
        // The count is stored for RunAutoSetup; zero channels means no spectrometer was found at
        // this index.
        m_nChannels = (ushort)Module1.ChannelCount(m_spectrometerIndex);
        return new OperationResult(0 == m_nChannels ? (int)FTSFlag.SpectrometerNotFound : 0);
    }

    private unsafe void ReleaseResources()
    {
        if (null != m_cancellationFlagForAutoSetup)
        {
            // Set to null after freeing; RunAutoSetup dereferences this flag, so it needs the flag
            // to be allocated.
            Module1.free(m_cancellationFlagForAutoSetup);
            m_cancellationFlagForAutoSetup = null;
        }
    }

    public virtual OperationResult AcquireSingleSpectrum()
    {
        // The single and continuous variants share StartAcquisition and differ in the count and
        // the update callback; the last argument is true only for the oscilloscope methods.
        return new OperationResult(Module1.StartAcquisition(m_spectrometerIndex, 1, SingleUpdateCallback, false));
    }

    public virtual OperationResult StartContinuousAcquisition(uint numberOfAcquisition)
    {
        return new OperationResult(Module1.StartAcquisition(m_spectrometerIndex, numberOfAcquisition, ContinuousUpdateCallback, false));
    }

    public virtual OperationResult StartContinuousAcquisition()
    {
        return StartContinuousAcquisition(0);
    }

    public virtual OperationResult AcquireSingleOscilloscopeSampling()
    {
        return new OperationResult(Module1.StartAcquisition(m_spectrometerIndex, 1, SingleUpdateCallback, true));
    }

    public virtual OperationResult StartContinuousOscilloscopeSampling(uint numberOfAcquisition)
    {
        return new OperationResult(Module1.StartAcquisition(m_spectrometerIndex, numberOfAcquisition, ContinuousUpdateCallback, true));
    }

    public virtual OperationResult StartContinuousOscilloscopeSampling()
    {
        return StartContinuousOscilloscopeSampling(0);
    }

    /// <summary>
    /// Auto-setup sets every channel to its default options and the full wavenumber range; it
    /// reports progress through OnAutoSetupProgress and, as an instrument does some time after the
    /// run has started, its completion from a worker thread through OnAutoSetupDone.
    /// </summary>
    public virtual unsafe OperationResult RunAutoSetup()
    {
        *m_cancellationFlagForAutoSetup = false;
        // The flag is cleared just before this loop, so a cancel from an earlier run does not stop
        // this one; it is then checked again before each channel.
        for (ushort channel = 0; channel < m_nChannels; channel++)
        {
            if (*m_cancellationFlagForAutoSetup)
            {
                // A cancel is reported as a Cancel status for the channel the run stopped at.
                OnAutoSetupCallback(m_spectrometerIndex, channel, 0, 0, (uint)FTSFlag.Cancel, null);
                return new OperationResult(FTSFlag.Cancel);
            }
            int rc = Module1.FTS_SetAcquisitionOptions_Default_ext(m_spectrometerIndex, channel);
            if (0 != rc)
            {
                // A library error ends the run without any callback, so only the returned code
                // reports it.
                return new OperationResult(rc);
            }
            OnAutoSetupCallback(m_spectrometerIndex, channel, 0, 0, (uint)FTSFlag.Progress, null);
        }
        // The 50 ms sleep makes completion always arrive after RunAutoSetup has returned, and
        // IsBackground keeps the thread from holding the process open.
        new System.Threading.Thread(() =>
        {
            System.Threading.Thread.Sleep(50);
            OnAutoSetupCallback(m_spectrometerIndex, 0, 0, 0, (uint)FTSFlag.FINISHED, null);
        }) { IsBackground = true }.Start();
        return new OperationResult(0);
    }

    /// <summary>
    /// Progress of the auto-setup: FINISHED and Cancel end it (OnAutoSetupDone), anything else
    /// is progress.
    /// </summary>
    public virtual unsafe void OnAutoSetupProgressCB(ushort specIndex, ushort channelIndex, uint updatedSpec, ushort typeOfStatus, uint statusCode, sbyte* statusMessage)
    {
        // A null message becomes an empty string, so the event arguments always carry text.
        string message = null == statusMessage ? string.Empty : new string(statusMessage);
        var args = new ContinuousProcessingCallbackWithMessageEventArgs(specIndex, channelIndex, updatedSpec, typeOfStatus, statusCode, message);
        if ((uint)FTSFlag.FINISHED == statusCode || (uint)FTSFlag.Cancel == statusCode)
        {
            raise_OnAutoSetupDone(this, args);
        }
        else
        {
            raise_OnAutoSetupProgress(this, args);
        }
    }

    public virtual OperationResult SetResolutionModeAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetResolutionMode, mode, ResolutionModeChangeCallback);
    }

    public virtual OperationResult SetSensitivityModeAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetSensitivityMode, mode, SensitivityModeChangeCallback);
    }

    public virtual OperationResult SetDetectorTemperatureModeAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetDetectorTemperatureMode, mode, DetectorTemperatureModeChangeCallback);
    }

    public virtual OperationResult SetOscilloscopeAcquisitionTimeAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetOscilloscopeAcquisitionTime, mode, OscilloscopeAcquisitionTimeChangeCallback);
    }

    public virtual OperationResult SetOscilloscopeSampleRateAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetOscilloscopeSampleRate, mode, OscilloscopeSampleRateChangeCallback);
    }

    public virtual OperationResult SetOscilloscopeTriggerTypeAsynchronously(ushort mode)
    {
        return SetAsynchronously(SetOscilloscopeTriggerType, mode, OscilloscopeTriggerTypeChangeCallback);
    }

    /// <summary>
    /// Sets the mode on a worker thread and raises the change callback when it is done.
    /// </summary>
    private OperationResult SetAsynchronously(Func<ushort, OperationResult> set, ushort mode, ContinuousProcessingCallback changed)
    {
        // Without channels, nothing is queued and SpectrometerNotFound comes back at once.
        if (0 == Module1.ChannelCount(m_spectrometerIndex))
        {
            return new OperationResult(FTSFlag.SpectrometerNotFound);
        }
        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            OperationResult result = set(mode);
            // The setter's return code reaches the change callback as its status argument; by then
            // the call itself has already returned 0.
            changed(m_spectrometerIndex, 0, 0, (ushort)result.ReturnCode, 0);
        });
        return new OperationResult(0);
    }

    public virtual uint GetLastStitchedSpectrumLength()
    {
        // The length is read from the channel that GetStitchedSpectrumChannelIndex names, for the
        // spectrum update.
        return Module1.LastLength(m_spectrometerIndex, GetStitchedSpectrumChannelIndex(), (int)AcquisitionUpdateFlag.Spectrum);
    }

    /// <summary>
    /// Expected acquisition time [s] per resolution mode (rows) and sensitivity mode (columns)
    /// of the simulated instrument.
    /// </summary>
    public virtual double[,] GetExpectedAcquisitionTimes()
    {
        double[,] times = new double[m_motorTravel.Length, 4];
        for (int r = 0; r < m_motorTravel.Length; r++)
        {
            for (int s = 0; s < 4; s++)
            {
                // A base of 0.05 s doubles with each sensitivity mode and scales with travel
                // relative to the shortest. Resolution mode 0 at sensitivity 2 gives 0.05 * 4 *
                // 0.5 / 0.0625 = 1.6 s, and mode 3 at sensitivity 0 gives 0.05 s.
                times[r, s] = 0.05 * (1 << s) * m_motorTravel[r] / m_motorTravel[m_motorTravel.Length - 1];
            }
        }
        return times;
    }

    public virtual uint GetResolutionModeNum()
    {
        return (uint)m_motorTravel.Length;
    }

    /// <summary>
    /// Optical path difference [cm] that the simulated stage travels in a resolution mode.
    /// </summary>
    public virtual float GetMotorTravel(uint resolutionMode)
    {
        // Modes outside the table give 0, and mode 1 gives 0.25.
        return resolutionMode < m_motorTravel.Length ? (float)m_motorTravel[resolutionMode] : 0f;
    }

    public virtual Tuple<int, int> GetPiezoAlignment()
    {
        // Always (0, 0) in this class.
        return new Tuple<int, int>(0, 0);
    }

    public virtual Tuple<int, int> GetLastCalibratedPiezoAlignment()
    {
        return new Tuple<int, int>(0, 0);
    }

    public virtual int RunMotorTriggAlgorithm()
    {
        unsafe
        {
            // The bytes carry no terminating zero, so the length goes with the pointer, and the
            // array stays pinned only for the duration of the callback.
            byte[] text = System.Text.Encoding.ASCII.GetBytes("Motor trigger algorithm not available");
            fixed (byte* message = text)
            {
                MotorTriggStatusCallback((sbyte*)message, (uint)text.Length);
            }
        }
        return (int)FTSFlag.NotImplemented;
    }

    public virtual uint ReadVSEStatus(ref uint flag)
    {
        // The detailed status goes out through flag, and the communication status is the return
        // value.
        flag = Module1.FTS_GetInstrumentProperty_DetailedInstrumentStatus(m_spectrometerIndex);
        return Module1.FTS_GetInstrumentProperty_CommunicationStatus(m_spectrometerIndex);
    }
}
