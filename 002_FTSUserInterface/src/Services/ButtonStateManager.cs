namespace FTSUserInterface.Services
{
    using System.Collections.Generic;
    using FTSUserInterface.Controls;
    using RalleLin;
    using RalleLin.Devices;
    using RalleLin.Plugins;

    /// <summary>
    /// Decides whether each tagged menu button is hidden, disabled or enabled, preferring
    /// per-device rules from the spectrum device plugin and falling back to DefaultButtonBehavior.
    /// </summary>
    public class ButtonStateManager : IButtonStateManager
    {
        /// <summary>
        /// The dictionary key is the tag that will be set on a TouchScreenMenuButton as a way of categorizing it so it can be hidden, disabled, or enabled
        /// The dictionary value is the ButtonState that determines its default behavior
        /// </summary>
        public readonly Dictionary<ButtonHideIdentifier, ButtonState> DefaultButtonBehavior = new Dictionary<ButtonHideIdentifier, ButtonState>
        {
            { ButtonHideIdentifier.ActiveAcquisitionDevice_Buttons           ,  ButtonState.Enabled },
            { ButtonHideIdentifier.ActiveAcquisitionDevice_LoadFromFile      ,  ButtonState.Enabled },
            { ButtonHideIdentifier.ActiveAcquisitionDevice_MeasurementMenu   ,  ButtonState.Disabled },
            { ButtonHideIdentifier.ActiveAcquisitionDevice_ModeConfiguration ,  ButtonState.Enabled },
            { ButtonHideIdentifier.ActiveAcquisitionDevice_MoreDetailsButton ,  ButtonState.Enabled },
            { ButtonHideIdentifier.ActiveAcquisitionDevice_SaveToFile        ,  ButtonState.Enabled },
            { ButtonHideIdentifier.AnalysisMenu_Buttons                      ,  ButtonState.Hidden },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsGetDeltaApprox        ,  ButtonState.Disabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsGetMFWHM              ,  ButtonState.Disabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsPeaks                 ,  ButtonState.Enabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsStatistics            ,  ButtonState.Enabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsFitFunction           ,  ButtonState.Disabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsFFT                   ,  ButtonState.Hidden },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsMath                  ,  ButtonState.Hidden },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsPHIS                  ,  ButtonState.Disabled },
            { ButtonHideIdentifier.AnalysisMenu_ButtonsRulers                ,  ButtonState.Hidden },
            { ButtonHideIdentifier.AnalysisMenu_ButtonFrequencyCalculator    ,  ButtonState.Hidden },
            { ButtonHideIdentifier.AnalysisMenu_ButtonClosedLoopControl      ,  ButtonState.Hidden },
            { ButtonHideIdentifier.CalibrationMenu_Buttons                   ,  ButtonState.Hidden },
            { ButtonHideIdentifier.CalibrationMenu_ButtonCalibrateDevice                    ,  ButtonState.Hidden },
            { ButtonHideIdentifier.GraphicsMenu_ButtonRemoveTrace                           ,  ButtonState.Hidden },
            { ButtonHideIdentifier.CalibrationMenu_ButtonLoadFromFile                       ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonSaveToFile                         ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonDetailedCalibrationInformation     ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonAcquisitionNoiseMeasurement        ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonSensitivityNoiseMeasurement        ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonDarknoiseWithShutterCorrection     ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonDarknoiseMeasurement               ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonSensitivityMeasurement             ,  ButtonState.Enabled },
            { ButtonHideIdentifier.CalibrationMenu_ButtonWavelengthCalibration              ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonPalette                               ,  ButtonState.Hidden },
            { ButtonHideIdentifier.CalibrationMenu_ButtonWavelengthCalibrationDetails       ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_Buttons                ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonLoadFromFile                  ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonLoadSpecial                   ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonSaveToFile                    ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonSaveSpecial                   ,  ButtonState.Disabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonPrint                         ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonDetails                       ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonSendToTLSuite                 ,  ButtonState.Enabled },
            { ButtonHideIdentifier.DataManagementMenu_ButtonSendToClipboard               ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_Buttons                     ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonsAutoScale            ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonChangeUnit            ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonDeleteAnalysisResults ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonDuplicateTrace        ,  ButtonState.Disabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonFilterMode            ,  ButtonState.Hidden },
            { ButtonHideIdentifier.GraphicsMenu_ButtonEffectiveBandwidth    ,  ButtonState.Hidden },
            { ButtonHideIdentifier.GraphicsMenu_ButtonHideGraphicObject     ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonHideHorizontalMarker  ,  ButtonState.Enabled },
            { ButtonHideIdentifier.GraphicsMenu_ButtonHideText1             ,  ButtonState.Hidden },
            { ButtonHideIdentifier.GraphicsMenu_ButtonHideText2             ,  ButtonState.Disabled }
        };

        /// <summary>
        /// This class that implements the actual state-management behaviors and keeps track of what state the app is in
        /// </summary>
        public ButtonStateManager(ISoftwareStateManager softwareState)
        {
            this.m_currentState = softwareState;
        }
  
        private readonly ISoftwareStateManager m_currentState;

        /// <summary>
        /// disable or enable all of the given buttons
        /// </summary>
        public void DisableOrEnableAllButtons(TouchScreenMenuButton[] buttons, bool enable, string reasonIfDisable)
        {
            foreach (TouchScreenMenuButton button in buttons)
            {
                button.Enable(enable, reasonIfDisable);
            }
        }

        /// <summary>
        /// The button follows the active acquisition device's series rules; with no active device
        /// it is hidden.
        /// </summary>
        public ButtonState GetButtonStateForActiveAcquisitionDevice(TouchScreenMenuButton button)
        {
            IAcquisitionDevice device = m_currentState.GetActiveIAcquisitionDevice();
            if (device != null)
            {
                return GetButtonStateFromGivenInstrumentSeriesIdentifier(device.GetSeriesIdentifier(), button);
            }
            else
            {
                return ButtonState.Hidden;
            }
        }

        /// <summary>
        /// The button follows the active spectrum device's series rules; with no active device it
        /// is hidden.
        /// </summary>
        public ButtonState GetButtonStateForActiveSpectrumDevice(TouchScreenMenuButton button)
        {
            ISpectrumDevice device = m_currentState.GetActiveISpectrumDevice();
            if (device != null)
            {
                return GetButtonStateFromGivenInstrumentSeriesIdentifier(device.GetSeriesIdentifier(), button);
            }
            else
            {
                return ButtonState.Hidden;
            }
        }

        /// <summary>
        /// Checks to see how a given button must be set given the active trace's current state
        /// </summary>
        public ButtonState GetButtonStateForActiveTrace(TouchScreenMenuButton button)
        {
            // ActiveTrace is checked for null before the lookup, so an empty collection gives
            // Disabled rather than reaching GetButtonStateForSpecificTrace.
            ITraceCollection activeTraceCollection = m_currentState.GetActiveTraceCollection();
            if (activeTraceCollection != null && activeTraceCollection.ActiveTrace() != null)
                return GetButtonStateForSpecificTrace(activeTraceCollection.ActiveTrace(), button);
            else
                return ButtonState.Disabled; //default to disabled---there's no active trace to determine settings from
        }

        /// <summary>
        /// Takes the most permissive state over all attached devices, relying on the ButtonState
        /// ordering Hidden &lt; Disabled &lt; Enabled that the &gt; comparison uses. Example: one
        /// device gives Hidden and another Disabled, so the result is Disabled. With no devices the
        /// result is Hidden.
        /// </summary>
        public ButtonState GetButtonStateForAllAcquisitionDevices(TouchScreenMenuButton button)
        {
            IAcquisitionDevice[] devices = m_currentState.GetAllAttachedAcquisitionDevices();
            ButtonState buttonState = ButtonState.Hidden;

            if (devices == null || devices.Length == 0)
                return buttonState;

            foreach (var device in devices)
            {
                // Null entries are skipped and do not count toward the result; if all are null the
                // result stays Hidden.
                if (device == null) continue;
                ButtonState deviceState = GetButtonStateFromGivenInstrumentSeriesIdentifier(device.GetSeriesIdentifier(), button);
                //if there is any instance where it should be visible, make it so for all visibilities
                if(deviceState > buttonState)
                    buttonState = deviceState;
            }
            return buttonState;
        }

        /// <summary>
        /// Same most-permissive merge as for acquisition devices; a null or empty array yields
        /// Hidden.
        /// </summary>
        public ButtonState GetButtonStateForAllSpectrumDevices(TouchScreenMenuButton button)
        {
            ISpectrumDevice[] devices = m_currentState.GetAllAttachedSpectrumDevices();
            ButtonState buttonState = ButtonState.Hidden;

            if (devices != null)
            {
                foreach (var device in devices)
                {
                    if (device == null) continue;
                    ButtonState deviceState = GetButtonStateFromGivenInstrumentSeriesIdentifier(device.GetSeriesIdentifier(), button);
                    //if there is any instance where it should be visible, make it so for all visibilities
                    if (deviceState > buttonState)
                        buttonState = deviceState;
                }
                return buttonState;
            }
            return ButtonState.Hidden;
        }

        /// <summary>
        /// Merges the states of the visible traces, most permissive wins. A missing or empty
        /// collection gives Enabled, unlike the device lookups, which give Hidden.
        /// </summary>
        public ButtonState GetButtonStateForCurrentViewTraces(TouchScreenMenuButton button)
        {
            ITraceCollection traces = m_currentState.GetActiveTraceCollection();
            ButtonState buttonState = ButtonState.Hidden;

            if (traces != null)
            {
                bool empty = true;
                foreach (ITrace trace in traces)
                {
                    // Set before the null check, so a collection holding only null traces counts
                    // as non-empty and returns Hidden.
                    empty = false;
                    if (trace == null) continue;
                    ButtonState traceState = GetButtonStateForSpecificTrace(trace, button);
                    //if there is any instance where it should be visible, make it so for all visibilities
                    if (traceState > buttonState)
                        buttonState = traceState;
                }
                if (empty == false)
                    return buttonState;
                else
                    return ButtonState.Enabled;  //default to enabled---there are no traces to determine settings from
            }
            else
            {
                return ButtonState.Enabled;  //default to enabled---there are no traces to determine settings from
            }
        }

        /// <summary>
        /// Same merge as for the current view traces, with one difference: here a collection of
        /// only null traces counts as empty and gives Enabled.
        /// </summary>
        public ButtonState GetButtonStateForInterferogramTraces(TouchScreenMenuButton button)
        {
            ITraceCollection traces = m_currentState.GetInterferogramTraces();
            ButtonState buttonState = ButtonState.Hidden;

            if (traces != null)
            {
                bool empty = true;
                foreach (ITrace trace in traces)
                {
                    if (trace == null) continue;
                    // Set after the null check, so null entries do not mark the collection as
                    // non-empty.
                    empty = false;
                    ButtonState traceState = GetButtonStateForSpecificTrace(trace, button);
                    //if there is any instance where it should be visible, make it so for all visibilities
                    if (traceState > buttonState)
                        buttonState = traceState;
                }
                if (empty == false)
                    return buttonState;
                else
                    return ButtonState.Enabled;  //default to enabled---there are no traces to determine settings from
            }
            else
            {
                return ButtonState.Enabled;  //default to enabled---there are no traces to determine settings from
            }
        }

        /// <summary>
        /// See if a button should be hidden or disabled based on the series identifier of the trace's spectrum
        /// </summary>
        public ButtonState GetButtonStateForSpecificTrace(ITrace trace, TouchScreenMenuButton button)
        {
            // A trace or spectrum that is null, or a series identifier that is empty, falls back
            // to the default table instead of the plugin rules.
            string instrumentSeriesIdentifier = trace?.Spectrum?.SeriesIdentifier;
            //use series identifier to find the associated SpectrumDevicePlugin, and retrieve the device-specific buttons from there
            if (!string.IsNullOrEmpty(instrumentSeriesIdentifier))
            {
                return GetButtonStateFromGivenInstrumentSeriesIdentifier(instrumentSeriesIdentifier, button);
            }
            //get button default from dictionary
            ButtonState buttonState;
            if (!DefaultButtonBehavior.TryGetValue(button.ButtonHideTag, out buttonState))
            {
                buttonState = ButtonState.Disabled;  //default to disabled---this button is not listed in the above dictionary
            }
            return buttonState;
        }

        /// <summary>
        /// Only acts on a state change. Hiding or disabling returns early, so one call never both
        /// hides and disables a button.
        /// </summary>
        public void SetButtonToState(TouchScreenMenuButton button, ButtonState buttonState)
        {
            //if it's hidden, hide it if that state has changed
            if (buttonState == ButtonState.Hidden && button.Visible == true)
            {
                button.Visible = false;
                return;
            }
            else if (buttonState == ButtonState.Disabled && button.Enabled == true)
            {
                button.Disable("This Feature is Disabled for the Associated Device");
                return;
            }
            else if (buttonState == ButtonState.Enabled && button.Enabled == true && button.Visible == false)
            {
                // Makes a hidden button visible only if it is still enabled. A button already
                // disabled here is not re-enabled.
                button.Visible = true;
            }

    }

    /// <summary>
    /// The plugin rule for this button's tag takes precedence; the first matching key wins. A
    /// missing plugin, or a tag absent from both the plugin and the default table, gives Disabled.
    /// </summary>
    public ButtonState GetButtonStateFromGivenInstrumentSeriesIdentifier(string instrumentSeriesIdentifier, TouchScreenMenuButton button)
        {
            //find the associated SpectrumDevicePlugin
            ISpectrumDevicePlugin spectrumPlugin = m_currentState.GetSpectrumDevicePlugin(instrumentSeriesIdentifier);
            //use series identifier to find the associated SpectrumDevicePlugin, and retrieve the device-specific buttons from there
            if (spectrumPlugin != null)
            {
                //for each of the device button identifier, button comparisons
                foreach (var deviceSpecificButton in spectrumPlugin.GetDeviceSpecificButtons(instrumentSeriesIdentifier))
                {
                    if (deviceSpecificButton.Key.Equals(button.ButtonHideTag))
                    {
                        return deviceSpecificButton.Value;
                    }
                }
            }
            //get button default from dictionary
            ButtonState buttonState;
            if (!DefaultButtonBehavior.TryGetValue(button.ButtonHideTag, out buttonState))
            {
                buttonState = ButtonState.Disabled;  //default to disabled---this button is not listed in the above dictionary
            }
            return buttonState;
        }

    }
}
