// Replacement of the native FTS library (FTSLib), which is not part of this source tree: the
// records and enumerations of its header that the SelteTia wrapper passes to it. The layouts
// follow Thorlabs.OSA.Interop field for field.
#pragma warning disable 1591

/// <summary>
/// One parameter of a fit function.
/// </summary>
public unsafe struct FTSFunctionParameter
{
    public fixed sbyte name[16];
    public double Value;
    public double Error;
    public double LowerLimit;
    public double UpperLimit;
    public byte fixedValue;
    public byte linear;
}

/// <summary>
/// A fit function: its type (FTS_FUNC_*), the native function object and its parameters.
/// </summary>
public unsafe struct FTSFUNC
{
    public uint type;
    public void* func;
    public FTSFunctionParameter** parameters;
    public uint numberOfParameters;
}

/// <summary>
/// A reference fit: the fit region in the unit fitRegionUnit, the fit state and its result.
/// </summary>
public unsafe struct FTSREFERENCEFIT
{
    public double fitRegionLow;
    public double fitRegionHigh;
    public int fitRegionUnit;
    public void* fit;
    public void* result;
    public fixed sbyte userMessage[512];
}

/// <summary>
/// Coefficients and shifts of a reference fit; the first size entries are used.
/// </summary>
public unsafe struct FTSFITRESULT
{
    public fixed double coefficient[128];
    public fixed double shift[128];
    public uint size;
}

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

public enum STITCH_OPTION
{
    STITCH_KEEP_ORIGINALS = 0,
    STITCH_AVERAGE = 1,
    STITCH_RAMP = 2
}
