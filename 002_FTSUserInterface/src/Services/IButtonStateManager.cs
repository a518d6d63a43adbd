/*
 * Works out the state of touch-screen menu buttons. Each query judges a button against one scope:
 * one given trace, the active trace, the interferogram traces, the traces in the current view, the
 * active spectrum or acquisition device, or all spectrum or acquisition devices. Two members set
 * state directly. One of them enables or disables a whole array of buttons and takes a reason used
 * when disabling.
 */
using FTSUserInterface.Controls;
using RalleLin;
using RalleLin.Plugins;

namespace FTSUserInterface.Services
{
    public interface IButtonStateManager
    {
        ButtonState GetButtonStateForSpecificTrace(ITrace trace, TouchScreenMenuButton button);
        ButtonState GetButtonStateForActiveTrace(TouchScreenMenuButton button);
        ButtonState GetButtonStateForInterferogramTraces(TouchScreenMenuButton button);
        ButtonState GetButtonStateForCurrentViewTraces(TouchScreenMenuButton button);
        ButtonState GetButtonStateForActiveSpectrumDevice(TouchScreenMenuButton button);
        ButtonState GetButtonStateForActiveAcquisitionDevice(TouchScreenMenuButton button);
        ButtonState GetButtonStateForAllSpectrumDevices(TouchScreenMenuButton button);
        ButtonState GetButtonStateForAllAcquisitionDevices(TouchScreenMenuButton button);
        void DisableOrEnableAllButtons(TouchScreenMenuButton[] buttons, bool enable, string reasonIfDisable);
        void SetButtonToState(TouchScreenMenuButton button, ButtonState buttonState);
    }
}
