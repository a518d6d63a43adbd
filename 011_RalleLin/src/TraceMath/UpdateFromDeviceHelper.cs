/*
 * Shared checks for operations fed by device data. It decides whether a newly acquired spectrum
 * belongs to the owner, by instrument serial and channel, and verifies that real-time settings are
 * present.
 */
namespace RalleLin.TraceMath
{
    using Data;

    internal sealed class UpdateFromDeviceHelper
    {
        private IOperationWithDataFromDevice owner;

        public UpdateFromDeviceHelper(IOperationWithDataFromDevice owner)
        {
            if (owner == null)
            {
                throw new System.ArgumentNullException("owner", "The name of the operation to check must not be null.");
            }

            this.owner = owner;
        }

        public bool ShouldUpdate(TraceDataWithArray newData)
        {
            if (newData == null)
                return false;

            // An owner without a serial accepts every spectrum. With a serial, both serial and
            // channel index must match, so channel 2 data is ignored by an owner set to channel 0.
            if (string.IsNullOrEmpty(owner.Serial))          
                return true;

            if (owner.Serial.Equals(newData.GetSpectrum().InstrumentSerial))
                return owner.ChannelIndex.Equals(newData.GetSpectrum().ChannelIndex);

            return false;
        }

        public void CheckParameters(ITraceMathSettings settings)
        {
            if (settings == null)
                throw new CalculationFailureException("Cannot update data from the device, the settings are null.");
            // Only RealTimeMathSettings carry the updated spectrum that the owner's DoMath reads.
            if (!(settings is RealTimeMathSettings))
                throw new CalculationFailureException("Cannot update data from the device, the settings are not valid in real-time mode.");
        }

        public void CheckParameters(ITraceMathArgument output, ITraceMathSettings settings)
        {
            if (output == null)            
              throw new CalculationFailureException("There seems to be an error in the code, the first argument to " + owner.Name + " is not set.");

            CheckParameters(settings);
        }
    }
}
