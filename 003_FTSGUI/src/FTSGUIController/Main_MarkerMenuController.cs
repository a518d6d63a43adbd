/*
 * Sets the marker menu from the display's traces and markers. It covers the four movable marker
 * buttons, the peak and search buttons and, once a fixed-marker controller is registered, the
 * fixed-marker buttons. Movable markers are updated first because the fixed-marker checks read the
 * Marker 1 check mark that step sets. Each helper tests its conditions in order and shows the
 * first failing one as the disable reason.
 */
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using FTSGUI;

namespace FTSGUIController
{
    class Main_MarkerMenuController : SubMenuController
    {
        private RalleLin.Analysis.FixedMarkerAnalysisController m_fixedMarkers;

        public Main_MarkerMenuController( FTSUserInterface.Services.ISoftwareStateManager curState, FTSUserInterface.Services.IButtonStateManager buttonStateManager) :
            base( curState, buttonStateManager )
        {
        }

        /// <summary>
        /// Until this is called, UpdateMenuItems skips every fixed-marker button and leaves it in
        /// whatever state it already had.
        /// </summary>
        public virtual void RegisterFixedMarkers( RalleLin.Analysis.FixedMarkerAnalysisController fixedMarkers )
        {
            m_fixedMarkers =  fixedMarkers;
        }

        protected override void UpdateMenuItems()
        {
            UpdateMovableMarkers();
            if( null != m_fixedMarkers)
            {
                UpdateFixedMarkers();
            }

        }

        private void UpdateMovableMarkers()
        {
            // Buttons 1 and 2 map to line markers 0 and 1, and buttons 3 and 4 to level markers 0
            // and 1. With no trace displayed, all four are disabled and unchecked whatever the
            // markers' own state.
            bool bTracesCollected = m_display.NumberOfDisplayedTraces > 0;

            m_view.tsbMarker1.Enable(bTracesCollected, "no Trace Data exists");
            m_view.tsbMarker2.Enable(bTracesCollected, "no Trace Data exists");
            m_view.tsbMarker3.Enable(bTracesCollected, "no Trace Data exists");
            m_view.tsbMarker4.Enable(bTracesCollected, "no Trace Data exists");

            var lineMarkers = m_display.LineMarkers();
            var levelMarkers = m_display.LevelMarkers();

            m_view.tsbMarker1.Checked = bTracesCollected && lineMarkers.GetMarker(0).IsEnabled;
            m_view.tsbMarker2.Checked = bTracesCollected && lineMarkers.GetMarker(1).IsEnabled;
            m_view.tsbMarker3.Checked = bTracesCollected && levelMarkers.GetMarker(0).IsEnabled;
            m_view.tsbMarker4.Checked = bTracesCollected && levelMarkers.GetMarker(1).IsEnabled;



            UpdatePeakFindMovableMarker(m_view.tsbPeakFindMovableMarker);
            UpdatePeakFindMovableMarker(m_view.tsbValleyFindMovableMarker);
            UpdateMovableMarkerSearch(m_view.tsbMovableMarkerSearchRight);
            UpdateMovableMarkerSearch(m_view.tsbMovableMarkerSearchLeft);

            // The movable valley button is first updated like the peak button and then hidden and
            // disabled, so only this last step decides its final state.
            m_view.tsbValleyFindMovableMarker.Visible = false;
            m_view.tsbValleyFindMovableMarker.Enabled = false;

        }


        private void UpdateFixedMarkers()
        {

            bool fixedMarkerAvailable = m_fixedMarkers.Markers.Number > 0;

            UpdateAddFixedMarker(m_view.tsbAddFixedMarker);
            UpdateRemoveFixedMarker(m_view.tsbRemoveFixedMarker);



            m_view.tsbClearFixedMarkers.Enable(fixedMarkerAvailable, "no Fixed Markers exists");
            UpdatePeakFindMovableMarker(m_view.tsbPeakFindMarker);
            UpdatePeakFindMovableMarker(m_view.tsbValleyFindMarker);
            // Only the fixed valley button is hidden here; unlike the movable one, it keeps the
            // Enabled state the helper gave it.
            m_view.tsbValleyFindMarker.Visible = false;
        }

        /// <summary>
        /// Shared by the peak and valley buttons. The trace and view checks come first, so the
        /// active trace is looked up only when traces exist in spectrum view.
        /// </summary>
        private void UpdatePeakFindMovableMarker(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            if (0 == m_display.NumberOfDisplayedTraces)
            {
                button.Disable("no trace data exists");
            }
            else if (RalleLin.DisplayView.Spectrum != m_display.CurrentDisplayView)
            {
                button.Disable("this is only Available in Spectrum view");
            }
            else if (GetCurrentTraceCollection().ActiveTrace().Empty)
            {
                button.Disable("the currently active trace is empty");
            }
            else
            {
                button.Enabled = true;
            }
        }

        /// <summary>
        /// Uses the same checks as peak finding, plus a final requirement that the first line
        /// marker is enabled.
        /// </summary>
        private void UpdateMovableMarkerSearch(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            if (0 == m_display.NumberOfDisplayedTraces)
            {
                button.Disable("no trace data exists");
            }
            else if (RalleLin.DisplayView.Spectrum != m_display.CurrentDisplayView)
            {
                button.Disable("this is only Available in Spectrum view");
            }
            else if (GetCurrentTraceCollection().ActiveTrace().Empty)
            {
                button.Disable("the currently active trace is empty");
            }
            else if (! m_display.LineMarkers().GetMarker(0).IsEnabled)
            {
                button.Disable("line marker 1 is not enabled");
            }
            else
            {
                button.Enabled = true;
            }
        }
        /// <summary>
        /// Reads tsbMarker1.Checked, which UpdateMovableMarkers set earlier in the same refresh
        /// from line marker 0 and the trace count.
        /// </summary>
        private void UpdateAddFixedMarker(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            if (0 == m_display.NumberOfDisplayedTraces)
            {
                button.Disable("no Trace Data exists");
            }
            else if (! m_view.tsbMarker1.Checked)
            {
                button.Disable("Line Marker 1 is not Enabled");
            }
            else if (this.GetCurrentTraceCollection().ActiveTrace().Empty)
            {
                button.Disable("the Currently Active Trace is Empty");
            }
            else if (! m_display.LineMarkers().GetMarker(0).IsEnabled)
            {
                button.Disable("Line Marker 1 is not Enabled");
            }
            else
            {
                button.Enabled = true;
            }
        }
        /// <summary>
        /// The fixed marker count is checked first, so with no fixed markers that reason is shown
        /// even when no trace is displayed.
        /// </summary>
        private void UpdateRemoveFixedMarker(FTSUserInterface.Controls.TouchScreenMenuButton button)
        {
            if (0 == m_fixedMarkers.Markers.Number)
            {
                button.Disable("no Fixed Markers exists");
            }
            else if (0 == m_display.NumberOfDisplayedTraces)
            {
                button.Disable("no Trace Data exists");
            }
            else if (! m_view.tsbMarker1.Checked)
            {
                button.Disable("Line Marker 1 is not Enabled");
            }
            else
            {
                button.Enabled = true;
            }
        }

    }
}
