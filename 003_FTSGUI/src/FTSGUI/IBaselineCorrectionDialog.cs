/*
 * Contract for a baseline correction dialog. It fills a method selector from an array of
 * corrections, gets or sets the chosen method, and supplies separate output panels for the
 * corrected trace and the baseline trace.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::System.Xml.Linq;
using global::System.Collections.Generic;
using global::RalleLin.Spectroscopy.Baseline;
using global::FTSGUI;


namespace FTSGUI
{
    internal interface IBaselineCorrectionDialog
    {
        ISelectOutputPanel SaveCorrectedTraceSelector();

        ISelectOutputPanel SaveBaselineTraceSelector();

        void SetupMethodSelector(IBaselineCorrection[] items);

        IBaselineCorrection SelectedMethod { get; set; }
    }
}
