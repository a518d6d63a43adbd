using System;
using System.Collections.Generic;
using IAnalysisResult = RalleLin.Analysis.IDrawableAnalysisResult;

namespace RalleLin.Analysis
{
    /// <summary>
    /// A base class for AnalysisOptions that are drawable in both the X- and the Y-axis.
    /// </summary>
    abstract class AnalysisOptionWithDrawableXAxisRangeAndThreshold : AnalysisOptionWithDrawableXAxisRange
    {
        /// <summary>
        /// One line instance is reused and rewritten on every GetLines call.
        /// </summary>
        DrawableLine _thresholdLine;
        /// <summary>
        /// Null unless the tooltip constructor is used; SetupThreshold copies it onto the line.
        /// </summary>
        string _tooltip;

        private void SetupThreshold()
        {
            _thresholdLine = new DrawableLine(DrawableItem.DragDirection.VerticalOnly);
            _thresholdLine.Tag = this;
            _thresholdLine.IsUserMovable = true;
            _thresholdLine.AllowedDragDirection = DrawableItem.DragDirection.VerticalOnly;
            _thresholdLine.Tooltip = _tooltip;
        }

        /// <summary>
        /// Base constructor for AnalysisOptionWithDrawableXAxisRange
        /// </summary>
        /// <param name="excitationWavelength"></param>
        protected AnalysisOptionWithDrawableXAxisRangeAndThreshold(double excitationWavelength) : base(excitationWavelength)
        {
            SetupThreshold();
        }

        /// <summary>
        /// Constructor for AnalysisOptionWithDrawableXAxisRange that takes an IAnalysisController
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="excitationWavelength"></param>
        protected AnalysisOptionWithDrawableXAxisRangeAndThreshold(IAnalysisController controller, double excitationWavelength) : base(controller, excitationWavelength)
        {
            SetupThreshold();
        }

        /// <summary>
        /// Constructor for AnalysisOptionWithDrawableXAxisRangeAndThreshold that takes an IAnalysisController and a Tooltip
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="excitationWavelength"></param>
        /// <param name="tooltip"></param>
        protected AnalysisOptionWithDrawableXAxisRangeAndThreshold(IAnalysisController controller, string tooltip, double excitationWavelength) : base(controller, excitationWavelength)
        {
            // Must be set before SetupThreshold, which copies it onto the line.
            _tooltip = tooltip;
            SetupThreshold();
        }

        /// <summary>
        /// Constructor for AnalysisOptionWithDrawableXAxisRangeAndThreshold that takes a Dictionary of Parameters
        /// </summary>
        /// <param name="excitationWavelength"></param>
        /// <param name="parameters"></param>
        protected AnalysisOptionWithDrawableXAxisRangeAndThreshold(Dictionary<string, PhysicalValue> parameters, double excitationWavelength) : base(parameters, excitationWavelength)
        {
            SetupThreshold();
        }

        /// <summary>
        /// Returns an array of a specific type of <see cref="DrawableItem"/> contained in this instance.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="DrawableItem"/> to get.</typeparam>
        /// <returns>An array containing a specific type of <see cref="DrawableItem"/>.</returns>
        public override T[] Get<T>()
        {
            // Same cast pattern as the base class: valid only because T is exactly DrawableLine.
            if (typeof(T) == typeof(DrawableLine))
            {
                DrawableItem[] lines = GetLines();
                return (T[])(object)lines;
            }
            else
            {
                return base.Get<T>();
            }
        }

        private DrawableItem[] GetLines()
        {
            // Update parameters for the threshold line
            var pattern = new float[] { 8, 0.1f, 8, 0.1f };

            // A missing threshold is added to the parameters as 0 Ratio, so drawing the line
            // changes the options.
            if (!_parameters.ContainsKey(FTSAnalysisOptions.Threshold))
            {
                _parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(0.0, Unit.noUnit);
            }
            PhysicalValue thresholdValue = _parameters[FTSAnalysisOptions.Threshold];

            // Pass the XMin XMax values, so the threshold can be limitid by it.
            DrawableHorizontalRegion[] region = base.Get<DrawableHorizontalRegion>();
            // The line spans the region's x limits. With no drawable region, for example when it
            // is hidden, it falls back to 0 to 20000 in the displayed x unit.
            if (region != null && region.Length == 1)
            {
                _thresholdLine.StartX = region[0].XMin;
                _thresholdLine.EndX = region[0].XMax;
            }
            else
            {
                _thresholdLine.StartX = 0.0;
                _thresholdLine.EndX = 20000.0;
            }

            // The stored threshold number is drawn without unit conversion, so it is assumed to
            // already match the displayed y scale.
            UpdateThresholdLine(thresholdValue.value, Color, pattern, FTSAnalysisOptions.Threshold);
            return new DrawableLine[] { _thresholdLine };
        }

        private void UpdateThresholdLine(double position, System.Drawing.Color color, float[] pattern, string name)
        {
            _thresholdLine.Name = name;
            _thresholdLine.StartY = position;
            _thresholdLine.EndY = position;
            _thresholdLine.ForegroundColor = color;
            _thresholdLine.Pattern = pattern;
        }

        /// <summary>
        /// Updates Parameters based on the current state of the drawable items.
        /// </summary>
        /// <param name="parameterName">Name of the changed parameter</param>
        /// <param name="oldValue">Old value of the changed parameter</param>
        /// <param name="newValue">New value of the changed parameter</param>
        protected override void UpdateParametersOnUserInput(string parameterName, double oldValue, double newValue)
        {
            // Threshold drags store the new y value in the unit of the current y scaling: Ratio
            // for linear, dBm for log.
            if (FTSAnalysisOptions.Threshold.Equals(parameterName))
            {
                // For any other scaling the unit is left at its default value.
                PhysicalValue thresholdValue = new PhysicalValue();
                thresholdValue.value = newValue;
                if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Linear)
                {
                    thresholdValue.unit = Unit.noUnit;
                }
                else if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Log)
                {
                    thresholdValue.unit = Unit.dBm;
                }
                UpdateParameter(FTSAnalysisOptions.Threshold, thresholdValue, true);
            }
            else
            {
                // Anything else is an x-edge drag and goes to the base region logic.
                base.UpdateParametersOnUserInput(parameterName, oldValue, newValue);
            }
        }
    }
}
