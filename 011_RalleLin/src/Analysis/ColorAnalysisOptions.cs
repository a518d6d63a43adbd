using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Describes options for analysing the color
    /// </summary>
    sealed class ColorAnalysisOptions : AnalysisOptions, IDrawableAnalysisOption, IDrawableAnalysisResult
    {
        private double _excitationWavelength;

        private DrawableLine _thresholdLine;

        private Data.TraceData_Spectrum _whiteStandardSpectrum;
        
        /// <summary>
        /// Setups the display properties.
        /// </summary>
        private void SetupDisplayProperties()
        {            
            this.Visible = true;            
            this.Color = System.Drawing.Color.DarkOrange;
            CurrentDisplayedSettings = new DisplaySettings(new NanometersVacuum(), AxisScaling.Linear, AxisPowerMode.AbsolutePower);
            
            // The line may only be dragged vertically, because its Y position is the threshold
            // value. Tag links the line back to these options so that drag events can be routed to
            // OnParameterChanged.
            _thresholdLine = new DrawableLine(DrawableItem.DragDirection.VerticalOnly);
            _thresholdLine.Tag = this;
            _thresholdLine.IsUserMovable = true;
            _thresholdLine.AllowedDragDirection = DrawableItem.DragDirection.VerticalOnly;
            _thresholdLine.Tooltip = ColorAnalysisOptions.thresholdText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorAnalysisOptions"/> class.
        /// </summary>
        public ColorAnalysisOptions()
        {
            _name = "ColorAnalysis";
            _whiteStandardSpectrum = null;
            _excitationWavelength = 0;
            SetupDisplayProperties();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorAnalysisOptions"/> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="excitationWavelength">The excitation wavelength.</param>
        public ColorAnalysisOptions(IAnalysisController controller, double excitationWavelength)
            : base(controller)
        {
            _name = "ColorAnalysis";
            _whiteStandardSpectrum = null;
            _excitationWavelength = excitationWavelength;
            SetupDisplayProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorAnalysisOptions"/> class.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="excitationWavelength">The excitation wavelength.</param>
        public ColorAnalysisOptions(Dictionary<string, PhysicalValue> p, double excitationWavelength)
            : base(p)
        {
            _name = "ColorAnalysis";
            _whiteStandardSpectrum = null;
            _excitationWavelength = excitationWavelength;

            SetupDisplayProperties();
        }

        /// <summary>
        /// Gets or sets the white standard spectrum.
        /// </summary>
        /// <value>
        /// The white standard spectrum.
        /// </value>
        public Data.TraceData_Spectrum WhiteStandardSpectrum
        {
            get
            {
                return _whiteStandardSpectrum;
            }
            set
            {
                // The controller is only updated when a different reference is assigned, so
                // setting the same spectrum again does not trigger a new analysis.
                if (_whiteStandardSpectrum != value)
                {
                    _whiteStandardSpectrum = value;

                    if (Controller != null)
                    {
                        Controller.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current displayed settings.
        /// </summary>
        /// <value>
        /// The current displayed settings.
        /// </value>
        public DisplaySettings CurrentDisplayedSettings { get; set; }

        /// <summary>
        /// Gets the excitation wavelength.
        /// </summary>
        /// <value>
        /// The excitation wavelength.
        /// </value>
        public override double ExcitationWavelength
        {
            get { return _excitationWavelength; }
        }

        /// <summary>
        /// Updates the excitation wavelength.
        /// </summary>
        /// <param name="excitationWavelength">The excitation wavelength.</param>
        public void UpdateExcitationWavelength(double excitationWavelength)
        {
            _excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ColorAnalysisOptions"/> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public System.Drawing.Color Color { get; set; }

        /// <summary>
        /// Implement <see cref="RalleLin.Analysis.IAnalysisOptions.Clone"/>
        /// </summary>
        /// <returns></returns>
        public override IAnalysisOptions Clone()
        {
            // The clone shares the parameter dictionary and the current excitation wavelength, but
            // it loses the white standard spectrum, the displayed settings, the colour and the
            // visibility, which are reset to their defaults.
            return new ColorAnalysisOptions(_parameters, _excitationWavelength);
        }

        /// <summary>
        /// Gets the drawable items.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>
        /// All the drawable items of type <typeparamref name="T"/>
        /// </returns>
        public T[] Get<T>() where T : DrawableItem
        {
            // Only DrawableLine items exist here. For any other type an empty array is returned
            // rather than null.
            if (typeof(T) == typeof(DrawableLine))
            {
                // The double cast through object is needed because the compiler cannot convert
                // DrawableItem[] to T[] directly; array covariance makes the cast succeed at run
                // time.
                return (T[])(object)GetLines();
            }
            else
            {
                return new T[0];
            }
        }

        /// <summary>
        /// Gets all the drawable lines.
        /// </summary>
        /// <returns>
        /// All the drawable lines.
        /// </returns>       
        private DrawableItem[] GetLines()
        {
            // The line spans the visible band from 360 to 780 nm (air) and is converted to the
            // displayed x unit. For a Raman x unit the conversion uses _excitationWavelength, so a
            // stale value misplaces the line.
            XAxisRange xAxisRange = new XAxisRange(360, 780, new NanometersAir());
            if (CurrentDisplayedSettings != null
                && CurrentDisplayedSettings.XAxisUnit != null)
            {
                xAxisRange = CurrentDisplayedSettings.XAxisUnit.ConvertValueTo(xAxisRange, _excitationWavelength);
            }

            double from = xAxisRange.Low;
            double to = xAxisRange.High;

            // Dash pattern of 8-unit dashes separated by 0.1-unit gaps, so the line looks almost
            // solid.
            float[] pattern = new float[] { 8, 0.1f, 8, 0.1f };

            // A missing threshold is stored as 0 in power spectral density. This is a side effect
            // of drawing: it writes to _parameters.
            if (!_parameters.ContainsKey(FTSAnalysisOptions.Threshold))
            {
                _parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(0, Unit.mWNorm);
            }

            PhysicalValue threshold = _parameters[FTSAnalysisOptions.Threshold];

            UpdateThresholdLine(threshold.value, from, to, this.Color, pattern, FTSAnalysisOptions.Threshold);

            DrawableItem[] items = new DrawableLine[] { _thresholdLine };

            return items;
        }

        /// <summary>
        /// Determines whether [is valid in display view] [the specified view].
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>
        ///   <c>true</c> if [is valid in display view] [the specified view]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidInDisplayView(DisplayView view)
        {
            return true;
        }

        /// <summary>
        /// Lists all parameters.
        /// </summary>
        /// <returns>
        /// All parameters.
        /// </returns>
        public override HashSet<string> ListAllParameters()
        {
            return new HashSet<string>() 
            {
                FTSAnalysisOptions.Threshold, 
                FTSAnalysisOptions.TraceIndex
            };
        }

        /// <summary>
        /// Updates the threshold line.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="color">The color.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="name">The name.</param>
        private void UpdateThresholdLine(double position, double from, double to, System.Drawing.Color color, float[] pattern, string name)
        {
            _thresholdLine.Name = name;
            _thresholdLine.StartX = from;
            _thresholdLine.EndX = to;
            _thresholdLine.StartY = position;
            _thresholdLine.EndY = position;
            _thresholdLine.ForegroundColor = color;
            _thresholdLine.Pattern = pattern;
            _thresholdLine.Tooltip = ColorAnalysisOptions.thresholdText;
        }

        /// <summary>
        /// Notifies the parameter changed.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public void OnParameterChanged(string parameterName, double oldValue, double newValue)
        {
            PhysicalValue val = new PhysicalValue();
            val.value = newValue;

            // For a y scaling other than Linear or Log, no unit is assigned and val keeps its
            // default unit. CurrentDisplayedSettings must not be null here.
            if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Linear)
            {
                val.unit = Unit.mWNorm;
            }
            else if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Log)
            {
                val.unit = Unit.dBmNorm;
            }

            UpdateParameter(FTSAnalysisOptions.Threshold, val, true);
        }
        static string thresholdText = "Ignoring data points below the threshold";
    }

}
