/*
 * Axis contract implemented by GraphAxesControl. It covers grid density and the division-label
 * flag, prefix and unit queries, and reading of the displayed range. It also covers the unit
 * setters, which replace the label generator, and the range updates through UpdateGridPoints. The
 * control's overload of UpdateGridPoints that also takes axis units is not part of this contract.
 */
using System;
using System.ComponentModel;
namespace GraphAxes
{
    public interface IGraphAxes
    {
        [Description("Grid Density")]
        [Category("Layout")]
        int GridDivisions { get; set; }

        bool DisplayDivisionString { get; set; }

        bool DoesUsePrefix();

        int GetCurrentPrefixOrder();

        int GetInputPrefixOrder();

        string GetUnit();

        string GetDifferenceUnit();
        /// <returns>String containing the unit and appropriated prefix.</returns>
        string GetDisplayedUnitWithPrefix();

        double MinValue();

        double MaxValue();

        void SetAxisUnitToTime();
        void SetAxisUnit(string unit, string differenceUnit);
        void SetAxisUnit(string unit);
        void SetAxisUnit(string unit, string description, bool usePrefix, int currentPrefixOrder);

        void SetAxisUnit(string unit, string differenceUnit,
                                        string description,
                                        bool usePrefix, int currentPrefixOrder);

        /// <summary>
        /// Passing a tick separation of 0 stores 0 and does not keep the old value.
        /// </summary>
        void UpdateGridPoints(double dataMin, double dataMax, int nGridLinesBetweenTickMarks);
        void UpdateGridPoints(double dataMin, double dataMax);
    }
}
