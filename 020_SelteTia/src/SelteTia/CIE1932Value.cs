namespace SelteTia
{
    /// <summary>
    /// Chromaticity coordinates x and y.
    /// </summary>
    public class CIE1932Value
    {
        public double x;

        public double y;
    }
}
