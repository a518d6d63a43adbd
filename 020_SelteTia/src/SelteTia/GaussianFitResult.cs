/*
 * Holds the four parameters of a Gaussian fit as public fields, zero until set.
 */
namespace SelteTia
{
    public class GaussianFitResult
    {
        public GaussianFitResult()
        {
        }
        public double Amplitude;
        public double Mean;
        public double Sigma;
        public double Baseline;
    }
}
