using System;
using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Used to draw a horizontal region with outlines in the PlotControlAdapter
    /// </summary>
    public class DrawableHorizontalRegion : DrawableItem
    {
        /// <summary>
        /// The lower limit of the region (along the X axis).
        /// </summary>
        public double XMin { get; private set; }

        /// <summary>
        /// The upper limit of the region (along the X axis).
        /// </summary>
        public double XMax { get; private set; }

        /// <summary>
        /// Constructor for drawablehorizontalregion
        /// </summary>
        public DrawableHorizontalRegion() :
            this(DragDirection.HorizontalOnly)
        {
        }

        /// <summary>
        /// Constructor for drawablehorizontalregion, takes a dragdirection as a parameter.
        /// </summary>
        /// <param name="dragDirection"></param>
        public DrawableHorizontalRegion(DragDirection dragDirection)
        {
            AllowedDragDirection = dragDirection;
            // Must be set before FillColor, whose setter applies this alpha to the colour.
            _transparency = 85;
            FillColor = Color.AliceBlue;
        }

        private int _transparency;
        /// <summary>
        /// Transparency of the fill color. 0 is fully transparent, 255 is fully opaque
        /// </summary>
        public int Transparency
        {
            get { return _transparency; }
            // Clamped to 0..255; a colour already stored keeps its old alpha until FillColor is
            // set again.
            set { _transparency = Math.Max(0, Math.Min(value, 255)); }
        }

        private Color _fillColor;
        /// <summary>
        /// Fill color for the region. If FillColor is Transparent, the fill will not show.
        /// </summary>
        public Color FillColor
        {
            get { return _fillColor; }
            // Transparent is stored unchanged so the fill can be turned off; every other colour
            // gets the current transparency as its alpha.
            set {_fillColor = value == Color.Transparent ? value : Color.FromArgb(_transparency, value);}
        }

        /// <summary>
        /// Updates the limits of the horizontal left region.
        /// </summary>
        public void UpdateLimits(double newXMin, double newXMax)
        {
            // Limits are ordered, so XMin <= XMax always holds.
            XMin = Math.Min(newXMin, newXMax);
            XMax = Math.Max(newXMin, newXMax);
        }
    }
}
