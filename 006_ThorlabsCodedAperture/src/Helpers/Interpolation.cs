using System;
using System.Collections.Generic;
using System.Linq;

using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.CodedAperture.Helpers
{
    /// <summary>
    /// Methods of Interpolating a spectrum
    /// </summary>
    public static class Interpolation
    {
        /// <summary>
        /// Calculating minimal diff between neighboring points of sequence
        /// </summary>
        /// <param name="series">coordinates of points in series</param>
        /// <returns>min distance</returns>
        public static double GetMinimumDistance(IEnumerable<double> series)
        {
            double result = double.MaxValue;
            foreach(double point in series)
            {
                // Points equal to the current one are excluded, so duplicates do not give a zero
                // distance. A series with fewer than two distinct values makes Min throw. The cost
                // is quadratic in length.
                double noClosest = series.Where(x => x != point).Select(x => Math.Abs(x - point)).Min();
                if(noClosest < result) { result = noClosest; }
            }
            return result;
        }
        /// <summary>
        /// Make interpolation interval from the single point given by Index
        /// </summary>
        /// <param name="coords">sequence of points, for extraction of interpolation interval</param>
        /// <param name="centralIndex">index of Center of the given interval</param>
        /// <param name="wing">wing of spectrum/distance around central point, for extraction of interpolation points. Must be equal to 1*fwhm (one fwhm) of slit curve contribution into PSF</param>
        /// <param name="interval">extracted interpolation interval</param>
        /// <returns>tuple of indices - start and finish points, provided interpolation interval will be analyzed</returns>
        public static Tuple<int,int> GetInterpolationInterval_FromIndex(IEnumerable<double> coords, int centralIndex, double wing, out IEnumerable<double> interval)
        {
            if(coords == null || coords.Count() == 0 || centralIndex < 0 || centralIndex > (coords.Count() - 1))
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for interpolation, because the given interval is empty or index of central point is out of range");
            }
            double central = coords.ElementAt(centralIndex);
            return GetInterpolationInterval_FromValue(coords, central, wing, out interval);
        }
        /// <summary>
        /// Make interpolation interval from the single point given by Value
        /// </summary>
        /// <param name="coords">sequence of points, for extraction of interpolation interval</param>
        /// <param name="central">value of Central point (wavelength)</param>
        /// <param name="wing">wing of spectrum/distance around central point, for extraction of interpolation points, analog of pixels x4. Must be equal to 1*fwhm (one fwhm) of slit curve contribution into PSF</param>
        /// <param name="interval">extracted interpolation interval</param>
        /// <returns>tuple of indices - start and finish points, provided interpolation interval will be analyzed</returns>
        public static Tuple<int, int>  GetInterpolationInterval_FromValue(IEnumerable<double> coords, double central, double wing, out IEnumerable<double> interval)
        {
            if(coords == null || coords.Count() == 0)
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for interpolation, because the given interval is empty");
            }
            wing = Math.Abs(wing);
            interval = null;
            List<double> values = coords.ToList();
            // Null is returned when the central point lies outside the data by at least the wing,
            // so no sample falls in the window.
            if((central < values[0]) && (wing <= (values[0] - central))) { return null; }
            if((central > values[values.Count - 1]) && (wing <= (central - values[values.Count - 1]))) { return null; }
            // The window is clamped to the data range. For example values 1..10, central 5 and
            // wing 2 give [3, 7], which is indices 2..6.
            double[] borderWave = new double[] { Math.Max(central - wing, values[0]), Math.Min(central + wing, values[values.Count - 1]) };
            // The indices assume ascending coordinates. An empty window yields -1 and makes the
            // extraction return null.
            int[] border = new int[] { values.FindIndex(x => x >= borderWave[0]), values.FindLastIndex(x => x <= borderWave[1]) };
            return ExtractInterpolationInterval(coords, border, ref interval);
        }
        /// <summary>
        /// Make interpolation interval from the single point given by Index and adjacent number of pixels
        /// </summary>
        /// <param name="coords">sequence of points, for extraction of interpolation interval</param>
        /// <param name="centralIndex">index of Center of the given interval</param>
        /// <param name="pixelsRange">number of pixels on each side of the central point, for extraction of interpolation points</param>
        /// <param name="interval">extracted interpolation interval</param>
        /// <returns>tuple of indices - start and finish points, provided interpolation interval will be analyzed</returns>
        public static Tuple<int, int> GetInterpolationInterval_FromPixel(IEnumerable<double> coords, int centralIndex, int pixelsRange, out IEnumerable<double> interval)
        {
            if(coords == null || coords.Count() == 0 || centralIndex < 0 || centralIndex > (coords.Count() - 1))
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract pixels interval for interpolation, because the given interval is empty or index of central point is out of range");
            }
            interval = null;
            pixelsRange = Math.Abs(pixelsRange);
            // The window is clamped to valid indices, so near an edge it becomes asymmetric.
            int[] border = new int[] { Math.Max(centralIndex - pixelsRange, 0), Math.Min(centralIndex + pixelsRange, (coords.Count() - 1)) };
            return ExtractInterpolationInterval(coords, border, ref interval);
        }
        /// <summary>
        /// Extraction of interpolation window from range of the wavelengths
        /// </summary>
        /// <param name="coords">sequence of points, for extraction of interpolation interval</param>
        /// <param name="border">points of the interval extraction, [start, finish]</param>
        /// <param name="interval">extracted interpolation interval</param>
        /// <returns>tuple of indices - start and finish points, provided interpolation interval will be analyzed</returns>
        static Tuple<int, int> ExtractInterpolationInterval(IEnumerable<double> coords, int[] border, ref IEnumerable<double> interval)
        {
            // A negative border means the window was not found, and null is returned with the
            // interval left null.
            if(border.All(x => x >= 0))
            {
                int size = border[1] - border[0] + 1;
                double[] res = new double[size];
                Array.Copy(coords.ToArray(), border[0], res, 0, size);
                interval = res.Clone() as IEnumerable<double>;
                return new Tuple<int,int>(border[0], border[1]);
            }
            return null;
        }
        /// <summary>
        /// Construction of Vandermonde by provided coordinates
        /// </summary>
        /// <remarks>V(m,m) = (x(0)^0, x(1)^0, x(2)^0, ..., x(m-1)^0)</remarks>
        /// <remarks>V(m,m) = (x(0)^1, x(1)^1, x(2)^1, ..., x(m-1)^1)</remarks>
        /// <remarks>...</remarks>
        /// <remarks>V(m,m) = (x(0)^(n-1), x(1)^(n-1), x(2)^(n-1), ..., x(m-1)^(n-1))</remarks>
        /// <param name="points">source coordinates of points</param>
        /// <param name="order">polynom order</param>
        /// <returns>dictionary by polynomial order, which contain values of Vandermonde, range of order = [0...(order-1)]</returns>
        public static Dictionary<uint, IEnumerable<double>> Vandermonde(IEnumerable<double> points, uint order)
        {
            Dictionary<uint, IEnumerable<double>> result = new Dictionary<uint, IEnumerable<double>>();
            if(points != null && points.Count() > 0)
            {
                // Row k holds every point raised to power k, for k in 0..order, which gives order
                // + 1 rows. For example points [2, 3] with order 2 give [1,1], [2,3], [4,9].
                result.Add(0, points.Select(x => 1.0));
                if(order > 0)
                {
                    result.Add(1, points);
                }
                if(order > 1)
                {
                    for(uint i = 2; i <= order; i++)
                    {
                        IEnumerable<double> powder = result[i - 1];
                        // Each power is built from the previous row times the points. The rows are
                        // lazy sequences, evaluated on each enumeration.
                        result.Add(i, powder.Zip(points, (x,y) => x * y));
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Polyniomial fitting of experemental data
        /// </summary>
        /// <param name="coordinates">coordinates of measurements</param>
        /// <param name="empiric">experimental data, values in the points, which corresponds to Coordinates sequence element</param>
        /// <param name="order">order of approximation</param>
        /// <param name="kindOfSolver">Tyoe of solver to be used, for example for Constrained curve fitting - CLS, for Unconstrained - PLS block [Partial Pivotting].</param>
        /// <returns>series of factors of fitting</returns>
        public static IEnumerable<double> FitPolynomial(IEnumerable<double> coordinates, IEnumerable<double> empiric, uint order, LeastSquaresSolvers kindOfSolver)
        {
            if(coordinates == null || empiric == null || coordinates.Count() == 0 || empiric.Count() == 0) { return null; }
            Dictionary<uint, IEnumerable<double>> vandermondeMatrix = Vandermonde(coordinates, order);
            // An order above zero on nonempty input yields order + 1 rows. A mismatch here also
            // covers unequal lengths of coordinates and values.
            if(coordinates.Count() != empiric.Count() || vandermondeMatrix.Count() != (order + 1))
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make Polynomial Fit, because dimensions of coordinates and values do not match");
            }
            double[][] matrix = new double[order + 1][];
            for(uint i = 0; i <= order; i++)
            {
                matrix[i] = ((vandermondeMatrix[i] != null && vandermondeMatrix[i].Count() == empiric.Count()) ? (vandermondeMatrix[i].ToArray().Clone() as double[]) : throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make Polynomial Fit, because dimensions of coordinates and values do not match"));
            }
            double[] value = (empiric.ToArray().Clone() as double[]);
            double[] solution;
            LeastSquaresSolverFactory.GetSolver(kindOfSolver).Solve(matrix, value, out solution);
            // Any NaN, infinite or extreme coefficient rejects the whole fit, and null is
            // returned. Callers treat null as a failed fit.
            return ((solution != null && solution.Length == (order + 1) && solution.All(x => !double.IsNaN(x) && x < double.MaxValue && x > double.MinValue && !double.IsInfinity(x))) ? solution : null);
        }
        /// <summary>
        /// Calculate coordinate transoform
        /// </summary>
        /// <param name="polynom">coefficients of polynom</param>
        /// <param name="coordinates">list of pository for transfomation</param>
        /// <returns>transformed list of coordinates</returns>
        public static IEnumerable<double> ApplyPolynom(IEnumerable<double> polynom, IEnumerable<double> coordinates)
        {
            if(polynom == null || coordinates == null) { return null; }
            // An empty coefficient list leaves the coordinates unchanged rather than producing
            // zeros.
            if(polynom.Count() == 0 || coordinates.Count() == 0) { return coordinates; }

            double[] transform = polynom.ToArray();
            Dictionary<uint, IEnumerable<double>> vandermondeMatrix = Vandermonde(coordinates, (uint)(transform.Length - 1));

            // The result starts at the constant term and adds transform[i] * x^i. For example [1,
            // 2, 3] at x = 2 gives 1 + 4 + 12 = 17.
            IEnumerable<double> result = coordinates.Select(x => transform[0]);

            if(transform.Length > 1)
            {
                for(uint i = 1; i < transform.Length; i++)
                {
                    // This is materialized here, because the lambda captures the shared loop
                    // variable i and would otherwise read its final value when enumerated later.
                    double[] augment = (vandermondeMatrix[i].Select(z => transform[i] * z).ToArray().Clone() as double[]);
                    result = result.Zip(augment, (x, y) => x + y);
                }
            }
            return result;
        }
        /// <summary>
        /// Get analytical solution of linear equation A * x + B = 0
        /// </summary>
        /// <param name="coeffs">coefficients of the linear equation</param>
        /// <returns>x = -1.0 * B / A</returns>
        public static double AnalyticalSolve_FirstOrder(IEnumerable<double> coeffs)
        {
            const uint order = 1;
            if(coeffs.Count() < order + 1) { throw new SpectrometerException(CodeSpectrometerException.Write_value_error, String.Format("Cannot analyze polynom of order {0}, because too small amount of coefficients provided", order)); }

            // The equation is read as c0 + c1*x = 0, with index 0 the constant. For example [4, 2]
            // gives -2. A zero c1 yields an infinity or NaN rather than an exception.
            return (-1.0) * coeffs.ElementAt(0) / coeffs.ElementAt(1);
        }
        /// <summary>
        /// Get analytical solution quadratic equation A * x ^ 2 + B * x + C = 0
        /// </summary>
        /// <param name="coeffs">coefficients of the quadratic equation</param>
        /// <returns>set of gehe solutions [x1, x2], corresponding to boundary points, which specifies prolapse of quadratic function - local maximum and minimum</returns>
        public static Tuple<double, double> AnalyticalSolve_SecondOrder(IEnumerable<double> coeffs)
        {
            const uint order = 2;
            if(coeffs.Count() < order + 1) { throw new SpectrometerException(CodeSpectrometerException.Write_value_error, String.Format("Cannot analyze polynom of order {0}, because too small amount of coefficients provided", order)); }
            double[] polynom = new double[3];
            for(int i = 0; i <= 2; i++) { polynom[i] = coeffs.ElementAt(i); }

            // The discriminant is c1^2 - 4*c0*c2 over ascending coefficients. A negative value
            // means no real roots, and null is returned.
            double delta = polynom[1] * polynom[1] - 4.0 * polynom[0] * polynom[2];
            if(delta < 0) { return null; }
            // With no quadratic term this falls back to the linear root, returned twice so callers
            // always get two values.
            if(polynom[2] == 0)
            {
                if(polynom[1] == 0) { return null; }
                else
                {
                    double solutionSingle = AnalyticalSolve_FirstOrder(polynom);
                    return new Tuple<double, double>(solutionSingle, solutionSingle);
                }
            }
            // The coefficients are read in ascending powers, index 0 being the constant, so x0 =
            // -B / (2A) is the vertex of c0 + c1*x + c2*x^2.
            double x0 = (-1.0) * polynom[1] / 2.0 / polynom[2];
            if(delta == 0)
            {
                return new Tuple<double, double>(x0, x0);
            }
            // The pair is x0 - shift and x0 + shift. When the leading coefficient is negative,
            // Item1 is the larger root, so callers should not assume ascending order.
            double shift = Math.Sqrt(delta) / 2.0 / polynom[2];
            return new Tuple<double, double>(x0 - shift, x0 + shift);
        }
        /// <summary>
        /// Calculate a Maximum value for Third order polynomial function
        /// </summary>
        /// <param name="polynom">list of coefficients of the polynomial</param>
        /// <returns>calculated coordinate of central point of the peak in polynom</returns>
        public static Tuple<double, double> GetPeak_Polynom_ThirdOrder(IEnumerable<double> polynom)
        {
            const uint order = 3;
            if(polynom.Count() < order + 1) { throw new SpectrometerException(CodeSpectrometerException.Write_value_error, String.Format("Cannot analyze polynom of order {0}, because too small amount of coefficients provided", order)); }
            // Coefficients of the first derivative are c1, 2*c2, 3*c3 in ascending powers. For
            // example [1, 2, 3, 4] gives [2, 6, 12].
            double[] argument = new double[order];
            for(int i = 1; i <= order; i++) { argument[i - 1] = polynom.ElementAt(i); if(i == 2) argument[i - 1] *= 2.0; if(i == 3) argument[i - 1] *= 3.0; }
            // These are the second-derivative coefficients 2*c2 and 6*c3, computed from the first
            // derivative so that the roots can be classified.
            double[] derivative = new double[order - 1];
            for(int i = 1; i <= (order - 1); i++) { derivative[i - 1] = argument[i]; if(i == 2) { derivative[i - 1] *= 2.0; } }
            // The roots of the first derivative are the stationary points. Null means the cubic
            // has no real turning point.
            Tuple<double, double> roots = AnalyticalSolve_SecondOrder(argument);
            if(roots == null) { return null; }
            double[] solutions = new double[] { roots.Item1, roots.Item2 };
            double[] secondDer = ApplyPolynom(derivative, solutions).ToArray();
            double[] values = ApplyPolynom(polynom, solutions).ToArray();
            if(secondDer == null) return null;
            // The root with the smaller (more negative) second derivative is taken as the maximum,
            // and its polynomial value is returned with it.
            if(secondDer[0] < secondDer[1]) { return new Tuple<double, double>(solutions[0], values[0]); }
            else { return new Tuple<double, double>(solutions[1], values[1]); }
        }
        /// <summary>
        /// Calculate coefficients of unique quadratic (of second order) equation, which coves 3 given points
        /// </summary>
        /// <param name="coordinates">coordinates of 3 points, required minimum 1 point more, as required for calculation</param>
        /// <param name="points">values of 3 points, required minimum 1 value more, as required for calculation</param>
        /// <returns>coeffs of polynom A * x ^ 2 + B * x + C = 0</returns>
        public static double[] AnalyticalLagrange_SecondOrder(IEnumerable<double> coordinates, IEnumerable<double> points)
        {
            if(coordinates == null) throw new ArgumentNullException("coordinates");
            if(points == null) throw new ArgumentNullException("points");
            if(coordinates.Count() < 3) throw new ArgumentException("coordinates");
            if(points.Count() < 3) throw new ArgumentException("points");

            double[] x = coordinates.Take(3).ToArray();
            double[] points_ = points.Take(3).ToArray();
            double x0 = x[0];
            double x1 = x[1];
            double x2 = x[2];
            double y0 = points_[0];
            double y1 = points_[1];
            double y2 = points_[2];

            // The denominator is zero whenever two of the first three coordinates coincide. Only
            // the first three points are used, and any extra ones are ignored.
            double denominator = (x0 - x1) * (x0 - x2) * (x1 - x2);
            if(denominator == 0) throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make interpolation by points, which have same coordinate");
            double A = y0 * x1 * x2 * (x1 - x2) + y1 * x0 * x2 * (x2 - x0) + y2 * x0 * x1 * (x0 - x1);
            double B = y0 * (x2 * x2 - x1 * x1) + y1 * (x0 * x0 - x2 * x2) + y2 * (x1 * x1 - x0 * x0);
            double C = y0 * (x1 - x2) + y1 * (x2 - x0) + y2 * (x0 - x1);
            // The result is in ascending powers, constant first, despite the A/B/C names. For
            // example (0,0), (1,1), (2,4) gives denominator -2 and returns [0, 0, 1], i.e. x^2.
            return new double[] { A / denominator, B / denominator, C / denominator };
        }
        /// <summary>
        /// Determine an area of points in spectrum located closest to the given peak, which includes full width on the half maximum of the peak
        /// </summary>
        /// <param name="coords">sequence of points of the scale for extraction of interpolation interval</param>
        /// <param name="empiric">sequence of values of the spectrum in point of the given scale (represented by coords sequence)</param>
        /// <param name="central">central point of the peak for extraction of given interpolation interval</param>
        /// <param name="interval">extracted interpolation interval, which will contain given central point</param>
        /// <param name="halfLevel">half value of the peak (intensity value of peak/2)</param>
        /// <returns>tuple of indices - start and finish points, provided FWHM in the given area of spectrum</returns>
        public static Tuple<int, int> DetermineAreaFWHM_FromValue(IEnumerable<double> coords, IEnumerable<double> empiric, double central, out IEnumerable<double> interval, out double halfLevel)
        {
            if(coords == null || coords.Count() == 0 || empiric == null || empiric.Count() == 0)
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for FWHM assessment, because the given interval is empty");
            }
            if(coords.Count() != empiric.Count())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for FWHM assessment, because the given interval is not consistent");
            }
            if(central < coords.First() || central > coords.Last())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make FWHM assessment, because the given peak is out of given interval");
            }
            // The left and right half-maximum crossings become the interval borders. Index 0 is
            // the left walk and index 1 the right walk.
            int[] border = new int[] { DetermineHalfMaximumPoint(coords, empiric, central, false, out double onLeftPeak), DetermineHalfMaximumPoint(coords, empiric, central, true, out double onRightPeak) };
            // The half level is taken from the left call's peak value. Both calls start from the
            // same nearest sample, so both report the same peak.
            halfLevel = (onLeftPeak / 2.0);
            interval = null;
            // An interval narrower than three index steps is rejected as too short for fitting.
            if(border[0] < 0 || border[1] < 0 || border[0] > coords.Count() || border[1] > coords.Count() || (border[1] - border[0]) < 3)
            {
                return null;
            }
            return ExtractInterpolationInterval(coords, border, ref interval);
        }
        /// <summary>
        /// Determine coordinates of closest on both sides from the given peak points, where the value is equal to half of intensity of the given peak
        /// </summary>
        /// <param name="coords">sequence of points of the scale for extraction of half-peak-points</param>
        /// <param name="empiric">sequence of values of the spectrum in point of the given scale (represented by coords sequence)</param>
        /// <param name="central">central point of the peak for extraction of half-peak-points</param>
        /// <param name="direction">go from peak right or left side to extract points</param>
        /// <param name="peakLevel">level of signal in transferred point</param>
        /// <returns>coordinate of half point</returns>
        public static int DetermineHalfMaximumPoint(IEnumerable<double> coords, IEnumerable<double> empiric, double central, bool direction, out double peakLevel)
        {
            if(coords == null || coords.Count() == 0 || empiric == null || empiric.Count() == 0)
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for FWHM assessment, because the given interval is empty");
            }
            if(coords.Count() != empiric.Count())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot extract interval for FWHM assessment, because the given interval is not consistent");
            }
            if(central < coords.First() || central > coords.Last())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make FWHM assessment, because the given peak is out of given interval");
            }
            List<double> distances = coords.Select(x => Math.Abs(x - central)).ToList();
            // The start is the sample nearest to the central coordinate. On ties the first match
            // wins, and Min is recomputed on each comparison.
            int index = distances.FindIndex(x => x == distances.Min());
            if(index == -1)
            {
                peakLevel = 0;
                return -1;
            }
            int shift = (direction == true) ? 1 : -1;
            int last = coords.Count() - 1;
            peakLevel = empiric.ElementAt(index);
            double ratio;
            if((index == 0 && shift < 0) || (index == last && shift > 0)) { return -1; }
            // The walk steps one sample at a time away from the peak until a value falls to half
            // the peak level or below, or until an end of the data is reached.
            do
            {
                index += shift;
                // The ratio is taken relative to the peak sample. For example, with peak 10 the
                // walk stops at the first sample of 5 or less.
                ratio = empiric.ElementAt(index) / peakLevel;
            } while(index > 0 && index < last && ratio > 0.5);
            // Reaching either end of the data counts as failure, because no half-maximum crossing
            // was found inside the data.
            if(index == 0 || index == last) { return -1; }
            return index;
        }
        /// <summary>
        /// Interpolate the curve by 1D polynomial function and calculate relevant coordinates of peak in the max position
        /// </summary>
        /// <param name="coord">sequence of points of the scale for interpolation</param>
        /// <param name="curve">sequence of values of the spectrum for in the points of the scale</param>
        /// <param name="isClarify">indicates that coordinates were recalculated by interpolation</param>
        /// <param name="estimate">Coordinate (and value) of maximum value of the signal</param>
        /// <param name="order">order of polynome to be used for interpolation estimate</param>
        /// <returns>interpolated coordinates of point of peak on X-scale (if success) or original value of point of the value (if failed)</returns>
        public static KeyValuePair<double, double> DetermineMaximum_PolinomialInterpolation(IEnumerable<double> coord, IEnumerable<double> curve, out bool isClarify, KeyValuePair<double, double> estimate = default(KeyValuePair<double, double>), uint order = 3)
        {
            if(coord == null || curve == null || coord.Count() != curve.Count())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot determine Maximum value using curve fitting, because dimensions of coordinates and values do not match");
            }
            isClarify = false;
            int index = 0;
            // A default estimate, with key 0 and value 0, means none was given, so the curve's
            // global maximum is used instead.
            if(estimate.Equals(default(KeyValuePair<double, double>)))
            {
                double max = curve.Max();
                index = curve.ToList().IndexOf(max);
                if(index >= 0) { estimate = new KeyValuePair<double, double>(coord.ElementAt(index), max); }
                else { throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot estimate Maximum value before using curve fitting"); }
            }
            else
            {
                // A supplied estimate is located by matching its value against the curve values,
                // not by its coordinate.
                List<double> diff = curve.Select(point => Math.Abs(point - estimate.Value)).ToList();
                index = diff.FindIndex(val => val == diff.Min());
                if(index < 0)
                {
                    throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot upload estimate of Maximum value before using curve fitting");
                }
            }
            // With fewer points than coefficients no fit is possible, so the estimate is returned
            // as is.
            if(coord.Count() < (order + 1))
            {
                return estimate;
            }
            IEnumerable<double> factors = null;
            double[] x = coord.ToArray();
            double[] y = curve.ToArray();
            int left = 0;
            int right = curve.Count() - 1;
            bool moveRight = true;
            var kindOfSolver = LeastSquaresSolvers.PLS;
            // The window shrinks by one sample per failed fit, alternating sides. It steers away
            // from the side where the estimated peak index sits next to the border, so the peak
            // stays inside.
            while(factors == null && ((right - left) >= order))
            {
                //Make subarrays of X and Y
                double[] x_ = new double[right - left + 1];
                Array.Copy(x, left, x_, 0, x_.Length);
                double[] y_ = new double[right - left + 1];
                Array.Copy(y, left, y_, 0, y_.Length);
                factors = FitPolynomial(x_, y_, order, kindOfSolver);
                if(factors == null)
                {
                    if(index == (left + 1)) { moveRight = false; }
                    if(index == (right - 1)) { moveRight = true; }
                    if(moveRight) { left += 1; }
                    else { right -= 1; }
                    moveRight = !moveRight;

                    // Once the window holds exactly order + 1 points, the fit is exactly
                    // determined, and the solver is switched for the remaining attempt.
                    if((right - left) == order) { kindOfSolver = LeastSquaresSolvers.NNLS; }
                }
            }
            if(factors == null) { return estimate; }
            // Refinement only happens for order 3. Any other order returns the estimate even after
            // a successful fit.
            if(order == 3)
            {
                Tuple<double, double> localMax = GetPeak_Polynom_ThirdOrder(factors);
                // The cubic's maximum is accepted only strictly inside the full coordinate range.
                // Otherwise the unrefined estimate is returned and isClarify stays false.
                if(localMax != null && localMax.Item1 > x[0] && localMax.Item1 < x[x.Length - 1])
                {
                    isClarify = true;
                    return new KeyValuePair<double, double>(localMax.Item1, localMax.Item2);
                }
            }
            return estimate;
        }
        /// <summary>
        /// Calculate value of linear function, which covers the only two points in 1d
        /// </summary>
        /// <param name="space">points x0 and x1 for making linear interpolation</param>
        /// <param name="values">values in points x0 and x1 for making linear interpolation - y0 and y1</param>
        /// <param name="coordinates">the points where values are to be calculated</param>
        /// <returns>sequence of interpolated values in given X coordinates, or Y values in case it is not possible to compute value</returns>
        /// <remarks>If coordinates are out of range (left or right) the extreme values are returned</remarks>
        public static IEnumerable<double> LinearInterpolation1D(IList<double> space, IList<double> values, IList<double> coordinates)
        {
            if(space == null || values == null || coordinates == null) { return null; }
            // Mismatched lengths return the coordinates themselves, not interpolated values.
            if(space.Count != values.Count) { return coordinates; }
            return coordinates.Select(coordinate =>
            {
                // The segment is found as the last knot strictly below the coordinate, which
                // assumes ascending space. A coordinate at or below the first knot returns
                // values[0], and one above the last returns the last value.
                int index = space.ToList().FindLastIndex(x => x < coordinate);
                if(index < 0) { return values[0]; }
                if(index == (space.Count - 1)) { return values[index]; }
                //Y = ( (y0 * (Xi - X) + y1 * (X - Xi - 1)) / (Xi - Xi - 1) )
                return ((values[index] * (space[index + 1] - coordinate)) + (values[index + 1] * (coordinate - space[index]))) / (space[index + 1] - space[index]);
            });
        }
        /// <summary>
        /// Calculate coordinate of points located on the space, which corresponds to provided value, and linear function which is covered two provided points [P0 and P1]
        /// </summary>
        /// <param name="space">points x0 and x1 for making linear interpolation</param>
        /// <param name="values">values in points x0 and x1 for making linear interpolation - y0 and y1</param>
        /// <param name="level">the point in values' space where coordinate in space is to be calculated</param>
        /// <returns>coordinate of point in the space (vavelength)</returns>
        /// <remarks>If level is out of value's range (left or right) the extreme values are returned</remarks>
        public static double LinearInterpolation1D_SearchCoordinate(IList<double> space, IList<double> values, double level)
        {
            if(space == null || values == null)
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make interpolation for empty scale", new ArgumentNullException("Given space"));
            }
            if(space.Count != values.Count() || space.Count != 2)
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make interpolation for unmatched scale", new ArgumentException("Predefined points and values"));
            }
            if(level < values.Min() || level > values.Max())
            {
                throw new SpectrometerException(CodeSpectrometerException.Write_value_error, "Cannot make interpolation in a point, which is outside of given scale", new ArgumentOutOfRangeException("Value in the target point"));
            }
            // Equal values make the line flat, so any coordinate matches. The first one is
            // returned to avoid dividing by zero.
            if(values[1] == values[0])
            {
                return space[0];
            }
            //V = [(P1.x - P0.x) / (P1.y - P0.y)] * (Vlevel - P0.y) + P0.x
            double factor = (space[1] - space[0]) / (values[1] - values[0]);
            // For example space [400, 410], values [2, 6] and level 3 give factor 2.5 and result
            // 402.5.
            return space[0] + (level - values[0]) * factor;
        }
        /// <summary>
        /// Convolution of vector data (spectrum) with kernel
        /// </summary>
        /// <param name="spectrum">spectrum values</param>
        /// <param name="kernel">kernel values</param>
        /// <returns>spectrum values convolved with kernel</returns>
        public static double[] Convolution(double[] spectrum, double[] kernel)
        {
            if(spectrum == null || kernel == null)
            {
                throw new ArgumentNullException("Cannot make convolution of empty vector");
            }

            int dataLength = spectrum.Length;
            double[] result = new double[dataLength];

            // Convolution Kernel has to be an odd number.
            int kernelSize = kernel.Length;
            if(kernelSize < 2)
            {
                throw new ArgumentException("Convolution Kernel size is too small: " + kernelSize.ToString("D"));
            }
            // The kernel must be strictly shorter than the spectrum.
            if(kernelSize >= dataLength)
            {
                throw new ArgumentException(String.Format("Spectrum length is too small: {0:D}, while Convolution Kernel has size: {1:D}", dataLength, kernelSize));
            }
            // With an odd size the kernel is centered on the output sample. An even size is
            // accepted, and the center then rounds down.
            int center = (kernelSize - 1) / 2;

            for(int i = 0; i < dataLength; i++)
            {
                result[i] = 0.0;
                for(int j = 0; j < kernelSize; j++)
                {
                    // Samples beyond either end of the spectrum count as zero, so the output keeps
                    // the input length and edges are attenuated.
                    if((i - j + center) >= 0 && (i - j + center) < dataLength)
                    {
                        // The kernel index runs opposite to the spectrum index, which makes this a
                        // true convolution. With size 3, result[i] = s[i+1]*k0 + s[i]*k1 +
                        // s[i-1]*k2.
                        result[i] += spectrum[i - j + center] * kernel[j];
                    }
                }
            }

            return result;
        }
    }
}
