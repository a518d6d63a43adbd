/*
 * Holds the settings that control how the axes of an XY graph are drawn: label alignment, font,
 * grid divisions, tick spacing, value range, axis units and a font size cap. The constructor calls
 * SetToDefault, and callers can call it again later to reset every field at once. Most properties
 * only store and return a value. TickMarkNum is derived from two stored values, and
 * ExcitationWavelengthOnAxis filters what it accepts.
 */
using System.Drawing;

namespace GraphAxes
{
    /// <summary>
    /// Container class to keep track of all visual properties
    /// for controlling the visual behavior 
    /// of GraphAxes for XY graphs
    /// </summary>

    class AxesProperties
    {
        //private variables
        private bool m_rightAligned;
        private FontFamily m_fontFamily;
        private FontStyle m_fontStyle;
        private bool m_displayDivisionString;
        private int m_gridDivisions;
        private bool m_compactLayout;
        private int m_tickMarkSeparation;
        private double m_graphMin, m_graphMax;
        private double m_excitationWavelength;
        private short m_xAxisUnit, m_secondaryXAxisUnit;
        private int m_maxFontSize;

        public AxesProperties()
        {
            SetToDefault();
        }

        public void SetToDefault()
        {
            m_rightAligned = true;
            m_graphMin = 0; m_graphMax = 1;
            m_excitationWavelength = 0;
            m_displayDivisionString = true;
            m_gridDivisions = 10;
            // A separation of 0 means no tick marks, which TickMarkNum reports as 0.
            m_tickMarkSeparation = 0;
            // Default cap of 20 pixels' worth of font size, read back through the uint MaxFontSize
            // property.
            m_maxFontSize = 20;
            m_fontFamily = FontFamily.GenericSansSerif;
            m_fontStyle = FontStyle.Regular;
            m_compactLayout = false;
            m_xAxisUnit = 0;
            m_secondaryXAxisUnit = 0;
        }

        public bool IsRightAligned
        {
            set { m_rightAligned = value; }
            get { return m_rightAligned; }
        }

        public FontFamily FontFamily
        {
            set { m_fontFamily = value; }
            get { return m_fontFamily; }
        }

        public FontStyle FontStyle
        {
            set { m_fontStyle = value; }
            get { return m_fontStyle; }
        }

        public bool DisplayDivisionString
        {
            set { m_displayDivisionString = value; }
            get { return m_displayDivisionString; }
        }

        public int GridDivisions
        {
            set { m_gridDivisions = value; }
            get { return m_gridDivisions; }
        }

        public bool CompactLayout
        {
            set { m_compactLayout = value; }
            get { return m_compactLayout; }
        }

        public int TickMarkSeparation
        {
            set { m_tickMarkSeparation = value; }
            get { return m_tickMarkSeparation; }
        }

        public int TickMarkNum
        {
            get
            {
                // Guards the division below; integer division then truncates, so 10 grid divisions
                // with a separation of 3 gives 3 tick marks.
                if (m_tickMarkSeparation == 0) return 0;
                else return m_gridDivisions / m_tickMarkSeparation;
            }
        }

        public double GraphMin
        {
            set { m_graphMin = value; }
            get { return m_graphMin; }
        }

        public double GraphMax
        {
            set { m_graphMax = value; }
            get { return m_graphMax; }
        }

        /// <summary>
        /// Backed by an int field; the getter's unchecked cast turns the stored bits back into a
        /// uint instead of throwing.
        /// </summary>
        public uint MaxFontSize
        {
            set { m_maxFontSize = (int)value; }
            get { return unchecked((uint)m_maxFontSize); }
        }

        public short XAxisUnit
        {
            set { m_xAxisUnit = value; }
            get { return m_xAxisUnit; }
        }

        public short SecondaryXAxisUnit
        {
            set { m_secondaryXAxisUnit = value; }
            get { return m_secondaryXAxisUnit; }
        }

        public double ExcitationWavelengthOnAxis
        {
            set
            {
                // Zero and negative values are ignored and the previous wavelength is kept, so
                // only SetToDefault can return the field to 0.
                if (value > 0)
                {
                    m_excitationWavelength = value;
                }
            }
            get { return m_excitationWavelength; }
        }
    };
}
