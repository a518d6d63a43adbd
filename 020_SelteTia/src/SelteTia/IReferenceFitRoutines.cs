/*
 * Fits measured data with reference spectra and a polynomial. Setup methods return void, so the
 * fitted polynomial, each reference's coefficient and shift, and the scaled references are read
 * back only through the getters after DoFit.
 */
namespace SelteTia
{
    public interface IReferenceFitRoutines
    {
        void SetMeasuredData(SpectrumStruct spectrum);

        /// <summary>
        /// fitCoefficient and fitShift choose whether each of the two is free or fixed in the fit.
        /// </summary>
        void AddReferenceToFit(SpectrumStruct spectrum, ParameterOptionForFit fitCoefficient, ParameterOptionForFit fitShift);

        void AddPolynomial(int polynomialOrder);

        void UpdateFitRange(double low, double high, int unit);

        void DoFit(int type);

        double[] GetFittedPolynomial();
        double GetFittedCoefficientForReference(uint indexOfReference);
        double GetFittedShiftForReference(uint indexOfReference);

        SpectrumStruct GetScaledReference(uint resultIndex);
    }
}
