/*
 * Names the operations a spectrum math call can apply. The values run from 0 to 21 without gaps,
 * and only 13 has two names. Code that converts a number back to a name can therefore get either
 * name for 13.
 */
namespace SelteTia
{
    /// <summary>
    /// Spectrum math operations, numbered as the library's math_operator. Several names stand for
    /// one operation.
    /// </summary>
    public enum SpectrumMathOperator
    {
        Sin = 0,
        Cosine = 1,
        SpectrumMathOperatorExp = 2,
        MATH_LOG10 = 3,
        NaturalLogarithm = 4,
        SpectrumMathOperatorInvert = 5,
        Root = 6,
        ABS = 7,
        SPECTRUM_TANGENS = 8,
        Addition = 9,
        AdditionLogSpace = 10,
        SPECTRUM_SUBTRACT = 11,
        SubtractionLogSpace = 12,
        Multiplication = 13,
        /// <summary>
        /// This shares 13 with Multiplication, so a switch can use only one of the two names as a
        /// case label. Enum.GetName or ToString for 13 may return either name.
        /// </summary>
        SpectrumMathOperatorMultiplication = 13,
        SpectrumMathOperatorDivision = 14,
        ScalarAddition = 15,
        ScalarSubtraction = 16,
        ScalarSubtractionScalarFirst = 17,
        ScalarMultiplication = 18,
        ScalarDivision = 19,
        ScalarDivisionScalarFirst = 20,
        Power = 21,
    }
}
