/*
 * Groups the display settings with the line and level marker setups. All three start null and must
 * be assigned before use.
 */
using RalleLin;

namespace DataPlot
{
    class ViewSettings
    {
        public DisplaySettings m_displaySettings;
        public LineMarkerSetup m_lineMarkerSetup;
        public LevelMarkerSetup m_levelMarkerSetup;

        public ViewSettings()
        {
            m_displaySettings = null;
            m_lineMarkerSetup = null;
            m_levelMarkerSetup = null;
        }
    }
}
