namespace RalleLin.Devices.Configuration
{
    /// <summary>
    /// Debug settings setup Interface for UI
    /// </summary>
    internal interface IDebugSettingsSetupPanel
    {
        /// <summary>
        /// Determines that raw interferogram trace will be displayed and acquired.
        /// </summary>
        bool RawInterferogramEnabled { get; set; }

        /// <summary>
        /// Determines that raw spectrum trace will be displayed and acquired.
        /// </summary>
        bool RawSpectrumEnabled { get; set; }
        
        /// <summary>
        /// Determines that resample reference value will be displayed and acquired.
        /// </summary>
        bool ResampleReferenceEnabled { get; set; }

        /// <summary>
        /// Determines that DC offset value will be displayed and acquired.
        /// </summary>
        bool DCOffsetEnabled { get; set; }
        
        /// <summary>
        /// Determines that DC Offset value, as compensated for current temperature, will be
        /// displayed and acquired.
        /// </summary>
        bool DCOffsetTemperatureCompensatedEnabled { get; set; }

        /// <summary>
        /// Determines that the keep-saturated flag will be enabled, which presumably will allow
        /// us to keep an interferogram that we are saturated.
        /// </summary>
        bool KeepSaturatedEnabled { get; set; }

        /// <summary>
        /// Determines that the "only raw interferogram" flag will be enabled, which implies fetching
        /// user does not want calculating spectra.
        /// </summary>
        bool OnlyRawEnabled { get; set; }
        
        /// <summary>
        /// Determines that the "error keep-alive" flag will be enabled, in which we'll will keep
        /// abort automatic acquisition even if stage-timeout errors occur.
        /// </summary>
        bool DontThrowAwayStageErrorsEnabled { get; set; }

        /// <summary>
        /// Determines that state of auto gain function will be saved in a log-file.
        /// </summary>
        bool AutoGainLoggingEnabled { get; set; }

        /// <summary>
        /// Determines that a log of the auto-filter-light process will be saved to disk.
        /// </summary>
        bool AutoFilterLoggingEnabled { get; set; }
        
        /// <summary>
        /// Determines that the "disable auto offset" status will be enabled, which prevents us
        /// from auto nulling DC offset for every interferogram.
        /// </summary>
        bool DisableAutoOffsetEnabled { get; set; }
        
        /// <summary>
        /// Determines that the "skip piezo" flag will be enabled, which implies we'll be skipping
        /// piezo operation.
        /// </summary>
        bool SkipPiezoEnabled { get; set; }

        /// <summary>
        /// Each Setup method sets the initial state of the control behind the matching flag
        /// property above.
        /// </summary>
        void SetupRawInterferogramDisplay(bool isRawInterferogramEnabled);
        void SetupRawSpectrumDisplay(bool isRawSpectrumEnabled);
        void SetupResampleReferenceDisplay(bool isResampleReferenceEnabled);
        void SetupDCOffsetDisplay(bool isDCOffsetEnabled);
        void SetupDCOffsetTemperatureCompensatedDisplay(bool isDCOffsetTemperatureCompensatedEnabled);
        void SetupKeepSaturatedDisplay(bool isKeepSaturatedEnabled);
        /// <summary>
        /// Sets up the only-raw flag; the parameter name refers to DC offset but the value passed
        /// is that flag.
        /// </summary>
        void SetupOnlyRawDisplay(bool isDCOffsetEnabled);
        void SetupSkipPiezoDisplay(bool isSkipPiezoEnabled);
        void SetupDontThrowAwayStageErrorsDisplay(bool isDontThrowAwayStageErrorsEnabled);
        void SetupAutoGainLoggingDisplay(bool isAutoGainLoggingEnabled);
        void SetupAutoFilterLoggingDisplay(bool isAutoFilterLoggingEnabled);
        void SetupDisableAutoOffsetDisplay(bool isDisableAutoOffsetEnabled);
    }
}
