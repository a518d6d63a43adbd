using FTSUserInterface;
using FTSUserInterface.Controls;
using FTSUserInterface.Services;
using System;
using System.Linq;

namespace FTSGUIController
{
   /// <summary>
   /// Contains contents to fill out the menus found in FTSGUI.Main Form.
   /// </summary>
   internal class Main_MathMenuController : SubMenuController
   {

      /// <summary>
      /// Instantiate a new subMenu controller with the provided data
      /// </summary>
      /// <param name="curState">the user interface entities with which the subMenu user inputs will interact</param>
      /// <param name="buttonStateManager"></param>
      public Main_MathMenuController(ISoftwareStateManager curState, IButtonStateManager buttonStateManager) : base(curState, buttonStateManager)
      { }

      #region Method hooks from base class
      /// <summary>
      /// Enable and disable menu items based on the software state
      /// </summary>
      protected override void UpdateMenuItems()
      {
         // Math is allowed in the four spectrum and interferogram views, raw ones included; any
         // other view disables the whole menu.
         if (!IsInSpectrumView && !IsInInterferogramView && !IsInRawInterferogramView && !IsInRawSpectrumView)
         {
            m_view.tsbSpectrumMath.Enable(false, "Math is only enabled in Spectrum and Interferogram views");
         }
         else
         {
            m_view.tsbSpectrumMath.Enable(true, "");
         }

         // Enable and disable trace modification tools
         UpdateButtonOnAnyArrayTrace(m_view.tsbCutTrace);
         UpdateButtonOnAnyArrayTrace(m_view.tsbZeroOut);
         UpdateButtonOnAnyArrayTrace(m_view.tsbSmooth);
         UpdateButtonOnAnyArrayTrace(m_view.tsbDerivative);
         UpdateMathOperationOnActiveArrayTrace(m_view.tsbInvert);
         UpdateMathOperationOnActiveArrayTrace(m_view.tsbAddNoise);
         UpdateMathOperationOnActiveArrayTrace(m_view.tsbResample);

         UpdateButtonOnlyInSpectrumView(m_view.tsbCreateBlackbody);
         UpdateStitch(m_view.tsbStitch);
         UpdateCurveFit(m_view.tsbCurveFit);

         UpdateButtonOnlyInServiceMode(m_view.tsbConvolveTrace);

         // Enable or disable the interferogram conversion and apodization tools
         bool shouldShowIgramSpecificOps = UpdateButtonOnAnyInterferogramTrace(m_view.tsbCalculateSpectrum, "there is no Interferogram to Convert");
         // The OR keeps the earlier result, so the separator shows if either conversion or
         // apodization applies; the call on the left always runs so the apodize button is always
         // updated.
         shouldShowIgramSpecificOps = UpdateButtonOnAnyInterferogramTrace(m_view.tsbApodize, "there is no Data to Apodize") || shouldShowIgramSpecificOps;

         UpdatePhaseCorrection(m_view.tsbPhaseCorrectInterferogram);
         // The separator is set directly here; UpdateIgramSeparator does the same work.
         m_view.sepIgramMath.Visible = shouldShowIgramSpecificOps;
         GC.KeepAlive(this);

         UpdateUndo(m_view.tsbUndo);
         UpdateRedo(m_view.tsbRedo);
      }
      #endregion Method hooks from base class

      protected void UpdatePhaseCorrection(TouchScreenMenuButton button)
      {
         // Enable or disable phase correction
         if (IsInServiceMode)
         {
            UpdateMathOperationOnActiveInterferogramTrace(button);
         }
         else
         {
            // Outside service mode the button is hidden as well as disabled, not just greyed out.
            button.Visible = false;
            button.Enabled = false;
         }
         GC.KeepAlive(this);
      }

      protected void UpdateButtonOnlyInServiceMode(TouchScreenMenuButton button)
      {
         if (IsInServiceMode)
         {
            UpdateButtonOnAnyArrayTrace(button);
         }
         else
         {
            button.Visible = false;
            button.Enabled = false;
         }
         GC.KeepAlive(this);
      }

      protected void UpdateButtonOnlyInSpectrumView(TouchScreenMenuButton button)
      {
         // Raw spectrum view counts as spectrum view here, unlike Stitch and Curve Fit, which
         // accept only the processed spectrum view.
         if (!IsInSpectrumView && !IsInRawSpectrumView)
         {
            button.Disable("this function is only available in Spectrum view.");
         }
         else
         {
            button.Enabled = true;
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Enable / Disable button based on active Trace state
      /// </summary>
      /// <param name="button">the button to enable or disable</param>
      private void UpdateMathOperationOnActiveArrayTrace(TouchScreenMenuButton button)
      {
         // A busy device only blocks the tool when the active trace is not fixed, since only then
         // can its data change under the operation.
         if (IsActiveDeviceBusy && (!(GetCurrentTraceCollection().ActiveTrace().IsFix())))
         {
            button.Disable("the Active Trace is Updating");
         }
         else if (ActiveTraceIsEmpty)
         {
            button.Disable("the Active Trace is Empty");
         }
         else if (ActiveTraceIsFunction)
         {
            button.Disable("the Active Trace is a Function");
         }
         else
         {
            button.Enabled = true;
         }

         // The button state manager runs after the enable checks, so its state is applied last and
         // can override the result set above.
         m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveTrace(button));
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Enable / Disable button based on whether there is an undoable operation on active trace
      /// </summary>
      /// <param name="button">the button to enable or disable</param>
      private void UpdateUndo(TouchScreenMenuButton button)
      {
         // Undo and redo depth are read from the active trace collection, not from the current
         // view's collection.
         bool anyUndo = m_currentState.GetActiveTraceCollection().LevelsOfUndo() > 0;
         button.Enable(anyUndo, "there is no Operation to Undo");
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Enable / Disable button based on whether there is a redoable operation on active trace
      /// </summary>
      /// <param name="button">the button to enable or disable</param>
      private void UpdateRedo(TouchScreenMenuButton button)
      {
         bool anyUndo = m_currentState.GetActiveTraceCollection().LevelsOfRedo() > 0;
         button.Enable(anyUndo, "there is no Operation to Redo");
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Update button regarding Stitch state.  It must be enabled for more than 1 Trace to avail
      /// </summary>
      /// <param name="button">the button to update</param>
      private void UpdateStitch(TouchScreenMenuButton button)
      {
         if (!IsInSpectrumView)
         {
            button.Disable("this Math tool is only Available in Spectrum view");
            GC.KeepAlive(this);
            return;
         }

         // Reset to visible because other update paths in this menu can hide buttons.
         button.Visible = true;
         uint numberOfTracesWithData = 0;
         var curTraces = GetCurrentTraceCollection();
         // Counts traces holding real data; empty traces and function traces are not stitchable.
         // With three traces where one is empty and one is a function, the count is 1 and the
         // button stays disabled.
         for (ushort i=0; i<curTraces.Number; ++i)
         {
            var curTrace = curTraces.GetTrace(i);
            if (!(curTrace.Empty || curTrace.IsFunction))
            {
               ++numberOfTracesWithData;
            }
         }
         // Stitching joins traces, so at least two stitchable traces are needed.
         bool isEnoughTracesWithData = numberOfTracesWithData >= 2;
         button.Enable(isEnoughTracesWithData, "there must be at least two Traces with Stitchable contents");
         m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForCurrentViewTraces(button));
         GC.KeepAlive(this);
      }

      private void UpdateCurveFit(TouchScreenMenuButton button)
      {
         if (!IsInSpectrumView)
         {
            button.Disable("this Math tool is only Available in Spectrum view");
         }
         else
         {
            UpdateButtonOnAnyArrayTrace(button);
         }
      }

      /// <summary>
      /// Enable / Disable the interferogram math menu separator
      /// </summary>
      private void UpdateIgramSeparator(System.Windows.Forms.ToolStripSeparator sepIgramMath, bool shouldShow)
      {
         sepIgramMath.Visible = shouldShow;
         GC.KeepAlive(this);
      }
   }
}
