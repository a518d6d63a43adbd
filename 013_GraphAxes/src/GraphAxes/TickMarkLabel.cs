/*
 * Holds one tick's text, its drawing box, its numeric value and the x position of its tick line;
 * the text starts empty and the box starts at zero size.
 */
using System;
using System.Drawing;

namespace GraphAxes
{
    class TickMarkLabel
    {
        public TickMarkLabel()
        {
            label = String.Empty;
            labelArea = new RectangleF(0, 0, 0, 0);
        }
        public String label;
        public RectangleF labelArea;
        public double labelValue;
        public float linePosition;
    }
}
