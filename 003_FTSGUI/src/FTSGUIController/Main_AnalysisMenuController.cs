/*
 * Enables, disables or hides the buttons of the Analysis submenu from the software state: the
 * current display view, whether traces hold data, whether calibrated traces exist, which devices
 * are attached and the user experience level. UpdateMenuItems is the override that the base
 * class's Update runs, either directly on the UI thread or through BeginInvoke, and it sends each
 * button to a helper chosen by what that analysis needs. Most helpers first set Enabled with a
 * reason message and then pass the button to the button state manager, with a state the manager
 * derives from the interferogram or current-view traces. The ORR helper picks its own target state
 * instead. Every state check goes through base-class properties that query the state manager on
 * each read.
 */
using System;
using System.Linq;
using FTSGUI;
using FTSUserInterface.Controls;
using RalleLin;
using RalleLin.Settings;
using System.Windows.Forms;
using RalleLin.Plugins;
using System.Runtime.InteropServices;
using FTSUserInterface.Services;

namespace FTSGUIController
{
    internal partial class Main_AnalysisMenuController : SubMenuController
    {
        #region public methods

        /// <summary>
        /// Only forwards both managers to the base class; m_view is dereferenced in
        /// UpdateMenuItems, so a view must be registered before the first update.
        /// </summary>
        public Main_AnalysisMenuController(ISoftwareStateManager curState, IButtonStateManager buttonStateManager)
            :base(curState, buttonStateManager)
        { }

        #endregion public methods
        #region protected methods
        /// <summary>
        /// Updates the Button Enable-Status of the 'Analysis' Menu contained in the 'Main' Menu
        /// Thread safe - User Thread updates the UI Thread.
        /// </summary>
        protected override void UpdateMenuItems()
        {
            // Wavemeter and Coherence share the interferogram rule, so they can be enabled while
            // any view is shown.
            UpdateInterferogramAnalysis(m_view.tsbWavemeter);           
            UpdateInterferogramAnalysis(m_view.tsbCoherence);           
            // Power and OSNR share the power-calibrated rule.
            UpdatePowerAnalysis(m_view.tsbPower);
            // Statistics has no view restriction; it only needs array data in the traces of the
            // current view.
            UpdateButtonOnAnyArrayTrace(m_view.tsbStatistics);        
            UpdateCurveFitAnalysis(m_view.tsbCurveFitAnalysis);
            // Peak and Valley tracking share one helper that makes no state manager call, so these
            // buttons keep only the Enabled value set there.
            UpdatePeakTrackAnalysis(m_view.tsbPeakTracking);
            UpdatePeakTrackAnalysis(m_view.tsbValleyTracking);
            UpdateColorAnalysis(m_view.tsbColor);
            UpdatePowerAnalysis(m_view.tsbOSNR);

            // ORR is shown only in service mode; in any other mode it is hidden.
            UpdateORRAnalysis(m_view.tsbORR);

            // Time series needs at least one attached spectrum or single-value device; the same
            // message is passed in both branches.
            if (m_currentState.ExistsAttachedSpectrumDevices() ||
                m_currentState.ExistsAttachedSingleValueDevices())
            {
                m_view.tsbTimeSeries.Enable(true, "No Device to Collect Data from exists");
            }
            else
            {
                m_view.tsbTimeSeries.Enable(false, "No Device to Collect Data from exists");
            }

            GC.KeepAlive(this);
        }

        #endregion protected methods
        #region private methods

        /// <summary>
        /// Clears both Enabled and Visible, so the button is neither usable nor shown.
        /// </summary>
        private void HideButton(ToolStripButton btn)
        {
            btn.Enabled = false;
            btn.Visible = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True only for EmissionSpectrum; any other spectrum type yields false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSpectrum(ITrace trace)
        {
            bool returnvar;
            SpectrumType spectrumType = trace.TypeOfSpectrum;
            returnvar = SpectrumType.EmissionSpectrum == spectrumType;
            
            GC.KeepAlive(this);
            return returnvar;
        }

        /// <summary>
        /// Interferogram analyses read the interferogram traces whatever view is shown, so the
        /// button only needs an interferogram holding data.
        /// </summary>
        private void UpdateInterferogramAnalysis(TouchScreenMenuButton button)
        {
            if (!this.ExistsInterferogram)
            {
                button.Disable("no Interferogram Data exists");
            }
            else
            {
                button.Enabled = true;
            }

            // The state manager's result for interferogram traces is applied after the Enabled
            // value set above.
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForInterferogramTraces(button));

            GC.KeepAlive(this);
        }

        private void UpdatePowerAnalysis(TouchScreenMenuButton button)
        {
            // Checks run in order of view, data, then calibration, so the message names the first
            // unmet condition; for example, the spectrum view with empty traces gives "no Trace
            // Data exists" without the calibration check.
            if (!this.IsInSpectrumView)
            {
                button.Disable("this Analysis tool is only Available in Spectrum view");
            }
            else if (!this.ExistsData)
            {
                button.Disable("no Trace Data exists");
            }
            else if (!this.ExistsPowerCalibratedData)
            {
                
                button.Disable("no Power Calibrated Trace exists");
            }
            else
            {
                button.Enabled = true;                
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForCurrentViewTraces(button));
            
            GC.KeepAlive(this);
        }

        private void UpdateCurveFitAnalysis(TouchScreenMenuButton button)
        {
            if (!this.IsInSpectrumView)
            {
                button.Disable("this Analysis tool is only Available in Spectrum view");
            }
            else
            {
                // The delegated helper already applies the state manager to this button, so in the
                // spectrum view the state is set twice.
                this.UpdateButtonOnAnyArrayTrace(this.m_view.tsbCurveFitAnalysis);
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForCurrentViewTraces(button));
            
            GC.KeepAlive(this);
        }      

        private void UpdatePeakTrackAnalysis(TouchScreenMenuButton button)
        {
            if (!this.IsInSpectrumView)
            {
                button.Disable("this Analysis tool is only Available in Spectrum view");
            }
            else if (!this.ExistsData)
            {
                button.Disable("no trace data exists");
            }
            else
            {
                button.Enabled = true;              
            }
            GC.KeepAlive(this);
        }

        private void UpdateColorAnalysis(TouchScreenMenuButton button)
        {
            if (!this.IsInSpectrumView)
            {
                button.Disable("this Analysis tool is only Available in Spectrum view");
            }
            else if (!this.ExistsVisibleCalibratedData)
            {                    
                    button.Disable("no calibrated trace covering the entire visible range exists");                
            }
            else
            {
                button.Enabled = true;                
            }
            GC.KeepAlive(this);
        }

        private void UpdateORRAnalysis(TouchScreenMenuButton button)
        {
            RalleLin.Plugins.ButtonState targetState;

            // Outside service mode every check is skipped and the button is hidden; for example,
            // service mode in the interferogram view leaves it visible but Disabled.
            if (this.IsInSpectrumView == false && IsInServiceMode == true)
            {
                button.Visible = true;
                button.Disable("this Analysis tool is only Available in Spectrum view");
                targetState = RalleLin.Plugins.ButtonState.Disabled;
            }
            else if (this.ExistsData == false && IsInServiceMode == true)
            {
                button.Visible = true;
                button.Disable("no trace data exists");
                targetState = RalleLin.Plugins.ButtonState.Disabled;
            }
            else if (IsInServiceMode == true)
            {
                button.Visible = true;
                button.Enabled = true;
                targetState = RalleLin.Plugins.ButtonState.Enabled;
            }
            else
            {
                button.Visible = false;
                button.Enabled = false;
                targetState = RalleLin.Plugins.ButtonState.Hidden;                
            }

            // An explicit state rather than one computed by the manager, so Hidden is enforced
            // outside service mode.
            m_buttonStateManager.SetButtonToState(button, targetState);
            
            GC.KeepAlive(this);
        }

        #endregion private methods
    }
}
