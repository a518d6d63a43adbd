/*
 * Holds one detector status snapshot as public boolean fields: an all-clear flag plus five
 * condition flags, with no logic linking them.
 */
namespace SelteTia
{
    public class DetectorStatusFlagsOSA
    {
        public bool noFlags;
        
        public bool biasOverload;
        
        public bool pdTempOverload;
        
        public bool dacError;
        
        public bool attenuatorMoving;
        
        public bool filterActiveAntiAliasing;

        /// <summary>
        /// A new instance reads as all-clear: noFlags is true and the five condition flags are
        /// false.
        /// </summary>
        public DetectorStatusFlagsOSA()
        {
            noFlags = true;
            biasOverload = false;
            pdTempOverload = false;
            dacError = false;
            attenuatorMoving = false;
            filterActiveAntiAliasing = false;
        }
    }
}
