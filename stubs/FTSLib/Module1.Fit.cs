// Replacement of the native FTS library (FTSLib), which is not part of this source tree: fit
// functions (Gaussian, Lorentzian, polynomial and their sums), the least-squares fits and the
// reference fit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static unsafe partial class Module1
{
    internal const uint FTS_FUNC_GAUSSIAN = 1, FTS_FUNC_LORENTZIAN = 2, FTS_FUNC_POLYNOMIAL = 3, FTS_FUNC_COMPOSITE = 6;

    #region Linear algebra

    /// <summary>
    /// Solves a * x = b by Gaussian elimination with partial pivoting; null when singular.
    /// </summary>
    internal static double[] Solve(double[,] a, double[] b)
    {
        int n = b.Length;
        double[,] m = (double[,])a.Clone();
        double[] v = (double[])b.Clone();
        for (int col = 0; col < n; col++)
        {
            int pivot = col;
            for (int row = col + 1; row < n; row++)
            {
                if (Math.Abs(m[row, col]) > Math.Abs(m[pivot, col]))
                {
                    pivot = row;
                }
            }
            if (Math.Abs(m[pivot, col]) < 1e-300)
            {
                return null;
            }
            for (int k = 0; k < n; k++)
            {
                double t = m[col, k]; m[col, k] = m[pivot, k]; m[pivot, k] = t;
            }
            double tv = v[col]; v[col] = v[pivot]; v[pivot] = tv;
            for (int row = col + 1; row < n; row++)
            {
                double f = m[row, col] / m[col, col];
                for (int k = col; k < n; k++)
                {
                    m[row, k] -= f * m[col, k];
                }
                v[row] -= f * v[col];
            }
        }
        double[] x = new double[n];
        for (int row = n - 1; row >= 0; row--)
        {
            double sum = v[row];
            for (int k = row + 1; k < n; k++)
            {
                sum -= m[row, k] * x[k];
            }
            x[row] = sum / m[row, row];
        }
        return x;
    }

    private static double[,] Invert(double[,] a)
    {
        int n = a.GetLength(0);
        double[,] result = new double[n, n];
        for (int c = 0; c < n; c++)
        {
            double[] e = new double[n];
            e[c] = 1.0;
            double[] column = Solve(a, e);
            if (null == column)
            {
                return null;
            }
            for (int r = 0; r < n; r++)
            {
                result[r, c] = column[r];
            }
        }
        return result;
    }

    /// <summary>
    /// Least-squares polynomial: coefficients c0..cOrder of c0 + c1 x + ... . The x values are
    /// centred and scaled internally for a well conditioned system.
    /// </summary>
    internal static double[] PolynomialFit(IList<double> x, IList<double> y, int order)
    {
        int n = Math.Min(x.Count, y.Count);
        order = Math.Max(0, Math.Min(order, n - 1));
        double centre = n > 0 ? x.Take(n).Average() : 0.0;
        double scale = n > 0 ? Math.Max(1e-300, x.Take(n).Max(v => Math.Abs(v - centre))) : 1.0;
        int m = order + 1;
        double[,] a = new double[m, m];
        double[] b = new double[m];
        for (int i = 0; i < n; i++)
        {
            double t = (x[i] - centre) / scale;
            double[] powers = new double[2 * m];
            powers[0] = 1.0;
            for (int k = 1; k < 2 * m; k++)
            {
                powers[k] = powers[k - 1] * t;
            }
            for (int r = 0; r < m; r++)
            {
                b[r] += powers[r] * y[i];
                for (int c = 0; c < m; c++)
                {
                    a[r, c] += powers[r + c];
                }
            }
        }
        double[] u = Solve(a, b) ?? new double[m];
        return Expand(u.Select((value, k) => value / Math.Pow(scale, k)).ToArray(), centre);
    }

    /// <summary>
    /// Coefficients in powers of x of sum c_k (x - centre)^k.
    /// </summary>
    private static double[] Expand(double[] c, double centre)
    {
        double[] result = new double[c.Length];
        for (int k = 0; k < c.Length; k++)
        {
            for (int j = 0; j <= k; j++)
            {
                result[j] += c[k] * Binomial(k, j) * Math.Pow(-centre, k - j);
            }
        }
        return result;
    }

    /// <summary>
    /// Levenberg-Marquardt fit of model(parameters, x) to y; only the parameters marked free
    /// move. Returns the parameter errors (from the covariance) or null when it fails.
    /// </summary>
    internal static double[] LevenbergMarquardt(Func<double[], double, double> model, double[] x, double[] y, double[] parameters, bool[] free, out double rss)
    {
        int[] index = Enumerable.Range(0, parameters.Length).Where(i => free[i]).ToArray();
        int m = index.Length;
        Func<double[], double> residualSum = p =>
        {
            double s = 0;
            for (int i = 0; i < x.Length; i++)
            {
                double r = y[i] - model(p, x[i]);
                s += r * r;
            }
            return s;
        };
        rss = residualSum(parameters);
        double lambda = 1e-3;
        double[,] jtj = new double[m, m];
        for (int iteration = 0; iteration < 200 && m > 0; iteration++)
        {
            double[,] jacobian = new double[x.Length, m];
            for (int k = 0; k < m; k++)
            {
                double step = 1e-6 * Math.Max(1e-6, Math.Abs(parameters[index[k]]));
                double[] plus = (double[])parameters.Clone(), minus = (double[])parameters.Clone();
                plus[index[k]] += step;
                minus[index[k]] -= step;
                for (int i = 0; i < x.Length; i++)
                {
                    jacobian[i, k] = (model(plus, x[i]) - model(minus, x[i])) / (2 * step);
                }
            }
            jtj = new double[m, m];
            double[] jtr = new double[m];
            for (int i = 0; i < x.Length; i++)
            {
                double r = y[i] - model(parameters, x[i]);
                for (int a = 0; a < m; a++)
                {
                    jtr[a] += jacobian[i, a] * r;
                    for (int b = 0; b < m; b++)
                    {
                        jtj[a, b] += jacobian[i, a] * jacobian[i, b];
                    }
                }
            }
            bool improved = false;
            while (lambda < 1e12)
            {
                double[,] damped = (double[,])jtj.Clone();
                for (int a = 0; a < m; a++)
                {
                    damped[a, a] += lambda * Math.Max(jtj[a, a], 1e-12);
                }
                double[] delta = Solve(damped, jtr);
                if (null == delta)
                {
                    lambda *= 10;
                    continue;
                }
                double[] trial = (double[])parameters.Clone();
                for (int k = 0; k < m; k++)
                {
                    trial[index[k]] += delta[k];
                }
                double trialRss = residualSum(trial);
                if (trialRss < rss)
                {
                    bool converged = rss - trialRss <= 1e-12 * Math.Max(rss, 1e-300);
                    Array.Copy(trial, parameters, parameters.Length);
                    rss = trialRss;
                    lambda = Math.Max(lambda / 10, 1e-12);
                    improved = !converged;
                    break;
                }
                lambda *= 10;
            }
            if (!improved)
            {
                break;
            }
        }
        double[] errors = new double[parameters.Length];
        if (m > 0)
        {
            double[,] covariance = Invert(jtj);
            if (null == covariance)
            {
                return null;
            }
            double variance = x.Length > m ? rss / (x.Length - m) : 0.0;
            for (int k = 0; k < m; k++)
            {
                errors[index[k]] = Math.Sqrt(Math.Max(0.0, covariance[k, k] * variance));
            }
        }
        return errors;
    }

    #endregion

    #region Fit functions

    private static FTSFUNC* CreateFunction(uint type, string[] names, double[] values)
    {
        FTSFUNC* function = (FTSFUNC*)calloc(1UL, (ulong)sizeof(FTSFUNC));
        function->type = type;
        function->numberOfParameters = (uint)names.Length;
        function->parameters = (FTSFunctionParameter**)calloc((ulong)Math.Max(1, names.Length), (ulong)IntPtr.Size);
        for (int i = 0; i < names.Length; i++)
        {
            FTSFunctionParameter* parameter = (FTSFunctionParameter*)calloc(1UL, (ulong)sizeof(FTSFunctionParameter));
            byte[] name = Encoding.ASCII.GetBytes(names[i] ?? string.Empty);
            for (int k = 0; k < Math.Min(15, name.Length); k++)
            {
                parameter->name[k] = (sbyte)name[k];
            }
            parameter->Value = values[i];
            parameter->LowerLimit = double.NegativeInfinity;
            parameter->UpperLimit = double.PositiveInfinity;
            function->parameters[i] = parameter;
        }
        return function;
    }

    public static FTSFUNC* FTS_CreateGaussian(double Amplitude, double Mean, double Sigma, double Baseline)
    {
        return CreateFunction(FTS_FUNC_GAUSSIAN, new[] { "Amplitude", "Mean", "Sigma", "Baseline" }, new[] { Amplitude, Mean, Sigma, Baseline });
    }

    /// <summary>
    /// Lorentzian with the full width at half maximum Width.
    /// </summary>
    public static FTSFUNC* FTS_CreateLorentzian(double Amplitude, double Mean, double Width, double Baseline)
    {
        return CreateFunction(FTS_FUNC_LORENTZIAN, new[] { "Amplitude", "Mean", "Width", "Baseline" }, new[] { Amplitude, Mean, Width, Baseline });
    }

    internal static FTSFUNC* CreatePolynomial(int order, IEnumerable<double> coefficients)
    {
        double[] c = (coefficients ?? Enumerable.Empty<double>()).Concat(Enumerable.Repeat(0.0, order + 1)).Take(order + 1).ToArray();
        return CreateFunction(FTS_FUNC_POLYNOMIAL, Enumerable.Range(0, order + 1).Select(k => "c" + k).ToArray(), c);
    }

    /// <summary>
    /// The sum of two functions: its parameters are those of term1 followed by those of term2,
    /// and its func field points at copies of the two terms, so the inputs stay with their owners.
    /// </summary>
    public static FTSFUNC* FTS_AddFunctions(FTSFUNC* term1, FTSFUNC* term2)
    {
        if (null == term1 || null == term2)
        {
            return null;
        }
        FTSFUNC* function = (FTSFUNC*)calloc(1UL, (ulong)sizeof(FTSFUNC));
        function->type = FTS_FUNC_COMPOSITE;
        FTSFUNC** terms = (FTSFUNC**)calloc(2UL, (ulong)IntPtr.Size);
        terms[0] = CopyFunction(term1);
        terms[1] = CopyFunction(term2);
        function->func = terms;
        function->numberOfParameters = terms[0]->numberOfParameters + terms[1]->numberOfParameters;
        function->parameters = (FTSFunctionParameter**)calloc((ulong)Math.Max(1u, function->numberOfParameters), (ulong)IntPtr.Size);
        for (uint i = 0; i < function->numberOfParameters; i++)
        {
            function->parameters[i] = i < terms[0]->numberOfParameters ? terms[0]->parameters[i] : terms[1]->parameters[i - terms[0]->numberOfParameters];
        }
        return function;
    }

    internal static FTSFUNC* CopyFunction(FTSFUNC* source)
    {
        if (FTS_FUNC_COMPOSITE == source->type)
        {
            FTSFUNC** terms = (FTSFUNC**)source->func;
            return FTS_AddFunctions(terms[0], terms[1]);
        }
        FTSFUNC* function = CreateFunction(source->type, new string[source->numberOfParameters], new double[source->numberOfParameters]);
        for (uint i = 0; i < source->numberOfParameters; i++)
        {
            *function->parameters[i] = *source->parameters[i];
        }
        return function;
    }

    internal static void FreeFunction(FTSFUNC* function)
    {
        if (null == function)
        {
            return;
        }
        if (FTS_FUNC_COMPOSITE == function->type)
        {
            FTSFUNC** terms = (FTSFUNC**)function->func;
            FreeFunction(terms[0]);
            FreeFunction(terms[1]);
            free(terms);
        }
        else
        {
            for (uint i = 0; i < function->numberOfParameters; i++)
            {
                free(function->parameters[i]);
            }
        }
        free(function->parameters);
        free(function);
    }

    /// <summary>
    /// Value at x, with the parameter values p starting at offset in the order of the
    /// function's parameters.
    /// </summary>
    internal static double Evaluate(FTSFUNC* function, double[] p, int offset, double x)
    {
        switch (function->type)
        {
            case FTS_FUNC_GAUSSIAN:
                {
                    double d = (x - p[offset + 1]) / p[offset + 2];
                    return p[offset] * Math.Exp(-0.5 * d * d) + p[offset + 3];
                }
            case FTS_FUNC_LORENTZIAN:
                {
                    double h = 0.5 * p[offset + 2];
                    double d = x - p[offset + 1];
                    return p[offset] * h * h / (d * d + h * h) + p[offset + 3];
                }
            case FTS_FUNC_POLYNOMIAL:
                {
                    double sum = 0.0;
                    for (int k = (int)function->numberOfParameters - 1; k >= 0; k--)
                    {
                        sum = sum * x + p[offset + k];
                    }
                    return sum;
                }
            case FTS_FUNC_COMPOSITE:
                {
                    FTSFUNC** terms = (FTSFUNC**)function->func;
                    return Evaluate(terms[0], p, offset, x) + Evaluate(terms[1], p, offset + (int)terms[0]->numberOfParameters, x);
                }
            default:
                return double.NaN;
        }
    }

    /// <summary>
    /// Fits the free parameters of the function to the points startIndex..stopIndex of the
    /// spectrum and writes values and errors back into the function. A Gaussian or Lorentzian
    /// term whose start describes no peak in these points starts from the points' peak guess.
    /// </summary>
    internal static int FitFunction(FTSFUNC* function, spectrum_t* target, uint startIndex, uint stopIndex, out double rss, out double rSquare, out uint degreesOfFreedom)
    {
        rss = 0;
        rSquare = 0;
        degreesOfFreedom = 0;
        if (null == function || null == target || startIndex > stopIndex || stopIndex >= target->length)
        {
            return ParameterError;
        }
        double[] x = GetX(target).Skip((int)startIndex).Take((int)(stopIndex - startIndex + 1)).ToArray();
        double[] y = GetY(target).Skip((int)startIndex).Take(x.Length).ToArray();
        int count = (int)function->numberOfParameters;
        double[] p = new double[count];
        bool[] freeParameter = new bool[count];
        for (int i = 0; i < count; i++)
        {
            freeParameter[i] = 0 == function->parameters[i]->fixedValue;
            p[i] = function->parameters[i]->Value;
        }
        bool[] polynomial = new bool[count];
        StartTerms(function, p, freeParameter, polynomial, 0, x, PeakGuess(target, startIndex, stopIndex));
        int free = freeParameter.Count(f => f);
        if (x.Length <= free)
        {
            return ParameterError;
        }
        if (FTS_FUNC_COMPOSITE == function->type)
        {
            // The polynomial of a sum first fits the points alone under the start of the other
            // terms, so the whole fit starts near the points.
            LevenbergMarquardt((q, v) => Evaluate(function, q, 0, v), x, y, p, polynomial, out rss);
        }
        double[] errors = LevenbergMarquardt((q, v) => Evaluate(function, q, 0, v), x, y, p, freeParameter, out rss);
        if (null == errors || p.Any(v => double.IsNaN(v) || double.IsInfinity(v)))
        {
            return FitFailure;
        }
        for (int i = 0; i < count; i++)
        {
            function->parameters[i]->Value = p[i];
            function->parameters[i]->Error = errors[i];
        }
        double mean = y.Average();
        double total = y.Sum(v => (v - mean) * (v - mean));
        rSquare = total > 0 ? 1.0 - rss / total : 1.0;
        degreesOfFreedom = (uint)(x.Length - free);
        return SUCCESS;
    }

    /// <summary>
    /// The free parameters of each Gaussian or Lorentzian term, at offset in p, whose mean lies
    /// outside x or whose width is not positive take the peak guess; those of each polynomial
    /// term are marked in polynomial.
    /// </summary>
    private static void StartTerms(FTSFUNC* function, double[] p, bool[] free, bool[] polynomial, int offset, double[] x, double[] guess)
    {
        if (FTS_FUNC_COMPOSITE == function->type)
        {
            FTSFUNC** terms = (FTSFUNC**)function->func;
            StartTerms(terms[0], p, free, polynomial, offset, x, guess);
            StartTerms(terms[1], p, free, polynomial, offset + (int)terms[0]->numberOfParameters, x, guess);
        }
        else if (FTS_FUNC_POLYNOMIAL == function->type)
        {
            for (int i = 0; i < function->numberOfParameters; i++)
            {
                polynomial[offset + i] = free[offset + i];
            }
        }
        else if ((FTS_FUNC_GAUSSIAN == function->type || FTS_FUNC_LORENTZIAN == function->type)
            && !(p[offset + 1] >= x.Min() && p[offset + 1] <= x.Max() && p[offset + 2] > 0))
        {
            for (int i = 0; i < 4; i++)
            {
                if (free[offset + i])
                {
                    p[offset + i] = FTS_FUNC_LORENTZIAN == function->type && 2 == i ? 2.3548200450309493 * guess[i] : guess[i];
                }
            }
        }
    }

    /// <summary>
    /// Starting values of a peak in points startIndex..stopIndex: baseline the smaller end value,
    /// amplitude the largest value above it, mean the centroid and width the second moment.
    /// </summary>
    internal static double[] PeakGuess(spectrum_t* spectrum, uint startIndex, uint stopIndex)
    {
        double[] x = GetX(spectrum), y = GetY(spectrum);
        double baseline = Math.Min(y[startIndex], y[stopIndex]);
        double weight = 0, centroid = 0, peak = double.MinValue;
        for (uint i = startIndex; i <= stopIndex; i++)
        {
            double w = Math.Max(0.0, y[i] - baseline);
            weight += w;
            centroid += w * x[i];
            peak = Math.Max(peak, y[i] - baseline);
        }
        centroid = weight > 0 ? centroid / weight : x[(startIndex + stopIndex) / 2];
        double spread = 0;
        for (uint i = startIndex; i <= stopIndex; i++)
        {
            spread += Math.Max(0.0, y[i] - baseline) * (x[i] - centroid) * (x[i] - centroid);
        }
        double sigma = weight > 0 ? Math.Sqrt(spread / weight) : Math.Abs(x[stopIndex] - x[startIndex]) / 4;
        return new[] { peak, centroid, Math.Max(sigma, 1e-12), baseline };
    }

    #endregion

    #region Reference fit

    /// <summary>
    /// State of one reference fit, found by the address of its FTSREFERENCEFIT.
    /// </summary>
    private class ReferenceFitState
    {
        public double[] X;
        public double[] Y;
        public int XUnit;
        public readonly List<double[]> ReferenceX = new List<double[]>();
        public readonly List<double[]> ReferenceY = new List<double[]>();
        public readonly List<bool> FitCoefficient = new List<bool>();
        public readonly List<bool> FitShift = new List<bool>();
        public int PolynomialOrder = -1;
        public double[] Coefficients = new double[0];
        public double[] Shifts = new double[0];
        public double[] Polynomial = new double[0];
    }

    private static readonly Dictionary<IntPtr, ReferenceFitState> s_referenceFits = new Dictionary<IntPtr, ReferenceFitState>();

    internal static FTSREFERENCEFIT* CreateReferenceFit()
    {
        FTSREFERENCEFIT* fit = (FTSREFERENCEFIT*)calloc(1UL, (ulong)sizeof(FTSREFERENCEFIT));
        fit->result = calloc(1UL, (ulong)sizeof(FTSFITRESULT));
        fit->fitRegionLow = double.NegativeInfinity;
        fit->fitRegionHigh = double.PositiveInfinity;
        lock (s_referenceFits)
        {
            s_referenceFits[new IntPtr(fit)] = new ReferenceFitState();
        }
        return fit;
    }

    internal static void ReleaseReferenceFit(FTSREFERENCEFIT* fit)
    {
        if (null == fit)
        {
            return;
        }
        lock (s_referenceFits)
        {
            s_referenceFits.Remove(new IntPtr(fit));
        }
        free(fit->result);
        free(fit);
    }

    private static ReferenceFitState GetState(FTSREFERENCEFIT* fit)
    {
        ReferenceFitState state;
        lock (s_referenceFits)
        {
            return null != fit && s_referenceFits.TryGetValue(new IntPtr(fit), out state) ? state : null;
        }
    }

    public static int FTS_SetMeasuredDataOfFit(FTSREFERENCEFIT* fit, spectrum_t* spectrum)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || null == spectrum || 0 == spectrum->length)
        {
            return ParameterError;
        }
        state.X = GetX(spectrum);
        state.Y = GetY(spectrum);
        state.XUnit = spectrum->xAxisUnit;
        return SUCCESS;
    }

    public static int FTS_AddPolynomialToFit(FTSREFERENCEFIT* fit, int polynomialOrder)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || polynomialOrder < 0 || polynomialOrder > 20)
        {
            return ParameterError;
        }
        state.PolynomialOrder = polynomialOrder;
        return SUCCESS;
    }

    /// <summary>
    /// The fit region in the unit given; it is converted to the x unit of the measured data.
    /// </summary>
    public static int FTS_UpdateFitRange(FTSREFERENCEFIT* fit, double low, double high, int unit)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || !(low < high))
        {
            return ParameterError;
        }
        if (null != state.X && unit != state.XUnit && 0 != unit)
        {
            double a = FromWaveNumber(ToWaveNumber(low, unit, null), state.XUnit, null);
            double b = FromWaveNumber(ToWaveNumber(high, unit, null), state.XUnit, null);
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                return UnitMismatch;
            }
            low = Math.Min(a, b);
            high = Math.Max(a, b);
        }
        fit->fitRegionLow = low;
        fit->fitRegionHigh = high;
        fit->fitRegionUnit = null != state.X ? state.XUnit : unit;
        return SUCCESS;
    }

    internal static int AddReferenceToFit(FTSREFERENCEFIT* fit, spectrum_t* reference, bool fitCoefficient, bool fitShift)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || null == reference || reference->length < 2)
        {
            return ParameterError;
        }
        if (null != state.X && reference->xAxisUnit != state.XUnit)
        {
            return UnitMismatch;
        }
        state.ReferenceX.Add(GetX(reference));
        state.ReferenceY.Add(GetY(reference));
        state.FitCoefficient.Add(fitCoefficient);
        state.FitShift.Add(fitShift);
        return SUCCESS;
    }

    private static double InterpolateAt(double[] x, double[] y, double at)
    {
        int n = x.Length;
        bool increasing = x[n - 1] >= x[0];
        if (increasing ? at <= x[0] : at >= x[0])
        {
            return y[0];
        }
        if (increasing ? at >= x[n - 1] : at <= x[n - 1])
        {
            return y[n - 1];
        }
        int low = 0, high = n - 1;
        while (high - low > 1)
        {
            int mid = (low + high) / 2;
            if (increasing ? x[mid] <= at : x[mid] >= at)
            {
                low = mid;
            }
            else
            {
                high = mid;
            }
        }
        double f = (at - x[low]) / (x[high] - x[low]);
        return y[low] * (1 - f) + y[high] * f;
    }

    /// <summary>
    /// Fits measured = sum c_i * reference_i(x - shift_i) + polynomial over the fit region.
    /// Coefficients that are not fitted stay 1, shifts that are not fitted stay 0.
    /// </summary>
    internal static int DoReferenceFit(FTSREFERENCEFIT* fit)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || null == state.X || (0 == state.ReferenceX.Count && state.PolynomialOrder < 0))
        {
            return ParameterError;
        }
        int[] inRange = Enumerable.Range(0, state.X.Length).Where(i => state.X[i] >= fit->fitRegionLow && state.X[i] <= fit->fitRegionHigh).ToArray();
        double[] x = inRange.Select(i => state.X[i]).ToArray();
        double[] y = inRange.Select(i => state.Y[i]).ToArray();
        int references = state.ReferenceX.Count;
        int polynomial = state.PolynomialOrder + 1;
        int count = 2 * references + polynomial;
        if (x.Length <= count)
        {
            return DimensionMismatch;
        }
        double centre = x.Average();
        double[] p = new double[count];
        bool[] freeParameter = new bool[count];
        for (int r = 0; r < references; r++)
        {
            p[2 * r] = 1.0;
            freeParameter[2 * r] = state.FitCoefficient[r];
            freeParameter[2 * r + 1] = state.FitShift[r];
        }
        for (int k = 0; k < polynomial; k++)
        {
            freeParameter[2 * references + k] = true;
        }
        Func<double[], double, double> model = (q, at) =>
        {
            double sum = 0;
            for (int r = 0; r < references; r++)
            {
                sum += q[2 * r] * InterpolateAt(state.ReferenceX[r], state.ReferenceY[r], at - q[2 * r + 1]);
            }
            double t = 1.0;
            for (int k = 0; k < polynomial; k++)
            {
                sum += q[2 * references + k] * t;
                t *= at - centre;
            }
            return sum;
        };
        double rss;
        if (null == LevenbergMarquardt(model, x, y, p, freeParameter, out rss))
        {
            return FitFailure;
        }
        state.Coefficients = Enumerable.Range(0, references).Select(r => p[2 * r]).ToArray();
        state.Shifts = Enumerable.Range(0, references).Select(r => p[2 * r + 1]).ToArray();
        state.Polynomial = Expand(Enumerable.Range(0, polynomial).Select(k => p[2 * references + k]).ToArray(), centre);
        FTSFITRESULT* result = (FTSFITRESULT*)fit->result;
        result->size = (uint)Math.Min(references, 128);
        for (int r = 0; r < result->size; r++)
        {
            result->coefficient[r] = state.Coefficients[r];
            result->shift[r] = state.Shifts[r];
        }
        return SUCCESS;
    }

    internal static double[] GetFittedPolynomial(FTSREFERENCEFIT* fit)
    {
        ReferenceFitState state = GetState(fit);
        return null == state ? new double[0] : (double[])state.Polynomial.Clone();
    }

    /// <summary>
    /// Reference number index scaled by its coefficient and moved by its shift, on the grid of
    /// the measured data.
    /// </summary>
    internal static int GetScaledReference(FTSREFERENCEFIT* fit, uint index, spectrum_t* destination)
    {
        ReferenceFitState state = GetState(fit);
        if (null == state || null == state.X || index >= state.Coefficients.Length)
        {
            return ParameterError;
        }
        double c = state.Coefficients[index], shift = state.Shifts[index];
        double[] y = state.X.Select(at => c * InterpolateAt(state.ReferenceX[(int)index], state.ReferenceY[(int)index], at - shift)).ToArray();
        SetData(destination, (double[])state.X.Clone(), y, 0, 0, null);
        destination->xAxisUnit = (ushort)state.XUnit;
        return SUCCESS;
    }

    #endregion
}
