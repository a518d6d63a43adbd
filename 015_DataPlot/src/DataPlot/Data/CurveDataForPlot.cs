/*
 * Holds parallel arrays of function, vertical axis and color for plotted curves, indexed by the
 * same trace slot. Each array gets one more slot than the capacity, e.g. capacity 4 gives 5 slots.
 * The count starts at 0 and is maintained by the caller.
 */
using RalleLin;
using DortaTo;
using System.Drawing;
using LinePlot;

namespace DataPlot.Data {
    public class CurveDataForPlot {
        uint numberOfTraces;

        public MathFunction[] curves;
        public VerticalAxis[] axis;
        public Color[] colors;

        public CurveDataForPlot(uint capacity) {
            uint sizeOfArrays = capacity + 1;
            curves = new MathFunction[sizeOfArrays];
            axis = new VerticalAxis[sizeOfArrays];
            colors = new Color[sizeOfArrays];

            numberOfTraces = 0;
        }

        public uint NumberOfTraces {
            get {
                return numberOfTraces;
            }
            set {
                numberOfTraces = value;
            }
        }
    }
}
