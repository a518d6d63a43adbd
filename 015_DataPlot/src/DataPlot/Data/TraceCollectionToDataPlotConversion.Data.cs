using RalleLin;
using RalleLin.Data;
using LinePlot;

namespace DataPlot.Data {
	public partial class TraceCollectionToDataPlotConversion {

		/// <summary>
		/// One channel per shown array trace of the view, in collection order, pointing at the
		/// spectrum's own values. Without an x array the channel gets the first and last x value
		/// from the x limit buffer. Hidden traces that hold data are recorded for
		/// NrOfNotShowTraces.
		/// </summary>
		public unsafe ArrayDataForPlot GetDataForPlot_Arrays(DisplayView dataToShow) {
			ITraceCollection traces = this.GetTraceCollection(dataToShow);
			ArrayDataForPlot dataForPlot = new ArrayDataForPlot(TraceCollection.MAX_CAPACITY);

			foreach (ITrace trace in traces) {
				TraceDataWithArray data = trace.data as TraceDataWithArray;
				if (data == null || data.IsEmpty()) {
					continue;
				}
				if (!trace.Show) {
					SaveHiddenTraceIndex(trace);
					continue;
				}
				if (!IsDisplayedInView(trace, dataToShow)) {
					continue;
				}
				SpectrumBase spectrum = data.GetDisplayedSpectrum() as SpectrumBase;
				if (spectrum == null) {
					continue;
				}

				uint channel = dataForPlot.NumberOfTraces;
				SelteTia.SpectrumStruct values = spectrum.ViewData();
				dataForPlot.AppendYAxisData(values.GetSpectralData());
				if (values.XAxisValuesInArray) {
					dataForPlot.AppendXAxisData(values.GetXArray(), XAxisDataFormat.Array);
				} else {
					m_xValueLimits[2 * channel] = (float)spectrum.XMin;
					m_xValueLimits[2 * channel + 1] = (float)spectrum.XMax;
					dataForPlot.AppendXAxisData(m_xValueLimits + 2 * channel, XAxisDataFormat.MinMax);
				}
				dataForPlot.AppendLength(spectrum.Length);
				dataForPlot.AppendDataScaling((float)data.ScaleFactor, (float)data.Offset);
				dataForPlot.AppendTimestamp(data.TimeStamp, false);
				dataForPlot.AppendDisplayInformation(trace.Color, GetVerticalAxis(trace), trace.Index);
				dataForPlot.NumberOfTraces = channel + 1;
			}

			return dataForPlot;
		}

		/// <summary>
		/// One curve per shown function trace, in collection order. Function traces belong to
		/// every view.
		/// </summary>
		public CurveDataForPlot GetDataForPlot_Curves(DisplayView dataToShow) {
			ITraceCollection traces = this.GetTraceCollection(dataToShow);
			CurveDataForPlot dataForPlot = new CurveDataForPlot(TraceCollection.MAX_CAPACITY);

			foreach (ITrace trace in traces) {
				TraceDataFunction data = trace.data as TraceDataFunction;
				if (data == null || data.IsEmpty()) {
					continue;
				}
				if (!trace.Show) {
					SaveHiddenTraceIndex(trace);
					continue;
				}

				uint curve = dataForPlot.NumberOfTraces;
				dataForPlot.curves[curve] = data.GetDisplayedFunction();
				dataForPlot.axis[curve] = GetVerticalAxis(trace);
				dataForPlot.colors[curve] = trace.Color;
				dataForPlot.NumberOfTraces = curve + 1;
			}

			return dataForPlot;
		}

		private static VerticalAxis GetVerticalAxis(ITrace trace) {
			return trace.Axis == PlotAxis.Right ? VerticalAxis.Secondary : VerticalAxis.Primary;
		}
	}
}
