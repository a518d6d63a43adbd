/*
 * Wraps an optional MathFunction together with input and output units and an excitation
 * wavelength, and exposes the function's x range and resolution through IFunction. The range and
 * resolution properties read and write straight through to the wrapped function, so they return 0
 * and drop writes while function is null. Clone builds a fresh wrapper around a cloned function
 * and copied units, and ToString picks a text layout by the wrapped function's runtime type.
 */
namespace RalleLin.MathFunctions
{
    using System.Collections.Generic;
    using System.Text;
    using DortaTo;

    public class Function : IFunction
    {
        #region CTOR

        /// <summary>
        /// Leaves function null, so XMin, XMax and ResolutionInWavenumbers read 0 until a function
        /// is assigned; both units start as NoUnit and the wavelength as 0.
        /// </summary>
        public Function()
        {
            function = null;
            InputUnit = new NoUnit();
            OutputUnit = new NoUnit();
            ExcitationWavelength = 0;
        }

        public Function(MathFunction function)
        {
            this.function = function;
            InputUnit = new NoUnit();
            OutputUnit = new NoUnit();
            ExcitationWavelength = 0;
        }

        #endregion

        #region IFunction Members

        /// <summary>
        /// This body always builds a plain Function, so a derived type that does not override it
        /// comes back as a Function.
        /// </summary>
        public virtual IFunction Clone()
        {
            Function cloneFunc = null;
            // A null function gives a clone that also wraps nothing; otherwise the clone wraps the
            // result of function.Clone() instead of sharing this instance's function.
            if (null != function)
            {
                cloneFunc = new Function(function.Clone());
            }
            else
            {
                cloneFunc = new Function();
            }
            // Null units are skipped, which leaves the clone with the NoUnit values its
            // constructor set rather than null.
            if (null != InputUnit)
            {
                cloneFunc.InputUnit = InputUnit.Copy();
            }
            if (null != OutputUnit)
            {
                cloneFunc.OutputUnit = OutputUnit.Copy();
            }
            cloneFunc.ExcitationWavelength = ExcitationWavelength;
            return cloneFunc;
        }

        public override string ToString() 
        {
            // Checks run in the order Gaussian, Lorentzian, Polynomial, so a subclass of one of
            // these gets that layout; any other function falls back to its own ToString, and a
            // null function gives an empty string.
            if (function is Gaussian)
            {
                return GaussianToString(function as Gaussian);
            }
            else if (function is Lorentzian)
            {
                return LorentzianToString(function as Lorentzian);
            }
            else if (function is Polynomial)
            {
                return PolynomialToString(function as Polynomial);
            }
            else if (null != function)
            {
                return function.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public MathFunction function { get; set; }

        public Unit InputUnit { get; set; }

        public double ExcitationWavelength { get; set; }

        public Unit OutputUnit { get; set; }

        /// <summary>
        /// Returns 0 rather than throwing when no function is wrapped, and the setter ignores the
        /// value in that case; XMax and ResolutionInWavenumbers behave the same way.
        /// </summary>
        public double XMin
        {
            get
            {
                return (null != function) ? function.xMin : 0;
            }
            set
            {
                if (null != function)
                {
                    function.xMin = value;
                }
            }
        }

        public double XMax
        {
            get
            {
                return (null != function) ? function.xMax : 0;
            }
            set
            {
                if (null != function)
                {
                    function.xMax = value;
                }
            }
        }

        public double ResolutionInWavenumbers
        {
            get
            {
                return (null != function) ? function.Resolution_wnr : 0;
            }
            set
            {
                if (null != function)
                {
                    function.Resolution_wnr = value;
                }
            }
        }

        #endregion
        #region Debug

        private static string GaussianToString(Gaussian g)
        {
            // The unit strings stay empty, so each field ends in a space: center 500, sigma 2,
            // amplitude 1, baseline 0 gives "center: 500  width: 2  amplitude: 1  baseline: 0 ".
            // The width printed is sigma.
            string xUnitString = string.Empty; ;
            string yUnitString = string.Empty;

            StringBuilder str = new StringBuilder(20);
            // InvariantCulture keeps a dot as the decimal separator, so 0.5 prints as 0.5 under
            // any user locale.
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "center: {0:G} {1}", g.center, xUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " width: {0:G} {1}", g.sigma, xUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " amplitude: {0:G} {1}", g.Amplitude, yUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " baseline: {0:G} {1}", g.baseline, yUnitString);

            return str.ToString();
        }

        private static string LorentzianToString(Lorentzian lFunc)
        {
            string xUnitString = string.Empty;
            string yUnitString = string.Empty;

            StringBuilder str = new StringBuilder(20);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "center: {0:G} {1}", lFunc.center, xUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " fwhm: {0:G} {1}", lFunc.fwhm, xUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " amplitude: {0:G} {1}", lFunc.Amplitude, yUnitString);
            str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " baseline: {0:G} {1}", lFunc.baseline, yUnitString);

            return str.ToString();
        }

        /// <summary>
        /// Writes the order and then order + 1 coefficients, p0 up to p{order}, so coefficients
        /// needs at least that many entries; order 2 with coefficients 1, 0, 3 gives "order=2,
        /// p0=1, p1=0, p2=3".
        /// </summary>
        private static string PolynomialToString(Polynomial poly) 
        {
            List<string> parts = new List<string>();
            parts.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "order={0:D}", poly.order));

            for (uint i = 0; i <= poly.order; ++i)
            {
                parts.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "p{0:D}={1:G}", i, poly.coefficients[i]));
            }

            return string.Join(", ", parts);
        }

        #endregion
    }
}
