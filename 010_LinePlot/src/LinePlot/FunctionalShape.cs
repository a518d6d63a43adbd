/*
 * Wraps a MathFunction as a shape; Data exposes it read-only, and Draw paints nothing.
 */
using System.Drawing;
using DortaTo;

namespace LinePlot {
    public class FunctionalShape : BasicShape {
        private MathFunction m_data;
        public FunctionalShape(MathFunction data) {
            this.m_data = data;
        }

        public MathFunction Data {
            get {
                return this.m_data;
            }
        }

        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize) {
        }
    }
}
