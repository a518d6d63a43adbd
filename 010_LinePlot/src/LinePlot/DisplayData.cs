using System.Drawing;

namespace LinePlot
{
    // Main Class to keep track of Graph Data to display
    internal abstract class DisplayData
    {
        // Number of traces currently shown
        private uint m_numChannels = 0;

        #region Functions
        public DisplayData()
        {
        }

        // Clear all traces from display
        public abstract void Clear();

        // Sets Color for a give channel
        public abstract void SetColor(uint channel, Color c);

        // Gets the color for the given index
        public abstract Color GetColor(uint channel);

        // Needs to go through all traces on the display and make sure that the color
        // of the trace in not the same as the background.
        // This could happen if the background is white and the trace color has been
        // set to white.
        public virtual void CheckColors(Color backgroundColor)
        {
            // Only indices below NumberOfChannels are checked, so a colour set on a higher slot is
            // never compared with the background.
            for (uint i = 0; i < m_numChannels; i++)
            {
                Color c = GetColor(i);
                // Alpha is ignored in this match, so a trace whose RGB equals the background
                // counts as invisible whatever its transparency; pure black on black becomes white
                // (0,0,0 -> 255,255,255).
                if (c.R == backgroundColor.R && c.G == backgroundColor.G && c.B == backgroundColor.B)
                {
                    // Invert trace color so it is visible
                    Color newColor = Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);

                    // Set new color
                    SetColor(i, newColor);
                }
                else if (c.A < 100)
                {
                    // A trace more transparent than alpha 100 is raised to exactly 100 so it stays
                    // faintly visible; RGB is kept.
                    Color newColor = Color.FromArgb(100, c.R, c.G, c.B);
                    SetColor(i, newColor);
                }
            }
        }

        #endregion

        #region Properties

        // Returns the Number of traces currently shown
        public uint NumberOfChannels
        {
            set
            {
                // No check against the 26 trace slots ArrayData allocates; a larger count makes
                // CheckColors index past the array.
                m_numChannels = value;
            }
            get
            {
                return m_numChannels;
            }
        }


        #endregion

    }
}
