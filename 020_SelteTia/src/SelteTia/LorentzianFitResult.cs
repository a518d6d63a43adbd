/*
 * Plain holder for a Lorentzian fit's amplitude, mean, width and baseline.
 */
namespace SelteTia
{
    public class LorentzianFitResult
    {
        public double Amplitude;
        public double Mean;
        public double Width;
        public double Baseline;
    }
}
