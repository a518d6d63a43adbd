/*
 * Plain value type holding one legend entry's color, identifier, letter, label and placeholder
 * label.
 */
using System.Drawing;

namespace LinePlot
{
    public struct DisplayedLegendInfo
    {
        public Color color;

        public uint identifyer;

        public string letter;

        public string label;

        public string placeholderLabel;
    }
}
