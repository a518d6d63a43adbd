namespace SelteTia
{
    public class PolynomialFitResult
    {
        /// <summary>
        /// Nothing here checks that the length of Coefficients matches Order.
        /// </summary>
        public double[] Coefficients;
        public uint Order;
    }
}
