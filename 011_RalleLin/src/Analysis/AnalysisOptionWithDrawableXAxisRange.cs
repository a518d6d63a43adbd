using System;
using System.Collections.Generic;
using IAnalysisResult = RalleLin.Analysis.IDrawableAnalysisResult;

namespace RalleLin.Analysis
{
    /// <summary>
    /// A base class for AnalysisOptions that are drawable in the X axis.
    /// </summary>
    abstract class AnalysisOptionWithDrawableXAxisRange : AnalysisOptions, IDrawableAnalysisOption
    {
        /// <summary>
        /// One region instance is reused for every Get call; its limits and colours are rewritten
        /// each time, so callers see the same object change.
        /// </summary>
        DrawableHorizontalRegion _displayedRegion;
        float[] _pattern;
        protected double _excitationWavelength;

        private void SetupDrawableOptions()
        {
            // Dash pattern for the region outline; the threshold subclass builds an equal pattern
            // of its own for the threshold line.
            _pattern = new float[] { 8, 0.1f, 8, 0.1f};
            DefaultColor = System.Drawing.Color.Blue;
            Visible = true;
            _displayedRegion = new DrawableHorizontalRegion();
            // The Tag points back at this option so a drag on the region can be routed to
            // OnParameterChanged.
            _displayedRegion.Tag = this;
            _displayedRegion.IsUserMovable = true;
            _displayedRegion.Name = GetType().Name + "_Region"; // Exclusively for IDrawableAnalysisResult.OnParameterChanged()-call. Does not show up in GUI.
            // Defaults to a linear wavenumber view until the GUI assigns the settings it is really
            // showing.
            CurrentDisplayedSettings = new DisplaySettings(Unit.wavenumbers, AxisScaling.Linear, AxisPowerMode.AbsolutePower);
        }

        /// <summary>
        /// Base constructor for AnalysisOptionWithDrawableXAxisRange
        /// </summary>
        /// <param name="excitationWavelength"></param>
        protected AnalysisOptionWithDrawableXAxisRange(double excitationWavelength)
        {
            // Stored before SetupDrawableOptions so the value is in place before any drawing setup
            // runs.
            _excitationWavelength = excitationWavelength;
            SetupDrawableOptions();
        }

        /// <summary>
        /// Constructor for AnalysisOptionWithDrawableXAxisRange that takes an IAnalysisController
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="excitationWavelength"></param>
        protected AnalysisOptionWithDrawableXAxisRange(IAnalysisController controller, double excitationWavelength) : base(controller)
        {
            _excitationWavelength = excitationWavelength;
            SetupDrawableOptions();
        }

        /// <summary>
        /// Constructor for AnalysisOptionWithDrawableXAxisRange that takes a Dictionary of Parameters
        /// </summary>
        /// <param name="excitationWavelength"></param>
        /// <param name="parameters"></param>
        protected AnalysisOptionWithDrawableXAxisRange(Dictionary<string, PhysicalValue> parameters, double excitationWavelength) : base(parameters)
        {
            _excitationWavelength = excitationWavelength;
            SetupDrawableOptions();
        }

        /// <summary>
        /// Gets or sets the CurrentDisplayedSettings used when drawing the AnalysisResult in the GUIs.
        /// </summary>
        public DisplaySettings CurrentDisplayedSettings { get; set; }

        /// <summary>
        /// Stored as a parameter, so visibility travels with the options; it defaults to true when
        /// the parameter is absent.
        /// </summary>
        public bool Visible
        {
            get { return GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true); }
            set { UpdateParameter(FTSAnalysisOptions.DisplayAnalysisRegion, value, false); }
        }

        public System.Drawing.Color Color
        {
            get { return GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor, DefaultColor); }
            set { UpdateParameter(FTSAnalysisOptions.DisplayedOptionsColor, value, false); }
        }

        public System.Drawing.Color DefaultColor { get; protected set; }

        public override double ExcitationWavelength
        {
            get { return _excitationWavelength; }
        }

        /// <summary>
        /// Changes only the field; XMin and XMax stay in their stored units and are converted with
        /// the new wavelength on the next draw.
        /// </summary>
        public void UpdateExcitationWavelength(double excitationWavelength)
        {
            _excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Returns an array of a specific type of <see cref="DrawableItem"/> contained in this instance.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="DrawableItem"/> to get.</typeparam>
        /// <returns>An array containing a specific type of <see cref="DrawableItem"/>.</returns>
        public virtual T[] Get<T>() where T : DrawableItem
        {
            // The array built is DrawableHorizontalRegion[], so the double cast to T[] is valid
            // only because T is checked to be exactly that type.
            if (typeof(T) == typeof(DrawableHorizontalRegion))
            {
                DrawableItem[] region = GetRegion();
                return (T[])(object)region;
            }

            // Any other drawable type yields an empty array, never null.
            return new T[] {};
        }

        private DrawableItem[] GetRegion()
        {
            // A hidden region and a region with no XMin or XMax both return an empty array, so
            // callers must handle length zero.
            if (!GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true))
            {
                return new DrawableHorizontalRegion[0];
            }

            if (!_parameters.ContainsKey(FTSAnalysisOptions.XMin) || !_parameters.ContainsKey(FTSAnalysisOptions.XMax))
            {
                return new DrawableHorizontalRegion[0];
            }

            PhysicalValue displayedStartValue;
            PhysicalValue displayedStopValue;
            try
            {
                // Stored limits may be in any unit; they are converted to the displayed x unit,
                // using the excitation wavelength for units that depend on it.
                displayedStartValue = CurrentDisplayedSettings.XAxisUnit.ConvertValueTo(_parameters[FTSAnalysisOptions.XMin], _excitationWavelength);
                displayedStopValue = CurrentDisplayedSettings.XAxisUnit.ConvertValueTo(_parameters[FTSAnalysisOptions.XMax], _excitationWavelength);
            }
            catch (ConversionException)
            {
                // Conversion fails for unitless limits; when both are noUnit or both are index the
                // raw numbers are drawn as they are. Mixed or other units draw nothing.
                if ((_parameters[FTSAnalysisOptions.XMin].unit == Unit.noUnit &&
                     _parameters[FTSAnalysisOptions.XMax].unit == Unit.noUnit) ||
                    (_parameters[FTSAnalysisOptions.XMin].unit == Unit.index &&
                     _parameters[FTSAnalysisOptions.XMax].unit == Unit.index))
                {
                    // Voltage and ratio units are the same as NoUnit.
                    displayedStartValue = new PhysicalValue(_parameters[FTSAnalysisOptions.XMin].value, CurrentDisplayedSettings.XAxisUnit);
                    displayedStopValue = new PhysicalValue(_parameters[FTSAnalysisOptions.XMax].value, CurrentDisplayedSettings.XAxisUnit);
                }
                else
                {
                    return new DrawableHorizontalRegion[0];
                }
            }
            // UpdateLimits orders the pair, so stored limits that are reversed still draw as a
            // valid region.
            _displayedRegion.UpdateLimits(displayedStartValue.value, displayedStopValue.value);
            _displayedRegion.ForegroundColor = Color;
            // Fill defaults to on when the parameter is missing; Transparent turns the fill off
            // and is kept as it is by FillColor.
            if (GetBooleanValue(FTSAnalysisOptions.FillAnalysisRegion, true))
            {
                _displayedRegion.FillColor = Color;
            }
            else
            {
                _displayedRegion.FillColor = System.Drawing.Color.Transparent;
            }
            _displayedRegion.Tooltip = "";

            return new DrawableHorizontalRegion[] { _displayedRegion };
        }

        /// <summary>
        /// Called after the user drags an edge. The region is moved first, then its limits are
        /// written back as new parameters in the displayed unit.
        /// </summary>
        public void OnParameterChanged(string parameterName, double oldValue, double newValue)
        {
            UpdateParametersOnUserInput(parameterName, oldValue, newValue);
            var parameters = CreateNewParameters(_displayedRegion.XMin, _displayedRegion.XMax);
            UpdateParameters(parameters);
        }

        protected abstract string LowerEdgeTooltipText { get; }
        protected abstract string UpperEdgeTooltipText { get; }

        /// <summary>
        /// Decides whether the AnalysisOption is valid in the given DisplayView.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public abstract bool IsValidInDisplayView(DisplayView view);

        /// <summary>
        /// Updates Parameters based on the current state of the drawable items.
        /// </summary>
        /// <param name="parameterName">Name of the changed parameter</param>
        /// <param name="oldValue">Old value of the changed parameter</param>
        /// <param name="newValue">New value of the changed parameter</param>
        protected virtual void UpdateParametersOnUserInput(string parameterName, double oldValue, double newValue)
        {
            // The edge being dragged is found by matching oldValue against each limit with a
            // relative tolerance of 1e-7. If oldValue is 0 the tolerance is 0, so no edge matches
            // and nothing moves.
            if(Math.Abs(_displayedRegion.XMin - oldValue) < Math.Abs(oldValue * 1e-7))
            {
                _displayedRegion.UpdateLimits(newValue, _displayedRegion.XMax);
            }
            else if (Math.Abs(_displayedRegion.XMax - oldValue) < Math.Abs(oldValue * 1e-7))
            {
                _displayedRegion.UpdateLimits(_displayedRegion.XMin, newValue);
            }
        }

        /// <summary>
        /// Creates a new set of PhysicalValue according to the new displayed start and stop positions.
        /// </summary>
        /// <param name="xMin">New displayed start position</param>
        /// <param name="xMax">New displayed stop position</param>
        /// <returns>A Dictionary with key=ParameterName, value=ParameterValue</returns>
        protected virtual Dictionary<string, PhysicalValue> CreateNewParameters(double xMin, double xMax)
        {
            // Limits are saved in the displayed x unit, not the original one, and min/max are
            // ordered, so dragging an edge past the other swaps them.
            Dictionary<string, PhysicalValue> parameters = new Dictionary<string, PhysicalValue>();
            parameters[FTSAnalysisOptions.XMin] = new PhysicalValue(Math.Min(xMin, xMax), CurrentDisplayedSettings.XAxisUnit);
            parameters[FTSAnalysisOptions.XMax] = new PhysicalValue(Math.Max(xMin, xMax), CurrentDisplayedSettings.XAxisUnit);
            // The wavelength is saved next to the limits so units that depend on it can be
            // converted back later.
            parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(_excitationWavelength, Unit.nmVac);

            return parameters;
        }
    }
}
