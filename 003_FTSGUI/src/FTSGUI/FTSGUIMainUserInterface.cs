/*
 * Contract for the main window. It adds single-value readings, per-index enabling of line and
 * level markers, analysis switching and the current display view to trace loading and status
 * messages, which it inherits.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.IO;
using global::System.Runtime.Versioning;
using global::DataPlot;
using global::RalleLin;
using global::RalleLin.Analysis;
using global::RalleLin.Devices;
using global::System.Collections.Generic;


namespace FTSGUI
{
    public interface FTSGUIMainUserInterface : ITraceLoadInterface, StatusUpdateInterface
    {
        void OnSingleValueMeasured(object sender, SingleValueDeviceReadingEventArgs e);

        void EnableLineMarker(int barIdx, [MarshalAs(UnmanagedType.U1)] bool enable);

        void EnableLevelMarker(int barIdx, [MarshalAs(UnmanagedType.U1)] bool enable);

        /// <summary>
        /// EnableAnalysis and DisableAnalysis take the (sender, EventArgs) shape, so they can be
        /// attached directly as event handlers.
        /// </summary>
        void EnableAnalysis(object sender, AnalysisControllerEventArgs e);

        void DisableAnalysis(object sender, AnalysisControllerEventArgs e);

        DisplayView CurrentDisplayView { get; set; }
    }
}
