/*
 * Declares the panel on which the settings of a long-term measurement are picked. Each Query flag
 * pairs with a Selected member or the x-axis range methods, and a display is registered through
 * RegisterDisplay.
 */
using System.Collections.Generic;
using RalleLin;
using RalleLin.LongTermTracking.Parameters;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// The panel on which the user picks the parameters of a long-term measurement and their
    /// options.
    /// </summary>
    internal interface ILongTermParameterQuery
    {
        void RegisterDisplay(IDisplay display);

        bool QueryXAxisRange { get; set; }
        bool QueryThreshold { get; set; }
        bool QueryMinStrength { get; set; }
        bool QueryArraySize { get; set; }
        bool QueryAverageNum { get; set; }
        bool QueryPositions { get; set; }

        XAxisRange GetSelectedXAxisRange();
        /// <summary>
        /// Receives both the range on offer and the one to preselect; GetSelectedXAxisRange reads
        /// back the user's choice.
        /// </summary>
        void SetupXAxisRange(XAxisRange availableRange, XAxisRange selectedRange);

        PhysicalValue SelectedThreshold { get; set; }
        /// <summary>
        /// The minimum strength is a bare number in dB, while the threshold carries its own unit as
        /// a PhysicalValue.
        /// </summary>
        double SelectedMinStrength_dB { get; set; }
        uint SelectedArraySize { get; set; }
        uint SelectedAverageNum { get; set; }
        /// <summary>
        /// Positions are plain numbers whose unit is held separately in PositionsUnit.
        /// </summary>
        List<double> SelectedPositions { get; set; }
        LinkedList<ParameterIdentifyer> Parameters { get; set; }
        Unit PositionsUnit { get; set; }
        string MinStrengthName { get; set; }
        string ArraySizeName { get; set; }

        void UpdateDisplay();
    }
}
