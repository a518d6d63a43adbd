// Type: FTSGUIController.LongTermTracking.TimeSeriesPanelSettings
using System;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// Holds display state for a time-series panel; a new instance starts in full-display mode with
    /// a maximum X of 0.
    /// </summary>
    public class TimeSeriesPanelSettings
    {
        private bool m_ShowingFullDisplay;
        private double m_maxX;

        public TimeSeriesPanelSettings()
        {
            this.m_ShowingFullDisplay = true;
            this.m_maxX = 0.0;
        }

        /// <summary>
        /// Defaults to true, so a fresh instance reports the full display until a caller clears it.
        /// </summary>
        public bool ShowingFullDisplay
        {
            get
            {
                bool showingFullDisplay = this.m_ShowingFullDisplay;
                return showingFullDisplay;
            }
            set
            {
                this.m_ShowingFullDisplay = value;
            }
        }

        public double MaximumXValue
        {
            get
            {
                double maxX = this.m_maxX;
                return maxX;
            }
            set
            {
                this.m_maxX = value;
            }
        }
    }
}
