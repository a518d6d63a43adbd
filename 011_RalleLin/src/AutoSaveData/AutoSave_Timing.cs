using System;

namespace RalleLin.AutoSaveData
{
    /// <summary>
    /// Keep track of spectra over time.
    /// Update timing when spectrum is received and check whether spectrum should be saved.
    /// </summary>
    public class AutoSave_Timing
    {
        /// <summary>
        /// Both save times are null until the first save. NoSpectrumSavedYet tests only the first
        /// of them.
        /// </summary>
        private DateTime? m_firstSpectrumSaveTime;
        private DateTime? m_lastSpectrumSaveTime;
        private uint m_callsToShouldSaveSpectrumSinceLastSave;
        public AutoSave_Timing()
        {
            m_firstSpectrumSaveTime = null;
            m_lastSpectrumSaveTime = null;
            m_callsToShouldSaveSpectrumSinceLastSave = 0;
        }

        /// <summary>
        /// Get the time of the first spectrum.
        /// </summary>
        public DateTime? FirstSpectrumSaveTime
        {
            get { return m_firstSpectrumSaveTime; }
        }

        /// <summary>
        /// Get the time of the last spectrum.
        /// </summary>
        public DateTime? LastSpectrumSaveTime
        {
            get { return m_lastSpectrumSaveTime; }
        }

        /// <summary>
        /// When a spectrum is saved, update information about the first and last
        /// spectrum that is saved so that the saving interval is always respected
        /// </summary>
        /// <param name="acquiredSpectrum"></param>
        public virtual void UpdateTimings_AfterFileSave(RalleLin.ISpectrum acquiredSpectrum)
        {
            // The first save time is set once and kept afterwards. The duration timeout is
            // measured from it.
            if (NoSpectrumSavedYet())
            {
                //update first spectrum save time
                m_firstSpectrumSaveTime = acquiredSpectrum.TimeStamp;
            }
            //update last spectrum save time
            m_lastSpectrumSaveTime = acquiredSpectrum.TimeStamp;
        }

        /// <summary>
        /// Conditions for saving the spectrum which was acquired at the time given in the 
        /// parameters and using the options provided as parameter.
        /// These conditions are:
        /// - the time between this spectrum and the previously saved spectrum (if any)
        /// is greater or equal to the saving interval (or no spectrum has been saved yet),
        /// - the spectrum is not too old
        /// </summary>
        /// <param name="acquiredSpectrum">the new acquired spectrum</param>
        /// <param name="options">the autosave options</param>
        /// <returns>true if the condition are true, false otherwise</returns>
        public virtual bool ShouldSaveSpectrum(RalleLin.ISpectrum acquiredSpectrum, AutoStoreOptions options)
        {
            // Counted on every call, including calls that end up returning false.
            m_callsToShouldSaveSpectrumSinceLastSave++;

            bool condition = true;

            // With SaveInterval_updates N > 1, only every Nth call goes on to the time checks. For
            // example, N = 3 means calls 1 and 2 return false. With N of 0 or 1 every call is
            // checked.
            if(options.SaveInterval_updates > 1 && m_callsToShouldSaveSpectrumSinceLastSave < options.SaveInterval_updates)
            {
                //no need to check interval/timeout if update interval is not reached yet
                return false;
            }

            // The first spectrum is always saved, whatever the interval and duration settings.
            if (NoSpectrumSavedYet()) //this is the spectrum for which the first file will be saved
            {
                //this spectrum should be saved
                m_callsToShouldSaveSpectrumSinceLastSave = 0;
                return true;
            }

            if (options.SaveInterval_ms > 0) //save interval condition if condition has not been disabled (0)
            {
                int timeDiff = TimeDifference_MilliSeconds(acquiredSpectrum.TimeStamp,
                                                            m_lastSpectrumSaveTime.Value);

                // A spectrum at or before the last save gives a difference of 0 or less and is
                // rejected. For example, with an interval of 500 ms, a spectrum 600 ms after the
                // last save passes and one 400 ms after is rejected.
                condition &=
                    timeDiff > 0 /* if the last saved spectrum is from the measured batch and not from previous measurement */ &&
                    (uint)timeDiff >= options.SaveInterval_ms;
            }

            if (IsTimeOut(acquiredSpectrum, options))
            {
                condition = false;
            }

            // The counter is reset only when a save is approved and update counting is in effect.
            if (condition && options.SaveInterval_updates > 1)
            {
                m_callsToShouldSaveSpectrumSinceLastSave = 0;
            }
            
            return condition;
        }

        /// <summary>
        /// Whether the measurement should time out (i.e. whether we should stop auto saving).
        /// No, if no spectrum has been saved yet.
        /// No, if the spectrum was acquired before measuring was started.
        /// </summary>
        /// <param name="acquiredSpectrum"></param>
        /// <returns></returns>
        public virtual bool IsTimeOut(RalleLin.ISpectrum acquiredSpectrum, AutoStoreOptions options)
        {
            if (NoSpectrumSavedYet())
            {
                return false;
            }

            //if save duration condition is disabled
            if (options.SaveDuration_ms == 0)
            {
                return false;
            }

            int timeDiff = TimeDifference_MilliSeconds(acquiredSpectrum.TimeStamp,
                                                        m_firstSpectrumSaveTime.Value);

            // Times out once the spectrum is at least SaveDuration_ms after the first save. After
            // that every call returns false, because the first save time is never cleared.
            return
                timeDiff > 0 /* if the last saved spectrum is from the measured batch and not from previous measurement */ &&
                (uint)timeDiff >= options.SaveDuration_ms;
        }

        private bool NoSpectrumSavedYet()
        {
            return !m_firstSpectrumSaveTime.HasValue;
        }

        private int TimeDifference_MilliSeconds(DateTime firstTimeStamp, DateTime secondTimeStamp)
        {
            //Return Total time difference in Millisecond
            double timeDiff = secondTimeStamp.Subtract(firstTimeStamp).TotalMilliseconds;
            //making it negative since we want firstTimeStamp - secondTimeStamp
            return -(int)timeDiff;
        }
    }

    /// <summary>
    /// Option for automatically saving the acquired spectra.
    /// The saved files can be saved per batch of N files with max duration and intervals.
    /// <para>Note on interval values</para>
    /// All intervals are less or equal to zero means no constraint.
    /// but if a positive number is provided, the interval has to be respected for saving.
    /// - the time between two saved files cannot be less that the saving interval.
    /// - if the time since the first file was saved reaches the SaveDuration value, 
    /// saving will stop until remaining parameters result in saving a new first file.
    /// </summary>
    [Serializable]
    public struct AutoStoreOptions
    {
        /// <summary>
        /// Tell whether auto save is enabled
        /// If true, the rest of the parameters are taken into account as constraints each spectrum
        /// acquisition for auto save
        /// </summary>
        public bool Enabled;
        /// <summary>
        /// The directory where data can be saved. 
        /// Should be valid so that save process doesn't need to wait for directory existence.
        /// </summary>
        public string Directory;
        /// <summary>
        /// Whether to append time stamp to the file name
        /// if set to false, the existing file with same name will be overwritten.
        /// </summary>
        public bool UseTimeStamp;
        /// <summary>
        /// The file format with which the auto save acquired spectra is saved.
        /// </summary>
        public RalleLin.SpectrumFileFormat FileFormat;

        private string m_filePrefix;
        public string FilePrefix
        {
            get 
            {
                // The getter and setter both turn null into an empty string. A default struct with
                // no value assigned also reads as empty.
                if (string.IsNullOrEmpty(m_filePrefix))
                {
                    return string.Empty;
                }
                return m_filePrefix; 
            }
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    m_filePrefix = string.Empty; return;
                }
                m_filePrefix = value; 
            }
        }
        private string m_fileSuffix;
        public string FileSuffix
        {
            get
            {
                if (string.IsNullOrEmpty(m_fileSuffix))
                {
                    return string.Empty;
                }
                return m_fileSuffix;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    m_fileSuffix = string.Empty; return;
                }
                m_fileSuffix = value;
            }
        }
        public uint FilesPerSubDirectory;
        /// <summary>
        /// The index of the current file. This number of incremented after a file is saved.
        /// </summary>
        public uint CurFileIndex;
        /// <summary>
        /// The minimum saving interval in milliseconds.
        /// Tells how much time to wait from the last file is saved 
        /// at which the next saveable spectrum will be saved.
        /// </summary>
        public uint SaveInterval_ms;
        public uint SaveInterval_updates;
        public SaveIntervalAction IntervalAction;
        /// <summary>
        /// The duration from the first saveable spectrum at which no more saving will be done.
        /// Tells how long the auto save process can go on since the first file is saved.
        /// </summary>
        public uint SaveDuration_ms;
        /// <summary>
        /// The Unit in which the saved file's name should be indexed
        /// </summary>
        public DisplaySettings SaveUnit;
    }
}
