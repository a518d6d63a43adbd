/*
 * Contract for a dialog controller that fills an x-axis range. It receives the main plot and a
 * zoomable display area, wires two buttons, and reports whether markers can supply a range. It
 * writes a from/to range and a unit into the given controls, taken either from the display or from
 * the markers.
 */
using global::System;
using global::System.Collections;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Drawing;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms;
using global::DataPlot;


namespace FTSGUIController
{
    internal interface IDialogControllerWithXAxisRange
    {
        void RegisterMainDisplay(DataPlotControl display);

        void RegisterDisplayArea(IZoomableControl displayArea);

        void SetupGetFromMarkersButton(Button button_GetFromMarkers);

        void SetupGetFromDisplayRangeButton(Button button_GetFromMarkers);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableGetFromMarkers();

        void GetRangeFromDisplay(NumericUpDown nud_From, NumericUpDown nud_To, ComboBox combo_RangeUnit);

        void GetRangeFromMarkers(NumericUpDown nud_From, NumericUpDown nud_To, ComboBox combo_RangeUnit);
    }
}
