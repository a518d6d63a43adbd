// Replacement of the native FTS library (FTSLib), which is not part of this source tree: spectrum
// math, smoothing, apodization, resampling, stitching and the Fourier transform between
// interferogram and spectrum.
using System;
using System.Collections.Generic;
using System.Linq;

internal static unsafe partial class Module1
{
    #region Element-wise math

    private static int Map(spectrum_t* spectrum, Func<double, double> operation)
    {
        if (null == spectrum || null == spectrum->I)
        {
            return ParameterError;
        }
        for (uint i = 0; i < spectrum->length; i++)
        {
            spectrum->I[i] = (float)operation(spectrum->I[i]);
        }
        UpdateYLimits(spectrum);
        return SUCCESS;
    }

    public static float FTS_CalculateMean(float* data, uint length)
    {
        if (null == data || 0 == length)
        {
            return float.NaN;
        }
        double sum = 0.0;
        for (uint i = 0; i < length; i++)
        {
            sum += data[i];
        }
        return (float)(sum / length);
    }

    public static uint FTS_GetNearestHigherPowerOfTwo(uint value)
    {
        uint result = 1;
        while (result < value && result < 0x80000000u)
        {
            result <<= 1;
        }
        return result;
    }

    public static int FTS_AddScalar(spectrum_t* spectrum, float scalar)
    {
        return Map(spectrum, v => v + scalar);
    }

    public static int FTS_MultiplyScalar(spectrum_t* spectrum, float scalar)
    {
        return Map(spectrum, v => v * scalar);
    }

    public static int FTS_LogSpectrum(spectrum_t* spectrum, double @base)
    {
        if (@base <= 0.0 || 1.0 == @base)
        {
            return ParameterError;
        }
        return Map(spectrum, v => Math.Log(v) / Math.Log(@base));
    }

    public static int FTS_PowSpectrum(spectrum_t* spectrum, double power)
    {
        return Map(spectrum, v => Math.Pow(v, power));
    }

    public static int FTS_InvertSpectrum(spectrum_t* spectrum)
    {
        return Map(spectrum, v => 1.0 / v);
    }

    public static int FTS_SpectrumUnaryMath(spectrum_t* spectrum, math_operator mathOperator)
    {
        switch (mathOperator)
        {
            case math_operator.operator_unary_spectrum_sin: return Map(spectrum, Math.Sin);
            case math_operator.operator_unary_spectrum_cos: return Map(spectrum, Math.Cos);
            case math_operator.operator_unary_spectrum_exp: return Map(spectrum, Math.Exp);
            case math_operator.operator_unary_spectrum_log10: return Map(spectrum, Math.Log10);
            case math_operator.operator_unary_spectrum_ln: return Map(spectrum, Math.Log);
            case math_operator.operator_unary_spectrum_inverse: return Map(spectrum, v => 1.0 / v);
            case math_operator.operator_unary_spectrum_sqrt: return Map(spectrum, Math.Sqrt);
            case math_operator.operator_unary_spectrum_abs: return Map(spectrum, Math.Abs);
            case math_operator.operator_unary_spectrum_tan: return Map(spectrum, Math.Tan);
            default: return ParameterError;
        }
    }

    public static int FTS_SpectrumScalarMath(spectrum_t* spectrum, float scalar, math_operator mathOperator)
    {
        switch (mathOperator)
        {
            case math_operator.operator_scalar_addition: return Map(spectrum, v => v + scalar);
            case math_operator.operator_scalar_subtraction: return Map(spectrum, v => v - scalar);
            case math_operator.operator_scalar_subtraction_scalar_first: return Map(spectrum, v => scalar - v);
            case math_operator.operator_scalar_multiplication: return Map(spectrum, v => v * scalar);
            case math_operator.operator_scalar_division: return 0f == scalar ? ParameterError : Map(spectrum, v => v / scalar);
            case math_operator.operator_scalar_division_scalar_first: return Map(spectrum, v => scalar / v);
            case math_operator.operator_scalar_power: return Map(spectrum, v => Math.Pow(v, scalar));
            default: return ParameterError;
        }
    }

    /// <summary>
    /// Two spectra can be combined point by point when they have the same length and x axis.
    /// </summary>
    private static int CheckSameAxis(spectrum_t* a, spectrum_t* b)
    {
        if (null == a || null == b || null == a->I || null == b->I)
        {
            return ParameterError;
        }
        if (a->length != b->length)
        {
            return DimensionMismatch;
        }
        if (a->xAxisUnit != b->xAxisUnit && X_UNIT_INDEX != a->xAxisUnit && X_UNIT_INDEX != b->xAxisUnit && 0 != a->xAxisUnit && 0 != b->xAxisUnit)
        {
            return UnitMismatch;
        }
        double[] xa = GetX(a), xb = GetX(b);
        for (int i = 0; i < xa.Length; i++)
        {
            if (Math.Abs(xa[i] - xb[i]) > 1e-4 * Math.Max(1.0, Math.Abs(xa[i])))
            {
                return DimensionMismatch;
            }
        }
        return SUCCESS;
    }

    /// <summary>
    /// spectrum1 = spectrum1 (op) spectrum2, point by point.
    /// </summary>
    internal static int Combine(spectrum_t* spectrum1, spectrum_t* spectrum2, Func<double, double, double> operation)
    {
        int rc = CheckSameAxis(spectrum1, spectrum2);
        if (SUCCESS != rc)
        {
            return rc;
        }
        for (uint i = 0; i < spectrum1->length; i++)
        {
            spectrum1->I[i] = (float)operation(spectrum1->I[i], spectrum2->I[i]);
        }
        UpdateYLimits(spectrum1);
        return SUCCESS;
    }

    internal static int SpectrumBinaryMath(spectrum_t* spectrum1, spectrum_t* spectrum2, math_operator mathOperator)
    {
        switch (mathOperator)
        {
            case math_operator.operator_spectrum_addition_linspace: return Combine(spectrum1, spectrum2, (a, b) => a + b);
            case math_operator.operator_spectrum_addition_logspace: return Combine(spectrum1, spectrum2, (a, b) => 10.0 * Math.Log10(Math.Pow(10.0, a / 10.0) + Math.Pow(10.0, b / 10.0)));
            case math_operator.operator_spectrum_subtraction_linspace: return Combine(spectrum1, spectrum2, (a, b) => a - b);
            case math_operator.operator_spectrum_subtraction_logspace: return Combine(spectrum1, spectrum2, (a, b) => 10.0 * Math.Log10(Math.Pow(10.0, a / 10.0) - Math.Pow(10.0, b / 10.0)));
            case math_operator.operator_spectrum_multiplication: return Combine(spectrum1, spectrum2, (a, b) => a * b);
            case math_operator.operator_spectrum_division: return Combine(spectrum1, spectrum2, (a, b) => a / b);
            default: return ParameterError;
        }
    }

    public static int FTS_MinSpectrum(spectrum_t* spectrum1, spectrum_t* spectrum2)
    {
        return Combine(spectrum1, spectrum2, Math.Min);
    }

    public static int FTS_MaxSpectrum(spectrum_t* spectrum1, spectrum_t* spectrum2)
    {
        return Combine(spectrum1, spectrum2, Math.Max);
    }

    /// <summary>
    /// Running mean: spectrum1 holds the mean of its averageNum spectra and takes in spectrum2 as
    /// one more, counting up to specToAverageNum; from then on it moves by 1/specToAverageNum
    /// towards each new spectrum.
    /// </summary>
    public static int FTS_UpdateRollingSpectrumAverage(spectrum_t* spectrum1, spectrum_t* spectrum2, uint specToAverageNum)
    {
        if (0 == specToAverageNum || null == spectrum1)
        {
            return ParameterError;
        }
        uint count = Math.Min(spectrum1->averageNum + 1, specToAverageNum);
        int rc = Combine(spectrum1, spectrum2, (mean, value) => mean + (value - mean) / count);
        if (SUCCESS == rc)
        {
            spectrum1->averageNum = count;
        }
        return rc;
    }

    private static int Derive(spectrum_t* source, spectrum_t* result, Func<double, double> operation, int type, int yUnit)
    {
        if (null == source || null == result)
        {
            return ParameterError;
        }
        if (source != result)
        {
            CopySpectrum(result, source);
        }
        int rc = Map(result, operation);
        result->type = (ushort)type;
        result->yAxisUnit = (ushort)yUnit;
        return rc;
    }

    private static int Derive2(spectrum_t* sample, spectrum_t* background, spectrum_t* result, Func<double, double, double> operation, int type, int yUnit)
    {
        int rc = CheckSameAxis(sample, background);
        if (SUCCESS != rc || null == result)
        {
            return null == result ? ParameterError : rc;
        }
        double[] b = GetY(background);
        if (sample != result)
        {
            CopySpectrum(result, sample);
        }
        for (uint i = 0; i < result->length; i++)
        {
            result->I[i] = (float)operation(result->I[i], b[i]);
        }
        UpdateYLimits(result);
        result->type = (ushort)type;
        result->yAxisUnit = (ushort)yUnit;
        return SUCCESS;
    }

    private const int Y_UNIT_TRANSMITTANCE = 32799, Y_UNIT_PERCENT = 32775;

    public static int FTS_CalculateTransmission_2(spectrum_t* sample, spectrum_t* background, spectrum_t* result)
    {
        return Derive2(sample, background, result, (s, b) => s / b, SPEC_TRANSMITTANCE, Y_UNIT_TRANSMITTANCE);
    }

    public static int FTS_CalculateAbsorbance_2(spectrum_t* sample, spectrum_t* background, spectrum_t* result)
    {
        return Derive2(sample, background, result, (s, b) => -Math.Log10(s / b), SPEC_ABSORBANCE, Y_UNIT_AU);
    }

    /// <summary>
    /// A = -log10(T), with a transmission in % divided by 100 first.
    /// </summary>
    public static int FTS_CalculateAbsorbance_1(spectrum_t* transmissionSpectrum, spectrum_t* result)
    {
        double scale = null != transmissionSpectrum && Y_UNIT_PERCENT == transmissionSpectrum->yAxisUnit ? 100.0 : 1.0;
        return Derive(transmissionSpectrum, result, t => -Math.Log10(t / scale), SPEC_ABSORBANCE, Y_UNIT_AU);
    }

    public static int FTS_CalculateTransmission_1(spectrum_t* absorbanceSpectrum, spectrum_t* result)
    {
        return Derive(absorbanceSpectrum, result, a => Math.Pow(10.0, -a), SPEC_TRANSMITTANCE, Y_UNIT_TRANSMITTANCE);
    }

    public static int FTS_ZeroOutSpectrum(spectrum_t* destination, uint lowIndex, uint highIndex)
    {
        if (null == destination || lowIndex > highIndex || highIndex >= destination->length)
        {
            return ParameterError;
        }
        for (uint i = lowIndex; i <= highIndex; i++)
        {
            destination->I[i] = 0f;
        }
        UpdateYLimits(destination);
        return SUCCESS;
    }

    #endregion

    #region Resampling

    /// <summary>
    /// Values (and phase) at the fractional indices, by linear interpolation.
    /// </summary>
    private static void ResampleAtIndices(spectrum_t* spectrum, double[] indices)
    {
        uint n = spectrum->length;
        double[] y = new double[indices.Length];
        double[] x = HasXArray(spectrum) ? new double[indices.Length] : null;
        double[] phi = HasPhi(spectrum) ? new double[indices.Length] : null;
        for (int i = 0; i < indices.Length; i++)
        {
            y[i] = Interpolate(spectrum->I, n, indices[i]);
            if (null != x)
            {
                x[i] = Interpolate(spectrum->x, n, indices[i]);
            }
            if (null != phi)
            {
                phi[i] = Interpolate(spectrum->phi, n, indices[i]);
            }
        }
        double xMin = GetXAtIndex(spectrum, indices.Length > 0 ? indices[0] : 0);
        double xMax = GetXAtIndex(spectrum, indices.Length > 0 ? indices[indices.Length - 1] : 0);
        byte phiFormat = spectrum->phiValueFormat;
        SetData(spectrum, x, y, xMin, xMax, phi);
        spectrum->phiValueFormat = null != phi ? phiFormat : (byte)0;
    }

    public static int FTS_ResampleSpectrum_Index(spectrum_t* spectrum, int startIndex, int indexStep)
    {
        if (null == spectrum || startIndex < 0 || indexStep < 1 || startIndex >= spectrum->length)
        {
            return ParameterError;
        }
        int count = (int)((spectrum->length - 1 - startIndex) / indexStep) + 1;
        ResampleAtIndices(spectrum, Enumerable.Range(0, count).Select(i => (double)(startIndex + i * indexStep)).ToArray());
        return SUCCESS;
    }

    /// <summary>
    /// factor times as many points (rounded) over the same x range, the length that the resample
    /// window shows.
    /// </summary>
    public static int FTS_ResampleSpectrum(spectrum_t* spectrum, double factor)
    {
        if (null == spectrum || !(factor > 0.0) || spectrum->length < 2)
        {
            return ParameterError;
        }
        int count = (int)Math.Round(spectrum->length * factor);
        if (count < 2)
        {
            return ParameterError;
        }
        double step = (spectrum->length - 1.0) / (count - 1);
        ResampleAtIndices(spectrum, Enumerable.Range(0, count).Select(i => i * step).ToArray());
        return SUCCESS;
    }

    /// <summary>
    /// Values at the given x positions (outside the spectrum: the nearest end value).
    /// </summary>
    internal static int ResampleAtX(spectrum_t* spectrum, IList<double> newSamplePoints)
    {
        if (null == spectrum || null == newSamplePoints || 0 == newSamplePoints.Count)
        {
            return ParameterError;
        }
        double[] indices = newSamplePoints.Select(x => GetIndexAtX(spectrum, x)).ToArray();
        ResampleAtIndices(spectrum, indices);
        Reallocate(spectrum, (uint)indices.Length, true, HasPhi(spectrum));
        SetArray(spectrum->x, newSamplePoints.ToArray());
        spectrum->x_min = (float)newSamplePoints.Min();
        spectrum->x_max = (float)newSamplePoints.Max();
        UpdateWaveNumberRange(spectrum);
        return SUCCESS;
    }

    #endregion

    #region Smoothing

    public static int FTS_Smooth(spectrum_t* spectrum, int typeOfSmooth, int firstParameter, int secondParameter, uint lowIndex, uint highIndex)
    {
        if (null == spectrum || 0 == spectrum->length)
        {
            return ParameterError;
        }
        highIndex = Math.Min(highIndex, spectrum->length - 1);
        if (lowIndex > highIndex)
        {
            return ParameterError;
        }
        double[] y = GetY(spectrum);
        double[] part = new double[highIndex - lowIndex + 1];
        Array.Copy(y, lowIndex, part, 0, part.Length);
        double[] smoothed = Smooth(part, typeOfSmooth, firstParameter, secondParameter);
        if (null == smoothed)
        {
            return ParameterError;
        }
        for (int i = 0; i < smoothed.Length; i++)
        {
            spectrum->I[lowIndex + i] = (float)smoothed[i];
        }
        spectrum->smoothType = (ushort)typeOfSmooth;
        spectrum->smoothParam[0] = (ushort)firstParameter;
        spectrum->smoothParam[1] = (ushort)secondParameter;
        UpdateYLimits(spectrum);
        return SUCCESS;
    }

    /// <summary>
    /// Smoothing types: 0 none, 1 binomial, 2 Savitzky-Golay, 3 Fourier low pass, 4 moving
    /// average, 5 Gauss. The first parameter is the window width in points (for Fourier: the
    /// percentage of frequencies kept), the second the polynomial order of Savitzky-Golay, the
    /// filter type of Fourier (0 none, 1 sinc, 2 three-term Blackman-Harris: the weight of the
    /// kept frequencies) and else the number of passes. Returns null for an unknown type or
    /// parameter.
    /// </summary>
    internal static double[] Smooth(double[] data, int type, int param1, int param2)
    {
        int n = data.Length;
        int half = Math.Max(0, param1 / 2);
        double[] Passes(double[] kernel)
        {
            double[] result = data;
            for (int pass = 0; pass < Math.Max(1, param2); pass++)
            {
                result = Convolve(result, kernel);
            }
            return result;
        }
        switch (type)
        {
            case 0:
                return (double[])data.Clone();
            case 1:
                {
                    double[] kernel = new double[2 * half + 1];
                    for (int k = 0; k <= 2 * half; k++)
                    {
                        kernel[k] = Binomial(2 * half, k);
                    }
                    return Passes(kernel);
                }
            case 2:
                {
                    int order = Math.Max(0, param2);
                    if (2 * half + 1 <= order)
                    {
                        return null;
                    }
                    return SavitzkyGolay(data, half, order, 0);
                }
            case 3:
                {
                    if (param1 <= 0 || param1 > 100 || param2 < 0 || param2 > 2)
                    {
                        return null;
                    }
                    int size = (int)FTS_GetNearestHigherPowerOfTwo((uint)Math.Max(2, n));
                    double[] re = new double[size], im = new double[size];
                    Array.Copy(data, re, n);
                    for (int i = n; i < size; i++)
                    {
                        re[i] = data[n - 1];
                    }
                    Fft(re, im, false);
                    int keep = (int)Math.Ceiling(size / 2.0 * param1 / 100.0);
                    for (int k = 0; k < size; k++)
                    {
                        double r = Math.Min(k, size - k) / (keep + 1.0);
                        double weight = r >= 1.0 ? 0.0 : (0 == param2 || 0 == r ? 1.0 : (1 == param2 ? Math.Sin(Math.PI * r) / (Math.PI * r) : ApodizationWeight(8, r)));
                        re[k] *= weight;
                        im[k] *= weight;
                    }
                    Fft(re, im, true);
                    return re.Take(n).ToArray();
                }
            case 4:
                return Passes(Enumerable.Repeat(1.0, 2 * half + 1).ToArray());
            case 5:
                {
                    double sigma = Math.Max(0.5, param1 / 2.0);
                    int h = (int)Math.Ceiling(3 * sigma);
                    return Passes(Enumerable.Range(-h, 2 * h + 1).Select(k => Math.Exp(-0.5 * k * k / (sigma * sigma))).ToArray());
                }
            default:
                return null;
        }
    }

    private static double Binomial(int n, int k)
    {
        double result = 1.0;
        for (int i = 1; i <= k; i++)
        {
            result = result * (n - k + i) / i;
        }
        return result;
    }

    /// <summary>
    /// Normalized convolution with a centred kernel; near the ends only the part of the kernel
    /// inside the data is used.
    /// </summary>
    private static double[] Convolve(double[] data, double[] kernel)
    {
        int n = data.Length, h = kernel.Length / 2;
        double[] result = new double[n];
        for (int i = 0; i < n; i++)
        {
            double sum = 0, weight = 0;
            for (int k = -h; k <= h; k++)
            {
                int j = i + k;
                if (j >= 0 && j < n)
                {
                    sum += kernel[k + h] * data[j];
                    weight += kernel[k + h];
                }
            }
            result[i] = sum / weight;
        }
        return result;
    }

    /// <summary>
    /// Savitzky-Golay: a polynomial of the order fitted in a window of 2*half+1 points around
    /// each point; derivative 0 gives the value, 1 the first derivative per index step, and so
    /// on. The window is moved inwards at the ends.
    /// </summary>
    internal static double[] SavitzkyGolay(double[] data, int half, int order, int derivative)
    {
        int n = data.Length;
        double[] result = new double[n];
        int width = Math.Min(2 * half + 1, n);
        half = (width - 1) / 2;
        order = Math.Min(order, width - 1);
        for (int i = 0; i < n; i++)
        {
            int start = Math.Max(0, Math.Min(n - width, i - half));
            double[] xs = new double[width], ys = new double[width];
            for (int k = 0; k < width; k++)
            {
                xs[k] = start + k - i;
                ys[k] = data[start + k];
            }
            double[] c = PolynomialFit(xs, ys, order);
            double factorial = 1;
            for (int k = 2; k <= derivative; k++)
            {
                factorial *= k;
            }
            result[i] = derivative < c.Length ? c[derivative] * factorial : 0.0;
        }
        return result;
    }

    #endregion

    #region Apodization and Fourier transform

    /// <summary>
    /// Weight of apodization type at the relative distance r (0 at zero path difference, 1 at
    /// the end of the interferogram). Types as APODIZATION_*: 0 none, 1-3 Norton-Beer weak,
    /// medium, strong, 4 triangular, 5 cosine, 6 Hann, 7 Hamming, 8 and 9 Blackman-Harris with
    /// three and four terms, 10 Gaussian, 11 Hann applied twice. Negative for an unknown type.
    /// </summary>
    internal static double ApodizationWeight(int type, double r)
    {
        r = Math.Min(1.0, Math.Abs(r));
        double q = 1.0 - r * r;
        switch (type)
        {
            case 0: return 1.0;
            case 1: return 0.384093 - 0.087577 * q + 0.703484 * q * q;
            case 2: return 0.152442 - 0.136176 * q + 0.983734 * q * q;
            case 3: return 0.045335 + 0.554883 * q * q + 0.399782 * q * q * q * q;
            case 4: return 1.0 - r;
            case 5: return Math.Cos(Math.PI * r / 2.0);
            case 6: return 0.5 * (1.0 + Math.Cos(Math.PI * r));
            case 7: return 0.54 + 0.46 * Math.Cos(Math.PI * r);
            case 8: return 0.42323 + 0.49755 * Math.Cos(Math.PI * r) + 0.07922 * Math.Cos(2 * Math.PI * r);
            case 9: return 0.35875 + 0.48829 * Math.Cos(Math.PI * r) + 0.14128 * Math.Cos(2 * Math.PI * r) + 0.01168 * Math.Cos(3 * Math.PI * r);
            case 10: return Math.Exp(-4.5 * r * r);
            case 11: return Math.Pow(0.5 * (1.0 + Math.Cos(Math.PI * r)), 2.0);
            default: return -1.0;
        }
    }

    /// <summary>
    /// Index of zero path difference: the point of largest deviation from the mean.
    /// </summary>
    private static int ZeroPathIndex(double[] y)
    {
        double mean = y.Length > 0 ? y.Average() : 0.0;
        int best = 0;
        for (int i = 1; i < y.Length; i++)
        {
            if (Math.Abs(y[i] - mean) > Math.Abs(y[best] - mean))
            {
                best = i;
            }
        }
        return best;
    }

    private static void Apodize(double[] y, int type, int centre)
    {
        double range = Math.Max(centre, y.Length - 1 - centre);
        for (int i = 0; i < y.Length; i++)
        {
            y[i] *= ApodizationWeight(type, range > 0 ? (i - centre) / range : 0.0);
        }
    }

    public static int FTS_Apodization(spectrum_t* destination, int type)
    {
        if (null == destination || ApodizationWeight(type, 0.0) < 0.0)
        {
            return ParameterError;
        }
        double[] y = GetY(destination);
        Apodize(y, type, ZeroPathIndex(y));
        SetArray(destination->I, y);
        destination->apodization = (byte)type;
        UpdateYLimits(destination);
        return SUCCESS;
    }

    /// <summary>
    /// In-place complex FFT; the inverse is scaled by 1/N. Lengths that are no power of two use
    /// the direct transform.
    /// </summary>
    internal static void Fft(double[] re, double[] im, bool inverse)
    {
        int n = re.Length;
        double sign = inverse ? 1.0 : -1.0;
        if (0 != (n & (n - 1)))
        {
            double[] r = new double[n], m = new double[n];
            for (int k = 0; k < n; k++)
            {
                for (int j = 0; j < n; j++)
                {
                    double a = sign * 2 * Math.PI * ((long)k * j % n) / n;
                    r[k] += re[j] * Math.Cos(a) - im[j] * Math.Sin(a);
                    m[k] += re[j] * Math.Sin(a) + im[j] * Math.Cos(a);
                }
            }
            Array.Copy(r, re, n);
            Array.Copy(m, im, n);
        }
        else
        {
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; 0 != (j & bit); bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }
            for (int length = 2; length <= n; length <<= 1)
            {
                double angle = sign * 2 * Math.PI / length;
                double wr = Math.Cos(angle), wi = Math.Sin(angle);
                for (int i = 0; i < n; i += length)
                {
                    double cr = 1.0, ci = 0.0;
                    for (int k = 0; k < length / 2; k++)
                    {
                        int a = i + k, b = i + k + length / 2;
                        double tr = re[b] * cr - im[b] * ci, ti = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                        double ncr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr;
                        cr = ncr;
                    }
                }
            }
        }
        if (inverse)
        {
            for (int i = 0; i < n; i++)
            {
                re[i] /= n;
                im[i] /= n;
            }
        }
    }

    /// <summary>
    /// Spectrum of an interferogram: mean removed, apodized (the interferogram's apodization),
    /// zero-filled to a power of two (times 2^zeroFillFactor), transformed, magnitude on
    /// sigma_k = k / (N * samplingDistance). The range is the channel's wavenumber range when
    /// the options are those of an instrument, else 0 to the Nyquist wavenumber.
    /// </summary>
    public static int FTS_CalculateSpectrum_ext(spectrum_t* interferogramPtr, spectrum_t* spectrumPtr, fts_instrument_t* instrumentSettings, acquisition_option_t* acquisitionSettings, long reserved)
    {
        if (null == interferogramPtr || null == spectrumPtr || interferogramPtr->length < 2)
        {
            return ParameterError;
        }
        double dx = interferogramPtr->samplingDistance_cm_vac;
        if (!(dx > 0.0))
        {
            return DataError;
        }
        double[] y = GetY(interferogramPtr);
        double mean = y.Average();
        for (int i = 0; i < y.Length; i++)
        {
            y[i] -= mean;
        }
        int apodization = interferogramPtr->apodization;
        if (ApodizationWeight(apodization, 0.0) >= 0.0)
        {
            Apodize(y, apodization, ZeroPathIndex(y));
        }
        int zeroFill = (int)Math.Max(0, Math.Min(4, interferogramPtr->zeroFillFactor));
        int size = (int)FTS_GetNearestHigherPowerOfTwo((uint)y.Length) << zeroFill;
        double[] re = new double[size], im = new double[size];
        Array.Copy(y, re, y.Length);
        Fft(re, im, false);
        double dSigma = 1.0 / (size * dx);
        double low = 0.0, high = (size / 2) * dSigma;
        float minOption, maxOption;
        if (TryGetWaveNumberRange(acquisitionSettings, interferogramPtr->channelIndex, out minOption, out maxOption))
        {
            low = Math.Max(low, minOption);
            high = Math.Min(high, maxOption);
        }
        int first = (int)Math.Ceiling(low / dSigma), last = (int)Math.Floor(high / dSigma);
        if (last <= first)
        {
            return DataError;
        }
        double[] amplitude = new double[last - first + 1];
        double[] phase = new double[amplitude.Length];
        for (int k = first; k <= last; k++)
        {
            amplitude[k - first] = 2.0 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / y.Length;
            phase[k - first] = Math.Atan2(im[k], re[k]);
        }
        if (spectrumPtr != interferogramPtr)
        {
            CopyHeader(spectrumPtr, interferogramPtr);
        }
        SetData(spectrumPtr, null, amplitude, first * dSigma, last * dSigma, phase);
        spectrumPtr->phiValueFormat = 1;
        spectrumPtr->type = SPEC_EMISSION;
        spectrumPtr->xAxisUnit = X_UNIT_CM_1;
        spectrumPtr->x_minWnr = spectrumPtr->x_min;
        spectrumPtr->x_maxWnr = spectrumPtr->x_max;
        spectrumPtr->resolution = (float)(1.0 / (y.Length * dx));
        return SUCCESS;
    }

    /// <summary>
    /// Interferogram of a spectrum: the spectrum (taken in wavenumbers) is placed on the grid
    /// k * dSigma with the phase phi0 + phi1*sigma + phi2*sigma^2, made Hermitian and inverse
    /// transformed. Zero path difference is in the middle; x is the path difference in cm.
    /// </summary>
    public static int FTS_CalculateInterferogram(spectrum_t* spectrumPtr, spectrum_t* resultPtr, float phaseError_0, float phaseError_1, float phaseError_2)
    {
        if (null == spectrumPtr || null == resultPtr || spectrumPtr->length < 2)
        {
            return ParameterError;
        }
        double[] x = GetX(spectrumPtr);
        double[] sigma = x.Select(v => ToWaveNumber(v, spectrumPtr->xAxisUnit, spectrumPtr)).ToArray();
        if (sigma.Any(double.IsNaN))
        {
            return UnitMismatch;
        }
        double[] y = GetY(spectrumPtr);
        double sigmaMax = sigma.Max();
        double dSigma = Math.Abs(sigma[sigma.Length - 1] - sigma[0]) / (sigma.Length - 1);
        if (!(dSigma > 0.0))
        {
            return DataError;
        }
        int size = (int)FTS_GetNearestHigherPowerOfTwo((uint)(2 * Math.Ceiling(sigmaMax / dSigma) + 2));
        double[] re = new double[size], im = new double[size];
        for (int i = 0; i < sigma.Length; i++)
        {
            int k = (int)Math.Round(sigma[i] / dSigma);
            if (k <= 0 || k >= size / 2)
            {
                continue;
            }
            double phase = phaseError_0 + phaseError_1 * sigma[i] + phaseError_2 * sigma[i] * sigma[i];
            re[k] += y[i] * Math.Cos(phase);
            im[k] += y[i] * Math.Sin(phase);
            re[size - k] = re[k];
            im[size - k] = -im[k];
        }
        Fft(re, im, true);
        double[] igram = new double[size];
        for (int i = 0; i < size; i++)
        {
            igram[i] = re[(i + size / 2) % size] * size;
        }
        double dx = 1.0 / (size * dSigma);
        if (resultPtr != spectrumPtr)
        {
            CopyHeader(resultPtr, spectrumPtr);
        }
        SetData(resultPtr, null, igram, -(size / 2) * dx, (size / 2 - 1) * dx, null);
        resultPtr->type = SPEC_INTERFEROGRAM;
        resultPtr->xAxisUnit = X_UNIT_CM;
        resultPtr->samplingDistance_cm_vac = dx;
        resultPtr->minOPD_cm = resultPtr->x_min;
        resultPtr->maxOPD_cm = resultPtr->x_max;
        resultPtr->fractionalIdxZeroPathDifference = size / 2;
        resultPtr->phasePolynomial[0] = phaseError_0;
        resultPtr->phasePolynomial[1] = phaseError_1;
        resultPtr->phasePolynomial[2] = phaseError_2;
        return SUCCESS;
    }

    /// <summary>
    /// Cross-correlation of two interferograms against their shift in optical path difference
    /// [nm]; the peak lies at the path difference between them. calculateFFT chooses the
    /// correlation through the Fourier transform instead of the direct sum.
    /// </summary>
    public static int FTS_DifferenceInOPD_nm(spectrum_t* outputSpectrum, spectrum_t* term1, spectrum_t* term2, bool calculateFFT)
    {
        int rc = CheckSameAxis(term1, term2);
        if (SUCCESS != rc || null == outputSpectrum)
        {
            return null == outputSpectrum ? ParameterError : rc;
        }
        double[] a = GetY(term1), b = GetY(term2);
        double ma = a.Average(), mb = b.Average();
        int n = a.Length;
        double[] correlation = new double[2 * n - 1];
        if (calculateFFT)
        {
            int size = (int)FTS_GetNearestHigherPowerOfTwo((uint)(2 * n));
            double[] ar = new double[size], ai = new double[size], br = new double[size], bi = new double[size];
            for (int i = 0; i < n; i++)
            {
                ar[i] = a[i] - ma;
                br[i] = b[i] - mb;
            }
            Fft(ar, ai, false);
            Fft(br, bi, false);
            for (int k = 0; k < size; k++)
            {
                double r = ar[k] * br[k] + ai[k] * bi[k], m = ai[k] * br[k] - ar[k] * bi[k];
                ar[k] = r;
                ai[k] = m;
            }
            Fft(ar, ai, true);
            for (int lag = -(n - 1); lag < n; lag++)
            {
                correlation[lag + n - 1] = ar[(lag + size) % size];
            }
        }
        else
        {
            for (int lag = -(n - 1); lag < n; lag++)
            {
                double sum = 0;
                for (int i = Math.Max(0, lag); i < Math.Min(n, n + lag); i++)
                {
                    sum += (a[i] - ma) * (b[i - lag] - mb);
                }
                correlation[lag + n - 1] = sum;
            }
        }
        double step_nm = term1->samplingDistance_cm_vac > 0.0 ? term1->samplingDistance_cm_vac * 1.0e7 : 1.0;
        CopyHeader(outputSpectrum, term1);
        SetData(outputSpectrum, null, correlation, -(n - 1) * step_nm, (n - 1) * step_nm, null);
        outputSpectrum->xAxisUnit = 0;
        outputSpectrum->type = 99;
        return SUCCESS;
    }

    #endregion

    #region Stitching

    /// <summary>
    /// Joins two spectra of one x unit: below the overlap the points of the lower one, above it
    /// those of the upper one. In the overlap: 0 both sets of points, 1 their mean, 2 a linear
    /// ramp from the lower to the upper one. The result has an x array.
    /// </summary>
    public static int FTS_StitchSpectra(spectrum_t* outputSpectrum, spectrum_t* term1, spectrum_t* term2, STITCH_OPTION stitchOption)
    {
        if (null == outputSpectrum || null == term1 || null == term2 || 0 == term1->length || 0 == term2->length)
        {
            return ParameterError;
        }
        if (term1->xAxisUnit != term2->xAxisUnit)
        {
            return UnitMismatch;
        }
        if (stitchOption < STITCH_OPTION.STITCH_KEEP_ORIGINALS || stitchOption > STITCH_OPTION.STITCH_RAMP)
        {
            return ParameterError;
        }
        spectrum_t* lower = term1, upper = term2;
        double[] x1 = GetX(term1), x2 = GetX(term2);
        if (x1.Min() > x2.Min())
        {
            lower = term2;
            upper = term1;
            double[] t = x1; x1 = x2; x2 = t;
        }
        double[] y1 = GetY(lower), y2 = GetY(upper);
        double overlapLow = x2.Min(), overlapHigh = x1.Max();
        List<KeyValuePair<double, double>> points = new List<KeyValuePair<double, double>>();
        for (int i = 0; i < x1.Length; i++)
        {
            if (x1[i] < overlapLow || STITCH_OPTION.STITCH_KEEP_ORIGINALS == stitchOption)
            {
                points.Add(new KeyValuePair<double, double>(x1[i], y1[i]));
            }
            else
            {
                double other = GetValueAtIndex(upper, GetIndexAtX(upper, x1[i]));
                double w = STITCH_OPTION.STITCH_AVERAGE == stitchOption || overlapHigh <= overlapLow ? 0.5 : (x1[i] - overlapLow) / (overlapHigh - overlapLow);
                points.Add(new KeyValuePair<double, double>(x1[i], (1 - w) * y1[i] + w * other));
            }
        }
        for (int i = 0; i < x2.Length; i++)
        {
            if (x2[i] > overlapHigh || STITCH_OPTION.STITCH_KEEP_ORIGINALS == stitchOption)
            {
                points.Add(new KeyValuePair<double, double>(x2[i], y2[i]));
            }
        }
        points.Sort((p, q) => p.Key.CompareTo(q.Key));
        int xUnit = term1->xAxisUnit;
        if (outputSpectrum != term1)
        {
            CopyHeader(outputSpectrum, term1);
        }
        SetData(outputSpectrum, points.Select(p => p.Key).ToArray(), points.Select(p => p.Value).ToArray(), 0, 0, null);
        outputSpectrum->xAxisUnit = (ushort)xUnit;
        outputSpectrum->isStitched = 1;
        UpdateWaveNumberRange(outputSpectrum);
        return SUCCESS;
    }

    #endregion
}
