/*
 * Lists the buttons and menu entries whose state a device plugin can set.
 * IDevicePlugin.GetDeviceSpecificButtons pairs each one with a ButtonState of Hidden, Disabled or
 * Enabled. No member has an explicit number, so each takes its position counted from 0. SaveSingle
 * is 0 and is therefore also the value of an unset field of this type. ButtonState counts the same
 * way, with Hidden 0, Disabled 1 and Enabled 2, so Hidden is its default.
 */
namespace RalleLin.Plugins
{
    /// <summary>
    /// Identifiers for the buttons which ship with the OSA software.
    /// </summary>
    public enum ButtonHideIdentifier
    {
        //File menu
        SaveSingle,
        /// <summary>
        /// ExportTrace is 1 because SaveSingle takes 0. Each later member counts up by one, so
        /// adding or removing a member shifts the number of every member below it.
        /// </summary>
        ExportTrace,
        AutoSaveConfig,
        SaveAll,
        SaveImage,
        Print,
        Script,
        //Control menu
        Repeat,
        /// <summary>
        /// Single is 8. The group comments add no values, so Repeat follows Script (6) as 7.
        /// </summary>
        Single,
        //Tools menu
        ConnectDevices,
        Devices,
        AutoSetup,
        SignalAnalysis,
        Pulsed,
        BackgroundCorrect,
        FreeSpaceAlign,
        SetPiezo,
        RedoPiezo,
        WavelengthCalibration,
        PowerCalibration,
        Wavemeter,
        Coherence,
        PowerAnalysis,
        Statistics,
        CurveFit,
        PeakTrack,
        ValleyTrack,
        Color,
        OSNR,
        Invert,
        AddNoise,
        Resample,
        //Edit menu
        Undo,
        Redo,
        Apodize,
        Smooth,
        MathCurveFit,
        ZeroOut,
        CutTrace,
        Derivative,
        Convolve,
        Stitch,
        Math,
        CalculateSpectrum,
        CalculateInterferogram,
        PhaseCorrection,
        ReferenceFit,
        Baseline,
        LineSearch,
        MeasurementAssistant,
        //special values
        NeverHidden,
        /// <summary>
        /// NeverHidden is 50 and AlwaysHidden is 51. They share the numbering of the real buttons,
        /// so code that runs over every member of this enum visits them too.
        /// </summary>
        AlwaysHidden,

        /// <summary>
        /// SaveAllVisible, ORR and MotorCalibration carry on the count as 52 to 54, outside any
        /// commented group.
        /// </summary>
        SaveAllVisible,
        ORR,
        MotorCalibration,
        //Buttons of device plugins
        PreviewStart,
        /// <summary>
        /// The device plugin block starts with PreviewStart at 55, so AcquisitionStart is 56.
        /// </summary>
        AcquisitionStart,
        AcquisitionAbort,
        ZoomToFit,
        RetrieveLastMeasurement,
        LoadMeasurement,
        NextMeasurement,
        PreviousMeasurement,
        StartAlignment,
        StopAlignment,
        Restart,
        ShutDown,
        /// <summary>
        /// The UiOSA_ and Uix_ prefixes only group the names; the enum is flat and each entry is a
        /// separate single value.
        /// </summary>
        UiOSA,
        UiOSA_ChoppingSetup,
        UiOSA_WlMeasurements,
        UiOSA_DisplayUnits,
        UiOSA_params,
        UiOSA_params_TLB,
        UiOSA_MinWl,
        UiOSA_MaxWl,
        UiOSA_ResRangeMax,
        UiOSA_ResRangeMin,
        UiOSA_Resolution,
        UiOSA_ApplyResolution,
        UiOSA_AvgTlb,
        UiOSA_AvgTlb_Num,
        UiOSA_AvgTlb_W,
        UiOSA_AvgTlb_mW,
        UiOSA_AvgTlb_W_dbm,
        UiOSA_AvgChoppingSpinner,
        UiOSA_AvgSampling_num,
        Uix,
        Uix_Align,
        Uix_Measure,
        Uix_TempInfos,
        Door,
        Uix_Calibration,
        Uix_Settings,
        Uix_Export,
        Uix_Import,
        Uix_Reference,
        Uix_Dark,
        Uix_Averaging,
        Uix_Trigger,
        Uix_Integration,
        Uix_Gain,
        Uix_Shutter,
        Uix_Lamp,
        Uix_Log,
        Uix_Info,
        //Default behaviour table of ButtonStateManager
        ActiveAcquisitionDevice_Buttons,
        ActiveAcquisitionDevice_LoadFromFile,
        ActiveAcquisitionDevice_MeasurementMenu,
        ActiveAcquisitionDevice_ModeConfiguration,
        ActiveAcquisitionDevice_MoreDetailsButton,
        ActiveAcquisitionDevice_SaveToFile,
        AnalysisMenu_Buttons,
        AnalysisMenu_ButtonsGetDeltaApprox,
        AnalysisMenu_ButtonsGetMFWHM,
        AnalysisMenu_ButtonsPeaks,
        AnalysisMenu_ButtonsStatistics,
        AnalysisMenu_ButtonsFitFunction,
        AnalysisMenu_ButtonsFFT,
        AnalysisMenu_ButtonsMath,
        AnalysisMenu_ButtonsPHIS,
        AnalysisMenu_ButtonsRulers,
        AnalysisMenu_ButtonFrequencyCalculator,
        AnalysisMenu_ButtonClosedLoopControl,
        CalibrationMenu_Buttons,
        CalibrationMenu_ButtonCalibrateDevice,
        /// <summary>
        /// GraphicsMenu_ButtonRemoveTrace sits among the CalibrationMenu entries; its value comes
        /// from this position, not from its prefix.
        /// </summary>
        GraphicsMenu_ButtonRemoveTrace,
        CalibrationMenu_ButtonLoadFromFile,
        CalibrationMenu_ButtonSaveToFile,
        CalibrationMenu_ButtonDetailedCalibrationInformation,
        CalibrationMenu_ButtonAcquisitionNoiseMeasurement,
        CalibrationMenu_ButtonSensitivityNoiseMeasurement,
        CalibrationMenu_ButtonDarknoiseWithShutterCorrection,
        CalibrationMenu_ButtonDarknoiseMeasurement,
        CalibrationMenu_ButtonSensitivityMeasurement,
        CalibrationMenu_ButtonWavelengthCalibration,
        GraphicsMenu_ButtonPalette,
        CalibrationMenu_ButtonWavelengthCalibrationDetails,
        DataManagementMenu_Buttons,
        DataManagementMenu_ButtonLoadFromFile,
        DataManagementMenu_ButtonLoadSpecial,
        DataManagementMenu_ButtonSaveToFile,
        DataManagementMenu_ButtonSaveSpecial,
        DataManagementMenu_ButtonPrint,
        DataManagementMenu_ButtonDetails,
        DataManagementMenu_ButtonSendToTLSuite,
        DataManagementMenu_ButtonSendToClipboard,
        GraphicsMenu_Buttons,
        GraphicsMenu_ButtonsAutoScale,
        GraphicsMenu_ButtonChangeUnit,
        GraphicsMenu_ButtonDeleteAnalysisResults,
        GraphicsMenu_ButtonDuplicateTrace,
        GraphicsMenu_ButtonFilterMode,
        GraphicsMenu_ButtonEffectiveBandwidth,
        GraphicsMenu_ButtonHideGraphicObject,
        GraphicsMenu_ButtonHideHorizontalMarker,
        GraphicsMenu_ButtonHideText1,
        /// <summary>
        /// New members added after this last one take the next numbers and leave every existing
        /// value unchanged.
        /// </summary>
        GraphicsMenu_ButtonHideText2
    }

    /// <summary>
    /// Possible sttes of a button
    /// </summary>
    public enum ButtonState
    {
        /// <summary>
        /// The button is not visible to the user.
        /// </summary>
        Hidden,
        /// <summary>
        /// The button is grey, not touchable.
        /// </summary>
        Disabled,
        /// <summary>
        /// The button can be clicked
        /// </summary>
        Enabled
    }
}
