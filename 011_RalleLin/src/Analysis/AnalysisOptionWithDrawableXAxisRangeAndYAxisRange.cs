/*
 * Adds y-axis minimum and maximum handling to the drawable x-axis range option. A number the user
 * types for either bound is tagged with a unit chosen from the y-axis scaling currently shown.
 * Every constructor first runs the matching base constructor and then calls SetupYAxisRange, which
 * sets Visible to false. Any other parameter name is passed on unchanged to the base handler.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.Analysis
{
    internal abstract class AnalysisOptionWithDrawableXAxisRangeAndYAxisRange : AnalysisOptionWithDrawableXAxisRange
    {
        /// <summary>
        /// Runs at the end of each constructor, so Visible is set to false after the base
        /// constructor has finished its own setup.
        /// </summary>
        void SetupYAxisRange()
        {
            Visible = false;
        }

        protected AnalysisOptionWithDrawableXAxisRangeAndYAxisRange(double excitationWavelength) : base(excitationWavelength)
        {
            SetupYAxisRange();
        }

        protected AnalysisOptionWithDrawableXAxisRangeAndYAxisRange(IAnalysisController controller, double excitationWavelength)
            : base(controller, excitationWavelength)
        {
            SetupYAxisRange();
        }

        protected AnalysisOptionWithDrawableXAxisRangeAndYAxisRange(Dictionary<string, PhysicalValue> parameters, double excitationWavelength)
            : base(parameters, excitationWavelength)
        {
            SetupYAxisRange();
        }

        /// <summary>
        /// oldValue is not used on the YMin and YMax paths. Only the new number and the current
        /// scaling decide the value that is stored.
        /// </summary>
        protected override void UpdateParametersOnUserInput(string parameterName, double oldValue, double newValue)
        {
            if (FTSAnalysisOptions.YMin.Equals(parameterName))
            {
                PhysicalValue userValue = new PhysicalValue();
                userValue.value = newValue;
                // Linear scaling stores the value in Percent and Log scaling stores it in dB. For
                // any other scaling the unit is left as PhysicalValue's default.
                if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Linear)
                {
                    userValue.unit = new Percent();
                }
                else if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Log)
                {
                    userValue.unit = new dBUnit();
                }
                UpdateParameter(FTSAnalysisOptions.YMin, userValue, true);
            }
            else if (FTSAnalysisOptions.YMax.Equals(parameterName))
            {
                PhysicalValue userValue = new PhysicalValue();
                userValue.value = newValue;
                if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Linear)
                {
                    userValue.unit = new Percent();
                }
                else if (CurrentDisplayedSettings.YAxisScaling == AxisScaling.Log)
                {
                    userValue.unit = new dBUnit();
                }
                UpdateParameter(FTSAnalysisOptions.YMax, userValue, true);
            }
            else
            {
                // Every parameter other than YMin and YMax, such as the x-axis bounds, goes to the
                // base class.
                base.UpdateParametersOnUserInput(parameterName, oldValue, newValue);
            }
        }
    }
}
