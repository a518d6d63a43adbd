using System;
using FTSUserInterface;
using FTSUserInterface.Controls;
using FTSUserInterface.Services;
using RalleLin.Devices;

namespace FTSGUIController
{
   /// <summary>
   /// Content controller for reference menu
   /// </summary>
   internal class Main_ReferenceMenuController : SubMenuController
   {
      /// <summary>
      /// Instantiate a new subMenu controller with the provided data
      /// </summary>
      /// <param name="curState">the user interface entities with which the subMenu user inputs will interact</param>
      /// <param name="buttonStateManager"></param>
      public Main_ReferenceMenuController(ISoftwareStateManager curState, IButtonStateManager buttonStateManager) : base(curState, buttonStateManager)
      { }

      #region Method hooks from base class
      /// <summary>
      /// Enable and disable menu items based on the software state.
      /// </summary>
      protected override void UpdateMenuItems()
      {
         // Referencing
         UpdateButtonOnAnySpectrumTrace(m_view.tsbReferenceFit, "there is no Data to Fit");
         UpdateButtonOnAnySpectrumTrace(m_view.tsbBaseline, "there is no data to which to Fit a Baseline");

         UpdateMeasurementAssistantButton(m_view.tsbMeasurementAssistant);

         m_view.tsbReferenceDatabase.Enabled = true;

         // Runs after UpdateMeasurementAssistantButton so that a missing acquisition device
         // disables the button whatever that method set.
         if (m_currentState.GetActiveISpectrumDevice() as IAcquisitionDevice == null)
         {
            m_view.tsbMeasurementAssistant.Disable("no Device exists");
         }

         GC.KeepAlive(this);
      }
      #endregion Method hooks from base class

      /// <summary>
      /// Update a measurement control button.
      /// </summary>
      /// <param name="button">the button to enable or disable</param>
      private void UpdateMeasurementAssistantButton(TouchScreenMenuButton button)
      {
         // Only devices that support the measurement assistant show the button; for a virtual one
         // it stays visible but disabled.
         if (m_currentState.GetActiveISpectrumDevice() is RalleLin.IDeviceWithMeasurementAssistant)
         {
            button.Visible = true;

            if (IsVirtualOSA)
            {
               button.Disable("Device is virtual");
            }
            else
            {
               button.Enabled = true;
            }
         }
         else
         {
            button.Visible = false;
            button.Enabled = false;
         }

         // Applied after the visibility and enable rules, so the device-specific state from the
         // button state manager takes the last word.
         m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForActiveSpectrumDevice(button));
         GC.KeepAlive(this);
      }
   }
}
