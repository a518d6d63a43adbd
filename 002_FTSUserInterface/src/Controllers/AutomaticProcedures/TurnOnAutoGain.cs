/*
 * Step that switches every non-reference channel of the gain-switchable device back to automatic
 * gain and leaves reference channels as they are, reporting the outcome in OutputMessage.
 */
using System;
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    internal class TurnOnAutoGain : BaseStep
    {
        public IMultipleChannelGainSwitchableDevice _gainDevice;
        public TurnOnAutoGain(IMultipleChannelGainSwitchableDevice activeDevice) 
        {
            _gainDevice = activeDevice;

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
            if (_gainDevice == null)
            {
                OutputMessage = "This functionality is only available for Redstone devices";
                return false; 
            }
            try
            {
                
                foreach (var gainSwitchableChannel in _gainDevice.GainSwitchableChannels)
                {
                    // Reference channels are skipped, so their gain mode stays unchanged.
                    if (!gainSwitchableChannel.IsReferenceChannel())
                    {
                        gainSwitchableChannel.Gain.Automatic = true;
                    }
                }
                OutputMessage = "Device was successfully set to automatic gain mode.";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown in the loop fails the step, and its full text, including
                // the stack trace, goes into OutputMessage; channels already switched before the
                // exception stay automatic.
                OutputMessage = "Failed to configure device because: " + ex;
                return false;
            }
        }
    }

}
