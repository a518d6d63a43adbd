/*
 * Step that switches every non-reference channel of the gain-switchable device to manual gain and
 * leaves reference channels as they are, reporting the outcome in OutputMessage.
 */
using System;
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    internal class TurnOffAutoGain : BaseStep
    {
        public IMultipleChannelGainSwitchableDevice gainSwitchableDevice;
        public TurnOffAutoGain(IMultipleChannelGainSwitchableDevice activeDevice) 
        {
            this.gainSwitchableDevice = activeDevice;
        }

        public override string InstructionToUser
        {
            get { return "Configuring device"; }
        }

        public override string Status { get; set; }

        public override string OutputMessage { get; set; }

        public override bool DoInstruction()
        {
            // A null device fails with a message instead of throwing.
            if (gainSwitchableDevice == null)
            {
                OutputMessage = "This functionality is only available for OSA devices";
                return false;
            }
            try
            {
                foreach (var gainSwitchableChannel in gainSwitchableDevice.GainSwitchableChannels)
                {
                    // Reference channels are skipped, so their gain mode stays unchanged.
                    if (!gainSwitchableChannel.IsReferenceChannel())
                    {
                        gainSwitchableChannel.Gain.Automatic = false;
                    }
                }
                OutputMessage = "Device was successfully set to manual gain mode.";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown in the loop fails the step, and its full text, including
                // the stack trace, goes into OutputMessage; channels already switched before the
                // exception stay in manual mode.
                OutputMessage = "Failed to configure device because: " + ex;
                return false;
            }
        }
    }

}
