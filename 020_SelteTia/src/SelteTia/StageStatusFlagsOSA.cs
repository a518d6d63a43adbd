/*
 * Holds one stage status snapshot as public boolean fields: noFlags as an all-clear marker plus
 * five stage conditions, with nothing keeping them consistent.
 */
namespace SelteTia 
{
    public class StageStatusFlagsOSA
    {
        public bool noFlags;
        
        public bool vsError;
        
        public bool quadratureSignalError;
        
        public bool quadratureCounterOverload;
        
        public bool controlErrorThreshold;
        
        public bool positionReferenceIndexNotDetected;

        /// <summary>
        /// A new instance starts all-clear, with noFlags true and the five stage flags false.
        /// </summary>
        public StageStatusFlagsOSA()
        {
            noFlags = true;
            vsError = false;
            quadratureSignalError = false;
            quadratureCounterOverload = false;
            controlErrorThreshold = false;
            positionReferenceIndexNotDetected = false;
        }
    }
}
