/*
 * Collects coherence-length statistics in centimetres and accepts only values that are already in
 * cm.
 */
using RalleLin;

namespace FTSUserInterface.Analysis
{
    sealed class CoherenceLengthStatistics : AnalysisStatistics
    {
        public CoherenceLengthStatistics() : base(new Centimeter())
        {
        }

        /// <summary>
        /// A value in any other unit throws, and the message shows that unit's numeric enum code
        /// through the D format.
        /// </summary>
        public override void Update(PhysicalValue newValue, double excitationWavelength)
        {
            if (newValue.unit == Unit.cm)
            {
                UpdateWithValue(newValue.value, newValue.unit, excitationWavelength);
            }
            else
            {
                throw new System.ArgumentException($"Cannot update the coherence length statistics with a value which is not in cm. This value had the unit of: {(int)newValue.unit:D}", nameof(newValue));
            }
        }
    }
}
