using System;

using FTSGUI;
using FTSUserInterface.Controls;
using RalleLin;
using RalleLin.Settings;
using System.Diagnostics;
using RalleLin.Plugins;
using System.Windows.Forms;
using FTSUserInterface.Services;
using RalleLin.Threading;
using System.Runtime.InteropServices;

namespace FTSGUIController
{
    /// <summary>
    /// base class for the submenu controllers responsible for the main menu system
    /// </summary>
    internal abstract class SubMenuController : IDisplayAwareController
    {
        #region protected members

        /// <summary>
        /// reference to the FTSGUI.Main_Form.ucMainMenu shared by all submenu controllers
        /// </summary>
        protected MainMenuSystem m_view;

        /// <summary>
        /// reference to the current software state manager shared by all submenu controllers
        /// </summary>
        protected ISoftwareStateManager m_currentState;

        /// <summary>
        /// Shared by all menu controllers; every update helper ends by pushing the button's final
        /// state through it, so the view and the tracked state stay in step.
        /// </summary>
        protected IButtonStateManager m_buttonStateManager;

        /// <summary>
        /// reference to the IDisplay shared by all submenu controllers
        /// </summary>
        protected IDisplay m_display;        

        /// <summary>
        /// Runs only on the UI thread; Update marshals the call there when needed.
        /// </summary>
        abstract protected void UpdateMenuItems();

        #endregion protected members

        #region public methods

        /// <summary>
        /// Both managers are required; the view and display arrive later through RegisterView and
        /// RegisterDisplay, so Update must not run before RegisterView.
        /// </summary>
        public SubMenuController(ISoftwareStateManager softwareStateManager, IButtonStateManager buttonStateManager)
        {
            m_currentState = softwareStateManager;
            m_buttonStateManager = buttonStateManager;
        }

        /// <summary>
        /// Registers the MainMenuSystem on this object.
        /// </summary>
        /// <param name="view"></param>
        public virtual void RegisterView(MainMenuSystem view)
        { this.m_view = view; }

        /// <summary>
        /// Registers the IDisplay on this object.
        /// </summary>
        /// <param name="display"></param>
        public virtual void RegisterDisplay(IDisplay display)
        { this.m_display = display; }


        /// <summary>
        /// Updates the menu items of the MainMenuSystem
        /// Thread safe - User Thread updates the UI Thread.
        /// </summary>        
        public void Update()
        {
            // Touching ToolStrip controls off the UI thread is not allowed in Windows Forms, so
            // calls from worker threads are queued onto the menu strip's thread.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    // BeginInvoke does not wait, so the menu refresh runs after this method
                    // returns; it throws if the control's handle is not yet created or is already
                    // disposed.
                    m_view.tb_MainMenu.BeginInvoke((MethodInvoker)(UpdateMenuItems));
                }
                catch { /*we cant do anything if it throws - an error message is logged anyway*/ }
            }
            else
            {
                // Already on the UI thread, so the refresh runs at once.
                UpdateMenuItems();              
            }          
        }
        #endregion public methods

        #region protected methods

        /// <summary>
        /// Returns the trace collection corresponding to the current view.
        /// Throws if collection not initialized for the current view.
        /// </summary>
        /// <returns></returns>
        protected ITraceCollection GetCurrentTraceCollection()
        {
            // Only the five listed views have trace collections; any other view throws, and every
            // property built on this method inherits that.
            switch (m_currentState.CurrentDisplayView())
            {
                case DisplayView.Interferogram:
                    {
                        var returnvar = m_currentState.GetInterferogramTraces();
                        // Keeps this controller reachable until the call returns; the same pattern
                        // is repeated in every helper below.
                        GC.KeepAlive(this);
                        return returnvar;
                    }
                case DisplayView.Spectrum:
                    {
                        var returnvar = m_currentState.GetSpectrumTraces();
                        GC.KeepAlive(this);
                        return returnvar;
                    }
                case DisplayView.RawInterferogram:
                    {
                        var returnvar = m_currentState.GetRawInterferogramTraces();
                        GC.KeepAlive(this);
                        return returnvar;
                    }
                case DisplayView.RawSpectrum:
                    {
                        var returnvar = m_currentState.GetRawSpectrumTraces();
                        GC.KeepAlive(this);
                        return returnvar;
                    }
                case DisplayView.OscilloscopeSampling:
                    {
                        var returnvar = m_currentState.GetOscilloscopeSamplingTraces();
                        GC.KeepAlive(this);
                        return returnvar;
                    }
                default:
                    // Callers such as ExistsData and ActiveTraceIsEmpty propagate this exception,
                    // so only query them in one of the five views above.
                    throw new Exception("Traces not initialized for the current view.");
            }
            
        }

        protected void EnableButton(System.Windows.Forms.ToolStripButton button, [MarshalAs(UnmanagedType.U1)]  bool enable)
        {
            // Writing Enabled only when it changes avoids needless repaints of the tool strip.
            if (button.Enabled != enable)
            {
                button.Enabled = enable;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Return true if the current view is the spectrum view
        /// </summary>
        protected bool IsInSpectrumView
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                // Each view property asks the state manager again, so the result reflects the view
                // at the moment of the call.
                bool returnvar = m_currentState.CurrentDisplayView() == DisplayView.Spectrum;
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }

        /// <summary>
        /// Return true if the current view is the raw spectrum view
        /// </summary>
        protected bool IsInRawSpectrumView
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.CurrentDisplayView() == DisplayView.RawSpectrum;
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }

        /// <summary>
        /// Return true if the current view is the interferogram view
        /// </summary>
        protected bool IsInInterferogramView
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.CurrentDisplayView() == DisplayView.Interferogram;
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }

        /// <summary>
        /// Return true if the current view is the raw interferogram view
        /// </summary>
        protected bool IsInRawInterferogramView
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.CurrentDisplayView() == DisplayView.RawInterferogram;
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }        

        /// <summary>
        /// Returns true if experience mode is set to service mode
        /// </summary>
        protected bool IsInServiceMode
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                // Reads the global user settings, not the state manager, so changing the
                // experience level takes effect on the next update.
                bool returnvar = GlobalData.UserSettings().UserExperienceLevel == UserExperienceLevel.Service;
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }

        /// <summary>
        /// Returns true if the current device is a virtual OSA
        /// </summary>
        protected bool IsVirtualOSA
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool returnvar;
                ISpectrumDevice spectrumDevice = 
                    m_currentState.GetActiveISpectrumDevice();

                // The active device is passed through as returned; whether a missing device counts
                // as virtual is left to the state manager.
                returnvar = m_currentState.IsVirtualOSADevice(spectrumDevice);
                
                GC.KeepAlive(this);
                return returnvar;
            }
        }

        /// <summary>
        /// Returns true if there is at least one attached Spectrum Device
        /// </summary>
        protected bool ExistsAttachedSpectrumDevices
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.ExistsAttachedSpectrumDevices();
                GC.KeepAlive(this);
                return  returnvar;
            } 
        }

        /// <summary>
        /// Returns true if there is at least one attached Interferogram Device
        /// </summary>
        protected bool ExistsInterferogramDevice
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.ExistsInterferogramDevice();
                GC.KeepAlive(this);
                return returnvar;
            } 
        }

        /// <summary>
        /// Returns true if the active device is busy
        /// </summary>
        protected bool IsActiveDeviceBusy
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                bool returnvar = m_currentState.IsActiveDeviceBusy();
                GC.KeepAlive(this);
                return returnvar;
            } 
        }

        /// <summary>
        /// Returns true if any attached device is busy
        /// </summary>
        protected bool IsAnyDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool returnvar = m_currentState.IsAnyDeviceBusy();
                GC.KeepAlive(this);
                return returnvar;
            }
        }

        /// <summary>
        /// Returns true if the current device is enabled and that it has an alignment beam
        /// </summary>
        protected bool IsAlignmentBeamEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Checks the active device only; other attached devices are not considered.
                bool returnvar = m_currentState.IsEnabledAlign(m_currentState.GetActiveISpectrumDevice());
                GC.KeepAlive(this);
                return returnvar;
            }
        }

        

        /// <summary>
        /// Returns true if the script runner plugin is running a script.
        /// </summary>
        protected bool IsScriptRunning
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool returnvar = m_currentState.IsScriptRunning();
                GC.KeepAlive(this);
                return returnvar;
            }
        }

        /// <summary>
        /// Returns true if there is data in the current traces
        /// </summary>
        protected bool ExistsData
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                // Uses the collection for the current view, so this throws in views without
                // traces.
                bool returnvar = m_currentState.ExistsDataInTraceCollection(GetCurrentTraceCollection());
                GC.KeepAlive(this);
                return returnvar;
            } 
        }

        /// <summary>
        /// Returns true if array data exists in the current traces
        /// </summary>
        protected bool ExistsArrayData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Array data means non-functional traces; a collection holding only function
                // traces has data but no array data.
                bool returnvar = m_currentState.ExistsArrayDataInTraceCollection(GetCurrentTraceCollection());
                GC.KeepAlive(this);
                return returnvar;
            }
        }

        /// <summary>
        /// Unlike ExistsData, this does not depend on the current view's collection.
        /// </summary>
        protected bool ExistsInterferogram
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool returnvar = m_currentState.ExistsInterferogramInTraceCollection();
                GC.KeepAlive(this);
                return returnvar;
            }            
        }

        /// <summary>
        /// Returns true if any trace in the current traces is power calibrated
        /// </summary>
        protected bool ExistsPowerCalibratedData
        { 
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                // Loop through each non empty trace
                //     return true if this trace is power calibrated
                foreach (ITrace trace in GetCurrentTraceCollection().NonEmptyTraces())
                {
                    // Stops at the first power-calibrated trace; an empty collection gives false.
                    if (m_currentState.TraceIsPowerCalibrated(trace))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            } 
        }

        /// <summary>
        /// Returns true if some non-empty trace both covers the visible range and is calibrated.
        /// </summary>
        protected bool ExistsVisibleCalibratedData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Loop through each non empty trace
                //     return true if this trace is calibrated and covers the visible range

                foreach (ITrace trace in GetCurrentTraceCollection().NonEmptyTraces())
                {
                    // Both conditions must hold for the same trace; one trace covering the range
                    // and another being calibrated is not enough.
                    if( m_currentState.TraceCoversVisibleRange(trace) 
                        && m_currentState.TraceIsCalibrated(trace))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// Returns true if the active trace has no data
        /// </summary>
        protected bool ActiveTraceIsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Throws in views without a trace collection.
                bool returnvar = GetCurrentTraceCollection().ActiveTrace().Empty;
                GC.KeepAlive(this);
                return returnvar;
            }

        }

        /// <summary>
        /// Returns true if the active trace is non-empty and is a function.
        /// </summary>
        protected bool ActiveTraceIsFunction
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var activeTrace = GetCurrentTraceCollection().ActiveTrace();

                bool returnvar = false;
                // An empty trace is never reported as a function, whatever its IsFunction flag
                // says.
                if (!activeTrace.Empty)
                {
                    if (activeTrace.IsFunction)
                    {
                        returnvar = true;
                    }
                }

                GC.KeepAlive(this);
                return returnvar;
            }
        }

        /// <summary>
        /// returns true if the most recent measurment on trace was issued by an OSA-device
        /// </summary>
        protected bool ExistsDataFromOSA
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Checks every view's collection, not just the current one, so a result from any
                // view counts; every trace is checked, empty or not.
                ITraceCollection traceCollection = m_currentState.GetSpectrumTraces();
                for (uint i = 0; i < traceCollection.Number; ++i)
                {
                    if (m_currentState.IsTraceFromOSA(traceCollection.GetTrace(i)) == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                traceCollection = m_currentState.GetInterferogramTraces();
                for (uint i = 0; i < traceCollection.Number; ++i)
                {
                    if (m_currentState.IsTraceFromOSA(traceCollection.GetTrace(i)) == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                traceCollection = m_currentState.GetRawInterferogramTraces();
                for (uint i = 0; i < traceCollection.Number; ++i)
                {
                    if (m_currentState.IsTraceFromOSA(traceCollection.GetTrace(i)) == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                traceCollection = m_currentState.GetOscilloscopeSamplingTraces();
                for (uint i = 0; i < traceCollection.Number; ++i)
                {
                    if (m_currentState.IsTraceFromOSA(traceCollection.GetTrace(i)) == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                traceCollection = m_currentState.GetRawSpectrumTraces();
                for (uint i = 0; i < traceCollection.Number; ++i)
                {
                    if (m_currentState.IsTraceFromOSA(traceCollection.GetTrace(i)) == true)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                
                
                // Reached only when no trace in any of the five collections comes from an OSA.
                return false;
            }
        }

        protected void UpdateButtonOnAnyArrayTrace(TouchScreenMenuButton button)
        {
            // Checked in order: no data at all, then data that is only functional, so the message
            // names the first reason that applies.
            if (!ExistsData)
            {
                button.Disable("no Trace Data exists");
            }
            else if (!ExistsArrayData)
            {
                // ExistsArrayData is false here, so this disables the button with the given
                // reason.
                button.Enable(ExistsArrayData, "no Non-Functional Trace Data exists");
            }
            else
            {
                button.Enabled = true;
            }

            // The state manager has the last word and may override the enabled flag set above.
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForCurrentViewTraces(button));
                      
            GC.KeepAlive(this);
        }

        protected void UpdateButtonOnAnySpectrumTrace(TouchScreenMenuButton button, string strMessage)
        {
            // Outside both spectrum views the button is hidden rather than just disabled.
            if (!IsInSpectrumView && !IsInRawSpectrumView)
            {
                button.Visible = false;                
                button.Enabled = false;    
            }
            else
            {
                button.Visible = true;                

                // strMessage is shown as the reason when no array data exists.
                button.Enable(ExistsArrayData, strMessage);
                
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForCurrentViewTraces(button));
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The interferogram twin of UpdateButtonOnAnySpectrumTrace: outside the interferogram view
        /// the button is hidden. Returns whether the button ends up shown on its strip (Available,
        /// since Visible also reads false while the strip itself is not shown).
        /// </summary>
        protected bool UpdateButtonOnAnyInterferogramTrace(TouchScreenMenuButton button, string strMessage)
        {
            if (!IsInInterferogramView)
            {
                button.Visible = false;
                button.Enabled = false;
            }
            else
            {
                button.Visible = true;

                // strMessage is shown as the reason when no interferogram holds data.
                button.Enable(ExistsInterferogram, strMessage);
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForInterferogramTraces(button));

            GC.KeepAlive(this);
            return button.Available;
        }

        /// <summary>
        /// Like an operation on the active array trace, but the active trace must be an
        /// interferogram shown in the interferogram view.
        /// </summary>
        protected void UpdateMathOperationOnActiveInterferogramTrace(TouchScreenMenuButton button)
        {
            button.Visible = true;
            if (!IsInInterferogramView)
            {
                button.Disable("this Math tool is only Available in Interferogram view");
            }
            else if (IsActiveDeviceBusy && (!(GetCurrentTraceCollection().ActiveTrace().IsFix())))
            {
                button.Disable("the Active Trace is Updating");
            }
            else if (ActiveTraceIsEmpty)
            {
                button.Disable("the Active Trace is Empty");
            }
            else if (!GetCurrentTraceCollection().ActiveTrace().data.IsInterferogram())
            {
                button.Disable("the Active Trace is not an Interferogram");
            }
            else
            {
                button.Enabled = true;
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveTrace(button));
            GC.KeepAlive(this);
        }
        #endregion protected methods

    };
}
