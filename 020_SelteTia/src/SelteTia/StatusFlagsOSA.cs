/*
 * Holds an instrument status snapshot as thirty public boolean fields: noFlags as an all-clear
 * marker and twenty-nine specific conditions. The fields are independent and the class has no
 * logic, so nothing keeps noFlags in step with the rest. A caller that sets refLow, for example,
 * must clear noFlags itself, or the object reports a condition and all-clear together.
 */
namespace SelteTia
{
    public class StatusFlagsOSA
    {
        /// <summary>
        /// Starts true; its value depends entirely on whoever fills in the other flags.
        /// </summary>
        public bool noFlags;
        
        public bool vsError;
        
        public bool refLow;
        
        public bool refHigh;
        
        public bool refWarmup;
        
        public bool refError;
        
        public bool biasError;
        
        public bool dcServoOverload;
        
        public bool detectorTemperatureOverload;
        
        public bool motorTimeout;
        
        public bool usbTransfer;
        
        public bool motorEndpointError;
        
        public bool aimingBeamOn;
        
        public bool dataError;
        
        public bool refAccuracy;
        
        public bool motorError;
        
        public bool shutterInMotion;
        
        public bool shutterError;
        
        public bool i2CEnvironmentError;
        
        public bool dacErrorSPIBus0;
        
        public bool dacErrorSPIBus1;
        
        public bool refOff;
        
        /// <summary>
        /// tbd1 through tbd5 are plain fields with the same false default as the named flags and no
        /// other handling in this class.
        /// </summary>
        public bool tbd1;
        
        public bool tbd2;
        
        public bool tbd3;
        
        public bool tbd4;
        
        public bool tbd5;
        
        public bool refNotMonochromatic;
        
        public bool missingPacket;
        
        public bool fpgaMemoryError;

        /// <summary>
        /// Only noFlags = true changes anything, since bool fields already start false; the other
        /// twenty-nine assignments restate that default.
        /// </summary>
        public StatusFlagsOSA()
        {
            noFlags = true;
            vsError = false;
            refLow = false;
            refHigh = false;
            refWarmup = false;
            refError = false;
            biasError = false;
            dcServoOverload = false;
            detectorTemperatureOverload = false;
            motorTimeout = false;
            usbTransfer = false;
            motorEndpointError = false;
            aimingBeamOn = false;
            dataError = false;
            refAccuracy = false;
            motorError = false;
            shutterInMotion = false;
            shutterError = false;
            i2CEnvironmentError = false;
            dacErrorSPIBus0 = false;
            dacErrorSPIBus1 = false;
            refOff = false;
            tbd1 = false;
            tbd2 = false;
            tbd3 = false;
            tbd4 = false;
            tbd5 = false;
            refNotMonochromatic = false;
            missingPacket = false;
            fpgaMemoryError = false;
        }
    }
}
