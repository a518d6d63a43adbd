namespace RalleLin.Analysis.Chromaticity
{
    /// <summary>
    /// Chromaticity coordinates as defined by the Commission Internationale d'Eclairage (CIE) in 1932
    /// </summary>
    public struct CIE1932Coordinates
    {
        /// <summary>
        /// Lowercase fields follow the CIE symbols x, y, z; they are plain doubles with no range
        /// enforced here.
        /// </summary>
        public double x;
        public double y;
        public double z;
    }
}
