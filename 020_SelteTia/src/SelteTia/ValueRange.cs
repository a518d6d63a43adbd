namespace SelteTia
{
    /// <summary>
    /// An evenly sampled range: NumberOfPoints intervals from Low to High.
    /// </summary>
    public class ValueRange
    {
        public ValueRange(double low, double high, uint numberOfPoints)
        {
            Low = low;
            High = high;
            NumberOfPoints = numberOfPoints;
        }

        public double Low { get; private set; }

        public double High { get; private set; }

        public uint NumberOfPoints { get; private set; }
    }
}
