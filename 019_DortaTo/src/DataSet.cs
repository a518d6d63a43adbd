namespace DortaTo
{
    /// <summary>
    /// Sampled data addressed by index, where a fractional index falls between two samples.
    /// </summary>
    public interface DataSet
    {
        uint Length();
        double GetAt(double index);
        /// <summary>
        /// Integer overload, exact sample with no position between samples.
        /// </summary>
        double GetAt(uint index); // overload for specific case where the index is an integer
        double GetIndexAtValue(double value);
        double TryGetIndexAtValue(double value);
        double GetMinValue();
        double GetMaxValue();
    }
    
    public struct MinAndMaxValue
    {
        public double min;
        public double max;
    }
}
