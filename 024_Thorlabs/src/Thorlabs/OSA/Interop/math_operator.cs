/*
 * Numbers 22 operators in three ranges: 0 to 8 are unary spectrum operators, 9 to 14 combine two
 * spectra, and 15 to 21 combine a spectrum with a scalar. Every value is set explicitly, so
 * reordering the entries leaves their numbers unchanged. Spectrum addition and subtraction each
 * come in a linear-space form and a log-space form, and scalar subtraction and division each have
 * a scalar_first variant.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public enum math_operator
    {
        operator_unary_spectrum_sin = 0,

        operator_unary_spectrum_cos = 1,

        operator_unary_spectrum_exp = 2,

        operator_unary_spectrum_log10 = 3,

        operator_unary_spectrum_ln = 4,

        operator_unary_spectrum_inverse = 5,

        operator_unary_spectrum_sqrt = 6,

        operator_unary_spectrum_abs = 7,

        operator_unary_spectrum_tan = 8,

        operator_spectrum_addition_linspace = 9,

        operator_spectrum_addition_logspace = 10,

        operator_spectrum_subtraction_linspace = 11,

        operator_spectrum_subtraction_logspace = 12,

        operator_spectrum_multiplication = 13,

        operator_spectrum_division = 14,

        operator_scalar_addition = 15,

        operator_scalar_subtraction = 16,

        operator_scalar_subtraction_scalar_first = 17,

        operator_scalar_multiplication = 18,

        operator_scalar_division = 19,

        operator_scalar_division_scalar_first = 20,

        operator_scalar_power = 21
    }
}
