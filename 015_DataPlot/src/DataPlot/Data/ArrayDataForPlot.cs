/*
 * A fixed-capacity array of DisplayedDataChannel entries that is filled one field group at a time.
 * Every Append* call writes into the entry at index NumberOfTraces, so a caller sets all fields of
 * one trace and then raises NumberOfTraces to move to the next entry. The data pointers are stored
 * as given, so the memory they point to must stay valid while the channels are in use.
 */
using System;
using LinePlot;
using System.Drawing;
using RalleLin;

using System.Runtime.InteropServices;

namespace DataPlot.Data {
    public class ArrayDataForPlot {
        public DisplayedDataChannel[] DisplayedData;
        uint numberOfTraces;

        public ArrayDataForPlot(uint capacity) {
            // The capacity is fixed here; writing at an index of capacity or more throws
            // IndexOutOfRangeException.
            DisplayedData = new DisplayedDataChannel[capacity];
            numberOfTraces = 0;
        }

        public unsafe void AppendYAxisData(float* newData) {
            DisplayedData[numberOfTraces].yAxisData = newData;
        }

        public unsafe void AppendXAxisData(float* newData, XAxisDataFormat xValueOption) {
            // The x pointer and its format are set together so the two always describe the same
            // buffer.
            DisplayedData[numberOfTraces].xAxisData = newData;
            DisplayedData[numberOfTraces].xAxisFormat = xValueOption;
        }

        public void AppendLength(uint length) {
            DisplayedData[numberOfTraces].length = length;
        }

				public void AppendDataScaling(float scaling, float offset) {
						DisplayedData[numberOfTraces].dataScaling.ScaleFactor = scaling;
						DisplayedData[numberOfTraces].dataScaling.Offset = offset;
				}

        /// <summary>
        /// When an axis changed, the given time is replaced by the current time, which gives the
        /// entry a new timestamp; otherwise the caller's time is kept.
        /// </summary>
        public void AppendTimestamp(DateTime time, [MarshalAs(UnmanagedType.U1)] bool xOrYAxisChanged) {
            if (xOrYAxisChanged) {
                DateTime newTime = DateTime.Now;
                DisplayedData[numberOfTraces].timeStamp = newTime;
            } else {
                DisplayedData[numberOfTraces].timeStamp = time;
            }
        }

        public void AppendDisplayInformation(Color color, VerticalAxis axis, int identifier) {
          DisplayedData[numberOfTraces].color = color;
          DisplayedData[numberOfTraces].verticalAxis = axis;
          DisplayedData[numberOfTraces].identifier = identifier;
        }

        /// <summary>
        /// The setter is how callers advance to the next slot; the value is not checked against the
        /// capacity.
        /// </summary>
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
