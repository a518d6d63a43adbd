/*
 * Extends TraceXRangeController with two buttons that fill the x-range from the registered
 * display. One takes the currently visible bottom-axis range; the other takes the span between two
 * enabled line markers. Either candidate range is intersected with the allowed range before
 * SetRange is called, passing the active spectrum's ExcitationWavelengthRaman when there is one.
 * The buttons' enabled states depend on RegisterDisplay having supplied a display whose current
 * view matches ValidInDisplayView.
 */
using System;
using System.Windows.Forms;
using RalleLin;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class TraceXRangeControllerWithDisplayButtons : TraceXRangeController, IDisplayAwareController
    {
        /// <summary>
        /// The view in which the buttons are enabled. A change takes effect at the next
        /// button-state update.
        /// </summary>
        public DisplayView ValidInDisplayView
        {
            get
            {
                return this.m_validInDisplayView;
            }

            set
            {
                this.m_validInDisplayView = value;
            }
        }

        public TraceXRangeControllerWithDisplayButtons(NumericUpDown nud_xMin, NumericUpDown nud_xMax, ComboBox combo_xUnit, Button getFromDisplayRange, Button getFromMarkers, ITraceCollection traceCollection)
            : base(nud_xMin, nud_xMax, combo_xUnit, traceCollection)
        {
            m_getFromDisplayRange = getFromDisplayRange;
            m_getFromMarkers = getFromMarkers;
            m_getFromDisplayRange.Click += GetXAxisRangeFromDisplay_Click;
            m_getFromMarkers.Click += GetXAxisRangeFromMarkers_Click;
            // Clicks do nothing while no display is registered, because both handlers check
            // m_display first.
            m_validInDisplayView = DisplayView.Interferogram;
        }

        public virtual void RegisterDisplay(IDisplay display)
        {
            m_display = display;
            UpdateDisplayRangeButton();
            UpdateMarkerButton();
        }

        private void UpdateDisplayRangeButton()
        {
            IDisplay ui_display = m_display;
            // Enabled only with a registered display whose current view equals
            // m_validInDisplayView. It is recomputed only in RegisterDisplay.
            m_getFromDisplayRange.Enabled = ((null != ui_display) && (this.m_validInDisplayView == ui_display.CurrentDisplayView));
            GC.KeepAlive(this);
        }

        private void UpdateMarkerButton()
        {
            IDisplay ui_display = m_display;
            // Enabled when at least one line marker is enabled. The click handler itself checks
            // for exactly two.
            m_getFromMarkers.Enabled = ((null != ui_display) && (0 < ui_display.LineMarkers().NumberOfEnabledMarkers()) && (this.m_validInDisplayView == m_display.CurrentDisplayView));
            GC.KeepAlive(this);
        }

        private void GetXAxisRangeFromDisplay_Click(object sender, EventArgs e)
        {
            if (null != m_display)
            {
                XAxisRange displayRange = GetDisplayRange();
                double maxAllowedExcitationDifference = double.MaxValue;
                // Without an active spectrum, double.MaxValue is passed to IntersectionWith as the
                // limit. Otherwise the spectrum's ExcitationWavelengthRaman is passed.
                if ((null != this.m_traceCollection.ActiveTrace()) && (null != this.m_traceCollection.ActiveTrace().Spectrum))
                {
                    maxAllowedExcitationDifference = ((IDataWithUnitInfo)this.m_traceCollection.ActiveTrace().Spectrum).ExcitationWavelengthRaman;
                }

                XAxisRange intersectionWith = GetAllowedRange();
                // Clips the visible range to the allowed range, then passes both the allowed range
                // and the clipped one to SetRange.
                XAxisRange intersectRange = displayRange.IntersectionWith(intersectionWith, maxAllowedExcitationDifference);
                XAxisRange setRange = GetAllowedRange();
                SetRange(setRange, intersectRange);
                GC.KeepAlive(this);
            }
        }

        private void GetXAxisRangeFromMarkers_Click(object sender, EventArgs e)
        {
            IDisplay ui_display = m_display;
            if (null != ui_display)
            {
                IMarker[] en_markers = ui_display.LineMarkers().GetEnabledMarkers();
                // Only exactly two enabled markers define a range. Their positions are taken in
                // the display's current x-axis unit.
                if ((null != en_markers) && (2 == en_markers.Length))
                {
                    double marker1 = en_markers[0].Position;
                    double marker2 = en_markers[1].Position;
                    Unit xAxisUnit = ui_display.GetXAxisUnit();
                    XAxisRange range = new XAxisRange(marker1, marker2, xAxisUnit);
                    double maxAllowedExcitationDifference = double.MaxValue;
                    if ((null != this.m_traceCollection.ActiveTrace()) && (null != this.m_traceCollection.ActiveTrace().Spectrum))
                    {
                        maxAllowedExcitationDifference = ((IDataWithUnitInfo)this.m_traceCollection.ActiveTrace().Spectrum).ExcitationWavelengthRaman;
                    }

                    XAxisRange intersectionWith = GetAllowedRange();
                    XAxisRange intersectRange = range.IntersectionWith(intersectionWith, maxAllowedExcitationDifference);
                    XAxisRange setRange = GetAllowedRange();
                    SetRange(setRange, intersectRange);
                    GC.KeepAlive(this);
                }
                else
                {
                    // Any other marker count refreshes the button state instead, which disables
                    // the button when no line marker is enabled.
                    UpdateMarkerButton();
                }
            }
        }

        private XAxisRange GetDisplayRange()
        {
            // Builds the range from the bottom-axis limits in the display's current x-axis unit.
            RalleLin.DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Bottom);
            Unit xAxisUnit = m_display.GetXAxisUnit();
            XAxisRange result = new XAxisRange(displayRange.XMin, displayRange.XMax, xAxisUnit);
            GC.KeepAlive(this);
            return result;
        }

        private DisplayView m_validInDisplayView;

        private IDisplay m_display;
        private Button m_getFromDisplayRange;
        private Button m_getFromMarkers;
    }
}
