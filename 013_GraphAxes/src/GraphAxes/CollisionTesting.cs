using System;
using System.Drawing;

namespace GraphAxes
{
    internal abstract class CollisionTesting
    {
        /// <summary>
        /// Check to see if two rectangles will overlap within a specified margin
        /// </summary>
        /// <param name="rect1"></param>
        /// <param name="rect2"></param>
        /// <param name="margin"></param>
        /// <returns>True if rectangles overlap within a certain margin</returns>
        public static Boolean Overlap(RectangleF rect1, RectangleF rect2, float margin)
        {

            // Both rectangles are grown by the margin on every side, so boxes with a gap smaller
            // than twice the margin still count as overlapping. For example, boxes 3 units apart
            // with a margin of 2 overlap.
            float rect1Left = (float)(rect1.Left - margin);
            float rect1Right = (float)(rect1.Right + margin);
            float rect1Top = (float)(rect1.Top - margin);
            float rect1Bottom = (float)(rect1.Bottom + margin);

            float rect2Left = (float)(rect2.Left - margin);
            float rect2Right = (float)(rect2.Right + margin);
            float rect2Top = (float)(rect2.Top - margin);
            float rect2Bottom = (float)(rect2.Bottom + margin);

            // Each test rejects only when rect2 lies wholly beyond one edge of rect1. Touching
            // edges therefore count as overlap, and a zero margin still reports contact.
            if (rect2Left < rect1Left && rect2Right < rect1Left) return false;
            if (rect2Left > rect1Right && rect2Right > rect1Right) return false;
            if (rect2Top < rect1Top && rect2Bottom < rect1Top) return false;
            if (rect2Top > rect1Bottom && rect2Bottom > rect1Bottom) return false;
            return true;
        }
    };
}
