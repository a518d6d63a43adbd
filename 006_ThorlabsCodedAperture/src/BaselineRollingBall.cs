using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Thorlabs.CodedAperture
{
    /// <summary>
    /// Rolling-ball baseline: a sliding minimum, then a sliding maximum of those minima, then a
    /// moving average. The padded working length is _np = length + 2*_padVal, and all outputs are
    /// cut back to the original length.
    /// </summary>
    public class BaselineRollingBall
    {
        #region Constants

        internal const int FeatureWM = 90;
        internal const int FeatureWS = 90;

        internal const int KiraluxWM = 300;
        internal const int KiraluxWS = 300;

        private const int StartWS = 10;
        private const double WavelengthCut = 815;

        private const int TempoCoef = 2;    // we move forward 2 pixels for each window extension pixel added
        private const int PaddingCoef = 1;  // =1 ensures window fully inside the SN1 part

        #endregion

        #region Properties

        /// Rolling Ball Type

        /// <summary>
        /// Determine the computational strategy to use for the RB
        /// </summary>
        public enum TypeRollingBall
        {
            Fixed,          //same RB parameters for entire spectrum
            Dynamic         //the RB parameters change along the spectrum, from StartWS to Kirylux
        }

        // We keep track of the total number of valid data points 
        // after the padding has been added
        // NB: the output spectra are reduced to their original data points,
        // i.e., the first _padVal values are removed

        public BaselineRollingBall.TypeRollingBall _typeRB;
        /// <summary>
        /// Rolling Ball Type
        /// </summary>
        public BaselineRollingBall.TypeRollingBall Type { get { return _typeRB; } }

        private readonly int _transitionStart;
        private readonly int _length;
        private int _padVal;    // padding value
        private int _start;     // starting point of the transition
        private int _startWS;
        private int _np;        // total data points

        /// <summary>
        /// Window size for analysis
        /// </summary>
        public int WindowAnalysis { get { return _wm; } }
        /// <summary>
        /// Window size for smoothing
        /// </summary>
        public int WindowSmooth { get { return _ws; } }

        /// <summary>
        /// The final padding for the length of the spectrum
        /// </summary>
        public int Padding { get { return _np; } }

        #endregion

        #region Constructors
        public BaselineRollingBall(int length) : this(length, KiraluxWM, KiraluxWS)
        {
        }

        private readonly int _wm = KiraluxWM;
        private readonly int _ws = KiraluxWS;
        private readonly int _wsStart = 20;
        private readonly int _transitionMain = FeatureWM;

        /// <summary>
        /// Set constant RB windows
        /// </summary>
        /// <param name="length"></param>
        /// <param name="wm"></param>
        /// <param name="ws"></param>
        public BaselineRollingBall(int length, int wm, int ws)
        {
            if (length < Math.Max(wm, ws))
                throw new ArgumentOutOfRangeException("Spectrum cannot have length less than Rolling Ball parameters");
            if ((wm < 2) || (ws < 2))
                throw new ArgumentOutOfRangeException("Too small values for Rolling Ball parameters");

            _typeRB = TypeRollingBall.Fixed;
            _length = length;
            _wm = wm;
            _ws = ws;

            SetIndependentParameters();
        }

        private void SetIndependentParameters()
        {
            // Each side is padded by 3*_wm+1 points. With wm=300 and length 1000 this gives
            // _padVal=901 and _np=2802.
            _padVal = 3 * _wm + 1;
            // Half-width of the first minimum window, rounded up. For wm=300 this is
            // ceil(301/2)=151.
            _start = (int)Math.Ceiling((_wm + 1.0) / 2.0);
            _np = _length + 2 * _padVal;
        }


        /// <summary>
        /// Lets the RB work dynamically via wavelength cut and smoothing transition
        /// </summary>
        /// <param name="scale"></param>
        public BaselineRollingBall(IEnumerable<double> scale) : this(scale.Count(), FeatureWM, KiraluxWS, StartWS, scale.ToList().FindIndex(x => x>WavelengthCut),TempoCoef)
        {
        }

        private BaselineRollingBall(int length, int wm, int wsMain, int wsStart, int transitionStart, int tempo)
        {
            if (length < Math.Max(wsStart, wsMain))
                throw new ArgumentOutOfRangeException("Spectrum cannot have length less than Rolling Ball parameters");
            if ((wsStart < 2) || (wsMain < 2))
                throw new ArgumentOutOfRangeException("Too small values for Rolling Ball parameters");
            // The window grows by one point every tempo points. From 10 to 300 with tempo 2 the
            // transition spans 580 points past the cut.
            int transitionMain = transitionStart + tempo * (wsMain - wsStart);
            // FindIndex returns -1 when no wavelength exceeds the cut, and that case is rejected
            // here. The transition must also end inside the spectrum.
            if ((transitionStart < 0) || (transitionMain <= transitionStart) || (transitionMain > length))
                throw new ArgumentOutOfRangeException("Invalid transition points for the Rolling Ball parameters");

            _typeRB = TypeRollingBall.Dynamic;
            _length = length;
            _wm = wm;
            _ws = wsMain;
            _wsStart = wsStart;

            SetIndependentParameters_Dynamic();
            // The transition indexes are shifted by _padVal because the smoothing runs on the
            // padded array.
            _transitionStart = transitionStart + _padVal;
            _transitionMain = transitionMain + _padVal;
        }

        private void SetIndependentParameters_Dynamic()
        {
            SetIndependentParameters();
            _startWS = (int)Math.Ceiling((_wsStart + 1.0) / 2.0);
        }

        #endregion

        /// <summary>
        /// Rolling Ball execution starting from enumerable data and returning the result in arrays
        /// </summary>
        /// <param name="spectrum">Input spectrum</param>
        public double[][] RollingBallExtender(IEnumerable<double> spectrum)
        {
            double[] s1, s2, s3, s4;
            return RollingBallExtender(spectrum.ToArray(), out s1, out s2, out s3, out s4);
        }

        /// <summary>
        /// Rolling Ball execution returning the intermediate variables
        /// </summary>
        /// <param name="spectrum">Input spectrum</param>
        /// <param name="yPad">Padded version of the spectrum (method output)</param>
        /// <param name="T1">Minimizers (method output)</param>
        /// <param name="T2">Maxmimizers (method output)</param>   
        /// <param name="smooth">Smoothed spectrum</param>
        /// <returns>Baseline-subtracted spectrum in first position, baseline in second position</returns>

        public double[][] RollingBallExtender(double[] spectrum, out double[] yPad, out double[] T1, out double[] T2, out double[] smooth)
        {
            if (spectrum == null) throw new ArgumentNullException(nameof(spectrum));
            // The length must exceed both windows and match the length given at construction, or
            // the padding and window indexes fall out of range.
            if ((spectrum.Length <= _wm) || (spectrum.Length <= _ws) 
                || (spectrum.Length != _length))
                throw new ArgumentOutOfRangeException(nameof(spectrum));

            yPad = GetPaddingExtension(spectrum);

            smooth = new double[_np];
            T1 = new double[_np];
            T2 = new double[_np];

            // The minimizers must run before the maximizers, because T2 is computed from T1, not
            // from the spectrum.
            GetMinimizers(yPad, ref T1);
            GetMaximizers(T1, ref T2);

            switch (_typeRB)
            {
                case TypeRollingBall.Fixed:
                    GetBaselineSmoothing(T2, ref smooth);
                    break;

                case TypeRollingBall.Dynamic:
                    GetBaselineSmoothing_Dynamic(T2, ref smooth);
                    break;
            }

            // Returns the spectrum minus the baseline in [0] and the baseline in [1], both with
            // the original length.
            return DropPaddingExtension(spectrum, smooth);
        }

        private double[] GetPaddingExtension(double[] spectrum, int coef = PaddingCoef)
        {
            int padStep = _wm * coef;
            // Extrapolation slope taken over the first padStep points. The slope is flipped, so
            // the pad mirrors the edge trend. padStep must not exceed the spectrum length, which
            // the length check in RollingBallExtender guarantees for coef=1.
            double prePadStep = (spectrum[0] - spectrum[padStep - 1]) / padStep;
            double postPadStep = (spectrum[spectrum.Length - padStep] - spectrum[spectrum.Length - 1]) / padStep;
            double[] prePad = new double[_padVal];
            double[] postPad = new double[_padVal];
            double[] npad = new double[_np];

            for (int ind = 1; ind <= _padVal; ind++)
            {
                // prePad is filled from its right end so that the point nearest the data lies one
                // slope step from spectrum[0].
                prePad[_padVal - ind] = spectrum[0] + prePadStep * ind;
                postPad[ind - 1] = spectrum[spectrum.Length - 1] + postPadStep * ind;
            }
            Array.Copy(prePad, 0, npad, 0, _padVal);
            Array.Copy(spectrum, 0, npad, _padVal, spectrum.Length);
            Array.Copy(postPad, 0, npad, spectrum.Length + _padVal, _padVal);
            return npad;
        }


        private double[][] DropPaddingExtension(double[] spectrum, double[] smooth)
        {
            double[][] output = new double[2][];
            output[1] = smooth.Skip(_padVal).Take(_length).ToArray();
            // Zip stops at the shorter sequence. The two arrays have equal length because the
            // baseline is taken with Take(_length).
            output[0] = spectrum.Zip(output[1], (x, y) => x - y).ToArray();
            return output;
        }


        /// <summary>
        /// Initial minimization and find local minimizers extracting the minimum values for metric structure
        /// </summary>
        /// <param name="yPad">Input spectrum after padding the initial part and end part</param>
        /// <param name="T1">output minimizer</param>
        private bool GetMinimizers(double[] yPad, ref double[] T1)
        {
            T1[0] = yPad.Take(_start).Min();
            int i1 = _start;
            for (int i = 1; i < _wm; i++)
            {
                // In the leading ramp the window grows by two points on odd i and by one on even
                // i. This lets it reach the full 2*_wm+1 width by i=_wm.
                int ig = (i + 1) % 2;
                int newI1 = i1 + 1 + ig;
                double m1 = yPad.Skip(i1 + 1).Take(ig + 1).Min();
                T1[i] = Math.Min(m1, T1[i - 1]);
                i1 = newI1;
            }

            int indRet = _np - _wm;
            for (int i = _wm; i < indRet; i++)
            {
                // Incremental update. The new entering value becomes the minimum if it is not
                // above the previous one and the previous minimum is not the value that just left.
                // Otherwise the full window is rescanned.
                if ((yPad[i1 + 1] <= T1[i - 1]) && (yPad[i1 - _wm] != T1[i - 1]))
                    T1[i] = yPad[i1 + 1];
                else
                    T1[i] = yPad.Skip(i - _wm).Take(2 * _wm + 1).Min();
                i1++;
            }

            // The trailing ramp shrinks the window toward the array end, mirroring the leading
            // ramp.
            i1 = _np - 2 * _wm - 1 - 1;
            for (int i = indRet; i < _np; i++)
            {
                int ig = i % 2;
                int newI1 = i1 + 1 + ig;
                if (yPad.Skip(i1).Take(ig + 1).Min() > T1[i - 1])
                    T1[i] = T1[i - 1];
                else
                    T1[i] = yPad.Skip(newI1).Min();
                i1 = newI1;
            }
            return true;
        }

        /// <summary>
        /// Initial maximization and find local maximizers extracting the maximum values for metric structure
        /// </summary>
        /// <param name="T1">input spectrum after padding the initial part and end part</param>
        /// <param name="T2">output maximizer</param>
        private bool GetMaximizers(double[] T1, ref double[] T2)
        {
            T2[0] = T1.Take(_start).Max();
            int i1 = _start;
            for (int i = 1; i < _wm; i++)
            {
                int ig = (i + 1) % 2;
                int newI1 = i1 + 1 + ig;
                double m1 = T1.Skip(i1 + 1).Take(ig + 1).Max();
                T2[i] = Math.Max(m1, T2[i - 1]);
                i1 = newI1;
            }

            int indRet = _np - _wm;
            for (int i = _wm; i < indRet; i++)
            {
                // This mirrors the minimizer update, with the comparison made against the previous
                // maximum.
                if ((T1[i1 + 1] > T2[i - 1]) && (T1[i1 - _wm] != T1[i - 1]))
                    T2[i] = T1[i1 + 1];
                else
                    T2[i] = T1.Skip(i - _wm).Take(2 * _wm + 1).Max();
                i1++;
            }

            i1 = _np - 2 * _wm - 1 - 1;
            for (int i = indRet; i < _np; i++)
            {
                int ig = i % 2;
                int newI1 = i1 + 1 + ig;
                if (T1.Skip(i1).Take(ig + 1).Max() < T2[i - 1])
                    T2[i] = T2[i - 1];
                else
                    T2[i] = T1.Skip(newI1).Max();
                i1 = newI1;
            }

            return true;
        }


        // Please check the RB algorithm for more information on these methods

        private bool GetBaselineSmoothing(double[] T2, ref double[] baseline)
        {
            // The averaging ramp starts at the same half-width used by the minimum and maximum
            // filters, that is, ceil(_wm/2)-1 zero-based.
            int k2 = (int)Math.Ceiling(_wm / 2.0) - 1;
            double sum = T2.Take(k2 + 1).Sum();
            for (int i = 0; i < _ws; i++)
            {
                int ig = (i + 1) % 2;
                int newK2 = k2 + 1 + ig;
                sum += T2.Skip(k2 + 1).Take(ig + 1).Sum();
                // The divisor is the current window count, newK2+1, so the partial edge windows
                // are averaged over only the points they hold.
                baseline[i] = sum / (newK2 + 1);
                k2 = newK2;
            }

            sum = T2.Take(2 * _ws + 1).Sum();
            baseline[_ws] = sum / (2 * _ws + 1);
            int width = 2 * _ws + 1;

            for (int i = _ws + 1; i < _np - _ws; i++)
            {
                // Each full window is summed again from scratch, which costs O(width) per point.
                // The last sum is reused below as the starting point for the shrinking tail.
                sum = T2.Skip(i - _ws).Take(width).Sum();
                baseline[i] = sum / width;
            }

            k2 = _np - 2 * _ws;
            // Drops one point from the last full window, so the window at _np-_ws holds 2*_ws
            // points.
            sum -= T2[k2 - 1];
            baseline[_np - _ws] = sum / (2 * _ws);
            for (int i = _np - _ws + 1; i < _np; i++)
            {
                int imod = i % 2;
                int newK2 = k2 + 1 + imod;
                sum -= T2.Skip(k2).Take(imod + 1).Sum();
                // The tail window runs from newK2 to the end of the array, so its count is
                // _np-newK2.
                baseline[i] = sum / (_np - newK2);
                k2 = newK2;
            }

            return true;
        }

        private bool GetBaselineSmoothing_Dynamic(double[] T2, ref double[] baseline)
        {
            int k2 = (int)Math.Ceiling(_wm / 2.0) - 1;
            double sum = T2.Take(k2 + 1).Sum();
            // The leading edge uses the narrow start window until the transition begins.
            for (int i = 0; i < _wsStart; i++)
            {
                int ig = (i + 1) % 2;
                int newK2 = k2 + 1 + ig;
                sum += T2.Skip(k2 + 1).Take(ig + 1).Sum();
                baseline[i] = sum / (newK2 + 1);
                k2 = newK2;
            }

            sum = T2.Take(2 * _wsStart + 1).Sum();
            baseline[_wsStart] = sum / (2 * _wsStart + 1);
            int width = 2 * _wsStart + 1;

            for (int i = _wsStart + 1; i <= _transitionStart; i++)
            {
                sum = T2.Skip(i - _wsStart).Take(width).Sum();
                baseline[i] = sum / width;
            }

            // Window half-width added per point across the transition. With the defaults it is
            // (300-10)/580 = 0.5, matching the tempo of 2.
            double step = (double)(_ws - _wsStart) / (_transitionMain - _transitionStart);

            for (int i = _transitionStart + 1; i <= _transitionMain; i++)
            {
                // The half-width is rounded away from zero, so it grows in whole steps from
                // _wsStart to _ws by _transitionMain.
                int w = (int)Math.Round(_wsStart + (i - _transitionStart) * step, 0, MidpointRounding.AwayFromZero);
                width = 2 * w + 1;
                sum = T2.Skip(i - w).Take(width).Sum();
                baseline[i] = sum / width;
            }

            width = 2 * _ws + 1;
            for (int i = _transitionMain + 1; i < _np - _ws; i++)
            {
                sum = T2.Skip(i - _ws).Take(width).Sum();
                baseline[i] = sum / width;
            }

            // The tail starts from the last full 2*_ws+1 window. It is summed here, as the loop
            // above does not run when the transition ends within its last points.
            sum = T2.Skip(_np - 2 * _ws - 1).Sum();
            k2 = _np - 2 * _ws;
            sum -= T2[k2 - 1];
            baseline[_np - _ws] = sum / (2 * _ws);
            for (int i = _np - _ws + 1; i < _np; i++)
            {
                int imod = i % 2;
                int newK2 = k2 + 1 + imod;
                sum -= T2.Skip(k2).Take(imod + 1).Sum();
                baseline[i] = sum / (_np - newK2);
                k2 = newK2;
            }
            return true;
        }
    }
}
