/*
 * Builds model functions (Gaussian, Lorentzian, polynomial), combines two at a time with
 * AddFunctions, and fits the result to a SpectrumStruct between startIndex and stopIndex.
 */
using System.Collections.Generic;

namespace SelteTia
{
    public interface IFunctionFit
    {
        FTSFunc CreateGaussianFunction(double Amplitude, double Mean, double Sigma, double Baseline);

        FTSFunc CreateLorentzianFunction(double Amplitude, double Mean, double Width, double Baseline);

        /// <summary>
        /// Order and the coefficient sequence are passed separately, so their counts are not tied
        /// together by the type.
        /// </summary>
        FTSFunc CreatePolynomialFunction(int Order, IEnumerable<double> coefficients);

        FTSFunc AddFunctions(FTSFunc term1, FTSFunc term2);

        FunctionFitOperationResult DoFit(FTSFunc modelFunction, SpectrumStruct fitTarget, uint startIndex, uint stopIndex);
    }
}
