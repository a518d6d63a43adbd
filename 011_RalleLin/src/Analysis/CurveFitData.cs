using System;
using System.Collections.Generic;
using RalleLin.Data;
using RalleLin.MathFunctions;
using System.Data;
using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Curve-fit result. It holds the fitted function, the fit quality values and the curves drawn
    /// over the analyzed trace.
    /// </summary>
    [AnalysisOutputClass("Curve Fit Analysis")]
    public class CurveFitData : AnalysisResultOfSpectrumXAxisRange, IDrawableAnalysisResult
    {
        public double ResidualSumOfSquares;
        public double RSquare;
        public double AdjustedRSquare;
        public uint residualDegreesOfFreedom;
        public double RootMeanSquareError;
        private IModelFunction m_modelFunc;

        private bool _displayFunctionComponents;
        private Color _colorOfSum;
        private Color _colorOfTerms;

        private DrawableFunction[] _curves;

        public CurveFitData()
            : base()
        {
            Description = "CurveFit_Analysis_Results";
            analyzedView = DisplayView.Spectrum; // default
            ResetData();
        }
        /// <summary>
        /// The values from ResetData serve as defaults for options that are not set: components
        /// shown, sum in black, terms in green.
        /// </summary>
        internal CurveFitData(CurveFitAnalysisOptions options)
            : base()
        {
            Description = "CurveFit_Analysis_Results";
            analyzedView = DisplayView.Spectrum; // default
            ResetData();
            _displayFunctionComponents = options.GetBooleanValue(FTSAnalysisOptions.DisplayFunctionComponents, _displayFunctionComponents);
            _colorOfSum = options.GetColorValue(FTSAnalysisOptions.DisplayedColor1, _colorOfSum);
            _colorOfTerms = options.GetColorValue(FTSAnalysisOptions.DisplayedColor2, _colorOfTerms);
        }
        /// <summary>
        /// Copy constructor. The model function is cloned, so the copy and the original do not
        /// share a function instance.
        /// </summary>
        public CurveFitData(CurveFitData other)
            : base(other)
        {
            xAxisRange = other.xAxisRange;
            analyzedTrace = new TraceInformation(other.analyzedTrace);
            analyzedView = other.analyzedView;
            if (other.m_modelFunc != null)
                Function = other.m_modelFunc.Clone();
            ResidualSumOfSquares = other.ResidualSumOfSquares;
            RSquare = other.RSquare;
            AdjustedRSquare = other.AdjustedRSquare;
            residualDegreesOfFreedom = other.residualDegreesOfFreedom;
            RootMeanSquareError = other.RootMeanSquareError;
            _displayFunctionComponents = other._displayFunctionComponents;
            _colorOfSum = other._colorOfSum;
            _colorOfTerms = other._colorOfTerms;
            // The curves are rebuilt after the flags and colors are copied. The Function setter
            // above ran while those fields still held their reset values.
            if (m_modelFunc != null)
                GenerateCurves();
        }

        public override void Clear()
        {
            ResetData();
        }

        public override IAnalysisResult Clone()
        {
            return new CurveFitData(this);
        }

        public override void SetYAxisUnit(Unit newUnit)
        {
            _yAxisUnit = newUnit;
        }

        /// <summary>
        /// The table has only a TimeStamp column and no rows.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("TimeStamp", typeof(DateTime));
            return table;
        }

        /// <summary>
        /// Gets or sets whether to display the individual curve fit terms when drawing the result on
        /// the analyzed trace.
        /// </summary>
        public bool DisplayFunctionComponents
        {
            get
            {
                return _displayFunctionComponents;
            }
            set
            {
                // The curves are regenerated only when the value actually changes.
                if (value != _displayFunctionComponents)
                {
                    _displayFunctionComponents = value;
                    GenerateCurves();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to plot the fitted function when drawing the result on the analyzed trace.
        /// </summary>
        public Color ColorOfSum
        {
            get
            {
                return _colorOfSum;
            }
            set
            {
                if (value != _colorOfSum)
                {
                    _colorOfSum = value;
                    GenerateCurves();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to plot the individual fit terms when drawing the result on the analyzed trace.
        /// </summary>
        public Color ColorOfTerms
        {
            get
            {
                return _colorOfTerms;
            }
            set
            {
                if (value != _colorOfTerms)
                {
                    _colorOfTerms = value;
                    GenerateCurves();
                }
            }
        }

        // IDrawableAnalysisResult implementation

        /// <summary>
        /// Get the items to display on top of the analyzed data.
        /// </summary>
        /// <typeparam name="T">The type of the items to get.</typeparam>
        /// <remarks>
        /// Currently only DrawableFunction items are allowed to display.
        /// </remarks>
        public T[] Get<T>()
            where T : DrawableItem
        {
            if (typeof(T) == typeof(DrawableFunction))
            {
                // The round trip through object works because _curves is a DrawableFunction array
                // at runtime.
                return (T[])(object)GetCurves();
            }
            else
            {
                return new T[0];
            }
        }

        private DrawableItem[] GetCurves()
        {
            // When no curves have been generated yet, an empty array is returned rather than null.
            var items = _curves != null ? _curves : new DrawableFunction[0];
            return items;
        }

        /// <summary>
        /// Some drawable results should only be displayed in certain display views, the
        /// others can use the default implementation.
        /// </summary>
        /// <param name="view">The current display view.</param>
        /// <returns>True if the result can be displayed in the given view.</returns>
        public virtual bool IsValidInDisplayView(DisplayView view)
        {
            return true;
        }
        // end IDrawableAnalysisResult implementation

        /// <summary>
        /// Gets or sets the last generated function to display.
        /// </summary>
        public IModelFunction Function
        {
            set
            {
                m_modelFunc = value;
                GenerateCurves();
            }
            get
            {
                return m_modelFunc;
            }
        }

        /// <summary>
        /// Only the range, display flag and colors are reset. The fit values and the function are
        /// left as they are.
        /// </summary>
        private void ResetData()
        {
            // member values of base object:
            xAxisRange = new XAxisRange(0, 0, new Wavenumbers());

            _displayFunctionComponents = true;
            _colorOfSum = Color.Black;
            _colorOfTerms = Color.Green;
        }

        /// <summary>
        /// Term curves come first and the sum curve is always last. For example, a composite of 3
        /// parts with components shown gives 4 curves, with the sum at index 3. With components
        /// hidden there is 1 curve.
        /// </summary>
        private void GenerateCurves()
        {
            if (m_modelFunc == null)
            {
                _curves = new DrawableFunction[0];
                return;
            }

            // generate curves for the terms
            IList<DrawableFunction> termCurves = GenerateTerms();

            // generate curve for the sum
            int totalCurves = termCurves == null ? 1 : (1 + termCurves.Count);
            _curves = new DrawableFunction[totalCurves];
            if (termCurves != null)
            {
                for (int i = 0; i < termCurves.Count; i++)
                {
                    _curves[i] = termCurves[i];
                }
            }
            var sumCurve = new DrawableFunction();
            sumCurve.Data = m_modelFunc.GenerateFunction().function;
            // analyzedTrace must already be set, because its axis is used for every curve.
            sumCurve.Axis = analyzedTrace.axis;
            sumCurve.ForegroundColor = _colorOfSum;
            _curves[totalCurves - 1] = sumCurve;
        }

        private IList<DrawableFunction> GenerateTerms()
        {
            // When components are hidden, null is returned and only the sum curve is drawn. A
            // non-composite model also yields no term curves.
            if (!_displayFunctionComponents)
            {
                return null;
            }

            List<DrawableFunction> result = null;
            ModelFunction_Composite complexModel = m_modelFunc as ModelFunction_Composite;

            if (complexModel != null)
            {
                result = new List<DrawableFunction>();
                foreach (IModelFunction f in complexModel.ListParts())
                {
                    var curve = new DrawableFunction();
                    curve.Data = f.GenerateFunction().function;
                    curve.Axis = analyzedTrace.axis;
                    curve.ForegroundColor = _colorOfTerms;
                    result.Add(curve);
                }
            }
            return result;
        }
    }

}
