using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DataPlot;
using RalleLin;
using RalleLin.Data;
using Xunit;

namespace Program.Tests.DataPlotTests
{
    /// <summary>
    /// The main plot as the program builds it: a DataPlotControl on a form over the settings and
    /// the trace collection, with two spectra of 101 points over x = 1000..1100. Trace A rises
    /// as y = x - 1000, trace B falls as y = 1100 - x.
    /// </summary>
    public class DataPlotControlTests : IDisposable
    {
        private const int Points = 101;
        private static readonly Color ColorA = Color.FromArgb(255, 0, 0);
        private static readonly Color ColorB = Color.FromArgb(0, 0, 255);

        private readonly Form m_form;
        private readonly DataPlotControl m_plot;

        public DataPlotControlTests()
        {
            var settings = new SoftwareSettings();
            var traces = new TraceCollection(10);
            traces.SetData(0, Spectrum(i => i));
            traces.SetData(1, Spectrum(i => 100 - i));
            traces[0].Color = ColorA;
            traces[1].Color = ColorB;
            traces[0].Show = true;
            traces[1].Show = true;

            m_form = new Form { ClientSize = new Size(800, 500) };
            m_plot = new DataPlotControl(settings, traces) { Dock = DockStyle.Fill };
            m_form.Controls.Add(m_plot);
            m_form.Show();
            m_plot.UpdateDisplay(true, true, true);
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        private static TraceData_Spectrum Spectrum(Func<int, float> value)
        {
            var data = new TraceData_Spectrum(Points, false);
            var spectrum = data.GetSpectrum();
            for (int i = 0; i < Points; i++)
            {
                spectrum.Value[i] = value(i);
            }
            spectrum.XMin = 1000;
            spectrum.XMax = 1000 + Points - 1;
            return data;
        }

        [Fact]
        public void TwoTracesAreDrawnFromTheirData()
        {
            Assert.Equal(2u, m_plot.DisplayedArrayNum);
            Assert.Equal(1000.0, m_plot.MinX(), 6);
            Assert.Equal(1100.0, m_plot.MaxX(), 6);

            using (var bitmap = new Bitmap(800, 500))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    m_plot.PrintDisplay(graphics, 800, 500, default(ScreenShotOptions));
                }
                // The plot strip starts at 7% of the width and is 93% wide, 95% high.
                var left = LowestAndHighestRow(bitmap, 56 + 8);
                var right = LowestAndHighestRow(bitmap, 56 + 744 - 8);
                // A rises: low at the left end, high at the right end; B falls.
                Assert.True(left[ColorA] > left[ColorB], "A should start below B");
                Assert.True(right[ColorA] < right[ColorB], "A should end above B");
            }
        }

        /// <summary>
        /// Row of the first pixel of each trace colour in a column, counted from the top.
        /// </summary>
        private static Dictionary<Color, int> LowestAndHighestRow(Bitmap bitmap, int column)
        {
            var rows = new Dictionary<Color, int>();
            for (int y = 0; y < bitmap.Height; y++)
            {
                foreach (var color in new[] { ColorA, ColorB })
                {
                    if (!rows.ContainsKey(color) && bitmap.GetPixel(column, y).ToArgb() == color.ToArgb())
                    {
                        rows[color] = y;
                    }
                }
            }
            Assert.Equal(2, rows.Count);
            return rows;
        }

        [Fact]
        public void ZoomToARangeAndBackOut()
        {
            int horizontalChanges = 0;
            m_plot.HorizontalChanged += () => horizontalChanges++;
            RectangleF full = m_plot.get_FullDisplayArea(PlotAxis.Left);

            RectangleF zoom = m_plot.get_ZoomArea(PlotAxis.Left);
            zoom.X = 1020;
            zoom.Width = 30;
            m_plot.set_ZoomArea(PlotAxis.Left, zoom);

            Assert.Equal(1020.0, m_plot.MinX(), 3);
            Assert.Equal(1050.0, m_plot.MaxX(), 3);
            Assert.Equal(1020.0, m_plot.m_displaySettings[PlotAxis.Bottom].zoomRange.min, 3);
            Assert.Equal(1, horizontalChanges);

            m_plot.set_ZoomArea(PlotAxis.Left, full);

            Assert.Equal(1000.0, m_plot.MinX(), 3);
            Assert.Equal(1100.0, m_plot.MaxX(), 3);
            Assert.Equal(2, horizontalChanges);
        }

        [Fact]
        public void MovedLineMarkerReportsPositionAndTraceValue()
        {
            var changedBars = new List<uint>();
            var markerValues = new List<double>();
            m_plot.VerticalBarChanged += idx => changedBars.Add(idx);
            m_plot.m_lineMarker[0].OnLineMarkerValueChanged += value => markerValues.Add(value);

            m_plot.m_lineMarker.EnableMarker(0, 1030.0);
            m_plot.RedrawDisplay(false);

            Assert.True(m_plot.m_lineMarker[0].IsEnabled);
            Assert.Equal(1030.0, m_plot.m_lineMarker[0].Position, 6);
            Assert.Contains(0u, changedBars);
            Assert.Contains(1030.0, markerValues);
            // The marker reads the active trace, A, at its position.
            Assert.Equal(30.0, m_plot.m_lineMarker[0].Value, 3);

            m_plot.m_lineMarker[0].MoveTo(1040.0);
            Assert.Equal(1040.0, markerValues[markerValues.Count - 1], 6);
        }

        [Fact]
        public void MovedLevelMarkerReportsItsLevel()
        {
            var changedBars = new List<uint>();
            var levels = new List<double>();
            m_plot.HorizontalBarChanged += idx => changedBars.Add(idx);
            m_plot.m_levelMarker[1].OnLevelMarkerValueChanged += (value, secondary) => levels.Add(value);

            m_plot.m_levelMarker.EnableMarker(1, 40.0, 0.0);

            Assert.True(m_plot.m_levelMarker[1].IsEnabled);
            Assert.Equal(40.0, m_plot.m_levelMarker[1].Value1, 6);
            Assert.Contains(1u, changedBars);
            Assert.Contains(40.0, levels);

            m_plot.m_levelMarker[1].MoveTo(60.0, PlotAxis.Left);
            Assert.Equal(60.0, m_plot.m_levelMarker[1].Value1, 6);
            Assert.Equal(60.0, levels[levels.Count - 1], 6);
        }
    }
}
