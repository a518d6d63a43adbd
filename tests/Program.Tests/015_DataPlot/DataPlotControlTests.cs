/*
 * Tests of the plot control that run it the way the program does: every plot is built and used on
 * one background STA thread, named as the program's UI thread and fed through a blocking queue.
 * WithPlot queues a closure that builds two traces, a shown form and the plot, runs the test
 * there, and then rethrows any failure on the xUnit thread with its original stack. The drawing
 * test copies the control's pixels from the screen and finds the two pure trace colours column by
 * column. The legend, culture and axis-dialog tests need no UI thread and build their objects
 * directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DataPlot;
using DataPlot.Data;
using LinePlot;
using RalleLin;
using RalleLin.Data;
using RalleLin.Settings;
using RalleLin.Threading;
using Xunit;

namespace Program.Tests.DataPlotTests
{
    /// <summary>
    /// The main plot as the program builds it: a DataPlotControl over the settings and a trace
    /// collection, shown on a form from the thread the program names its UI thread. The two
    /// traces are spectra of 101 points over x = 1000..1100: A rises as y = x - 1000, B falls as
    /// y = 1100 - x.
    /// </summary>
    public class DataPlotControlTests
    {
        /// <summary>
        /// 101 points over x = 1000..1100 give an x step of 1, so index i lies at x = 1000 + i.
        /// </summary>
        private const int Points = 101;
        /// <summary>
        /// The two trace colours are pure red and pure blue, so a pixel is matched by exact ARGB
        /// equality.
        /// </summary>
        private static readonly Color ColorA = Color.FromArgb(255, 0, 0);
        private static readonly Color ColorB = Color.FromArgb(0, 0, 255);

        /// <summary>
        /// Builds the data of one spectrum, with value(i) giving the y of point i. Spectrum(i =&gt;
        /// i), for example, puts y = 30 at x = 1030.
        /// </summary>
        internal static TraceData_Spectrum Spectrum(Func<int, float> value)
        {
            var data = new TraceData_Spectrum(Points, false);
            var spectrum = data.GetSpectrum();
            spectrum.Length = (uint)Points;
            for (int i = 0; i < Points; i++)
            {
                spectrum.Value[i] = value(i);
            }
            spectrum.XMin = 1000;
            spectrum.XMax = 1000 + Points - 1;
            return data;
        }

        /// <summary>
        /// The one UI thread of the tests, named as the program names its UI thread. Like the
        /// program, every plot is created and used on this thread.
        /// </summary>
        private static readonly BlockingCollection<Action> s_uiWork = StartUiThread();

        /// <summary>
        /// Runs once, when the static field is initialised, so all tests of the class share this
        /// thread. It is STA, as Windows Forms expects of a thread that owns forms, and background,
        /// so it does not keep the process alive.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                // Waits for each queued action and runs the actions one at a time, in the order
                // they were added. Adding is never completed, so the loop lasts as long as the
                // process.
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.Name = ThreadUtils.UserInterfaceThreadName;
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs the test on the UI thread with the plot on a shown form, after a first update of
        /// the display.
        /// </summary>
        private static void WithPlot(Action<DataPlotControl> test)
        {
            // Written on the UI thread and read only after done.Wait has returned.
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                s_uiWork.Add(() =>
                {
                    try
                    {
                        var traces = new TraceCollection(10);
                        traces.SetData(0, Spectrum(i => i));
                        traces.SetData(1, Spectrum(i => 100 - i));
                        traces[0].Color = ColorA;
                        traces[1].Color = ColorB;
                        traces[0].Show = true;
                        traces[1].Show = true;

                        // The form and its plot are disposed on the UI thread as soon as the test
                        // returns.
                        using (var form = new Form { ClientSize = new Size(800, 500) })
                        {
                            var plot = new DataPlotControl(new SoftwareSettings(), traces) { Dock = DockStyle.Fill };
                            form.Controls.Add(plot);
                            form.Show();
                            // The first display update runs before the test, so the axis ranges
                            // the tests read are already computed.
                            plot.UpdateDisplay(true, true, true);
                            test(plot);
                        }
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    // Set after the catch, so the waiting thread is released even when the test
                    // fails.
                    done.Set();
                });
                done.Wait();
            }
            if (null != error)
            {
                // Rethrows on the calling thread while keeping the original stack trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Handles pending messages ten times with a 50 ms pause in between, which lets the plot's
        /// repaint timer fire, for about half a second in all.
        /// </summary>
        private static void PumpMessages()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void TwoTracesAreDrawnFromTheirData()
        {
            WithPlot(plot =>
            {
                Assert.Equal(2u, plot.DisplayedArrayNum);
                Assert.Equal(1000.0, plot.MinX(), 6);
                Assert.Equal(1100.0, plot.MaxX(), 6);
                Assert.Equal(0.0, plot.MinY(PlotAxis.Left), 6);
                Assert.Equal(100.0, plot.MaxY(PlotAxis.Left), 6);

                // The graph paints from its repaint timer, so messages are handled until the
                // traces show on the screen, for five seconds at most.
                List<int[]> columns = new List<int[]>();
                for (int attempt = 0; attempt < 10 && columns.Count == 0; attempt++)
                {
                    PumpMessages();
                    columns = ColumnsWithBothTraces(plot);
                }
                // More than 600 of the 800 pixel columns must show both traces.
                Assert.True(columns.Count > 600, "both traces should run across the plot");
                // A rises: it starts below B at the left end and ends above it at the right.
                Assert.True(columns[0][0] > columns[0][1], "A should start below B");
                Assert.True(columns[columns.Count - 1][0] < columns[columns.Count - 1][1], "A should end above B");
            });
        }

        [Fact]
        public void AnotherTraceCollectionIsDrawnFromItsData()
        {
            WithPlot(plot =>
            {
                // The new collection has one trace, y = 200 - i, so its values span 100..200.
                var other = new TraceCollection(10);
                other.SetData(0, Spectrum(i => 200 - i));
                other[0].Show = true;

                plot.Traces = other;
                plot.UpdateDisplay(true, true, true);

                Assert.Equal(1u, plot.DisplayedArrayNum);
                Assert.Equal(100.0, plot.MinY(PlotAxis.Left), 6);
                Assert.Equal(200.0, plot.MaxY(PlotAxis.Left), 6);
            });
        }

        /// <summary>
        /// For each screen column of the control, from left to right, that shows both trace
        /// colours: the top row of A and the top row of B.
        /// </summary>
        private static List<int[]> ColumnsWithBothTraces(Control control)
        {
            var columns = new List<int[]>();
            using (var screen = new Bitmap(control.Width, control.Height))
            {
                using (var graphics = Graphics.FromImage(screen))
                {
                    // CopyFromScreen reads what is actually on the screen, so the control must be
                    // shown and not covered.
                    graphics.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
                }
                for (int x = 0; x < screen.Width; x++)
                {
                    int rowA = -1;
                    int rowB = -1;
                    for (int y = 0; y < screen.Height; y++)
                    {
                        int argb = screen.GetPixel(x, y).ToArgb();
                        // Only the first match in each column, the topmost pixel of each colour,
                        // is kept. Blended edge pixels never match exactly.
                        if (rowA < 0 && argb == ColorA.ToArgb())
                        {
                            rowA = y;
                        }
                        if (rowB < 0 && argb == ColorB.ToArgb())
                        {
                            rowB = y;
                        }
                    }
                    if (rowA >= 0 && rowB >= 0)
                    {
                        columns.Add(new[] { rowA, rowB });
                    }
                }
            }
            return columns;
        }

        [Fact]
        public void ZoomToARangeAndBackOut()
        {
            WithPlot(plot =>
            {
                int horizontalChanges = 0;
                plot.HorizontalChanged += () => horizontalChanges++;
                // The full area is saved first so it can be set back later to zoom out.
                RectangleF full = plot.get_FullDisplayArea(PlotAxis.Left);

                RectangleF zoom = plot.get_ZoomArea(PlotAxis.Left);
                // Zooms the x range to 1020..1050: start at 1020 with a width of 30.
                zoom.X = 1020;
                zoom.Width = 30;
                plot.set_ZoomArea(PlotAxis.Left, zoom);

                Assert.Equal(1020.0, plot.MinX(), 3);
                Assert.Equal(1050.0, plot.MaxX(), 3);
                // The zoom set on the left axis's area must also be the zoom range of the bottom
                // axis.
                Assert.Equal(1020.0, plot.m_displaySettings[PlotAxis.Bottom].zoomRange.min, 3);
                Assert.Equal(1050.0, plot.m_displaySettings[PlotAxis.Bottom].zoomRange.max, 3);
                // Each change of the zoom area raises HorizontalChanged exactly once.
                Assert.Equal(1, horizontalChanges);

                plot.set_ZoomArea(PlotAxis.Left, full);

                Assert.Equal(1000.0, plot.MinX(), 3);
                Assert.Equal(1100.0, plot.MaxX(), 3);
                Assert.Equal(2, horizontalChanges);
            });
        }

        [Fact]
        public void MovedLineMarkerReportsItsPositionAndTheTraceValue()
        {
            WithPlot(plot =>
            {
                var changedBars = new List<uint>();
                var positions = new List<double>();
                plot.VerticalBarChanged += idx => changedBars.Add(idx);
                plot.m_lineMarker[0].OnLineMarkerValueChanged += value => positions.Add(value);

                // Enables marker 0 at x = 1030, and the redraw follows it.
                plot.m_lineMarker.EnableMarker(0, 1030.0);
                plot.RedrawDisplay(false);

                Assert.True(plot.m_lineMarker[0].IsEnabled);
                Assert.Equal(1030.0, plot.m_lineMarker[0].Position, 6);
                Assert.NotEmpty(changedBars);
                Assert.All(changedBars, idx => Assert.Equal(0u, idx));
                Assert.Equal(1030.0, positions[positions.Count - 1], 6);
                // The marker reads the active trace, A, at its position.
                Assert.Equal(30.0, plot.m_lineMarker[0].Value, 3);

                // Moving the marker must report the new position through the same event.
                plot.m_lineMarker[0].MoveTo(1040.0);
                Assert.Equal(1040.0, positions[positions.Count - 1], 6);
            });
        }

        [Fact]
        public void MovedLevelMarkerReportsItsLevel()
        {
            WithPlot(plot =>
            {
                var changedBars = new List<uint>();
                var levels = new List<double>();
                plot.HorizontalBarChanged += idx => changedBars.Add(idx);
                plot.m_levelMarker[1].OnLevelMarkerValueChanged += (value, secondaryValue) => levels.Add(value);

                // Enables level marker 1 at 40, with 0 as its secondary value.
                plot.m_levelMarker.EnableMarker(1, 40.0, 0.0);

                Assert.True(plot.m_levelMarker[1].IsEnabled);
                Assert.Equal(40.0, plot.m_levelMarker[1].Value1, 6);
                Assert.NotEmpty(changedBars);
                Assert.All(changedBars, idx => Assert.Equal(1u, idx));
                Assert.Equal(40.0, levels[levels.Count - 1], 6);

                plot.m_levelMarker[1].MoveTo(60.0, PlotAxis.Left);
                Assert.Equal(60.0, plot.m_levelMarker[1].Value1, 6);
                Assert.Equal(60.0, levels[levels.Count - 1], 6);
            });
        }

        [Fact]
        public void BasicLegendKeepsAnUpdateOptionWithAColonBeforeTheBracket()
        {
            var traces = new TraceCollection(10);
            traces.SetData(0, Spectrum(i => i));
            traces[0].Show = true;
            // The update option holds colons both before and inside the bracket. The expected
            // legend keeps all of it after the "Write " prefix.
            traces[0].data.LastRealTimeUpdateOption = "S123:2-Average(S123:2, 4)";

            using (var conversion = new TraceCollectionToDataPlotConversion(traces))
            {
                List<DisplayedLegendInfo> legends = conversion.GetDataForPlot_Legends(
                    UserExperienceLevel.Basic, DisplayView.Spectrum, LegendShowOption.Comment, true);

                Assert.Single(legends);
                Assert.Equal("Write S123:2-Average(S123:2, 4)", legends[0].placeholderLabel);
            }
        }

        [Fact]
        public void TypedDecimalCommaIsReadAsTheDecimalSeparator()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is switched to de-DE, where the comma is the decimal separator, and
            // restored in the finally block.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var nud = new CultureInvariantNumericUpDown { DecimalPlaces = 4, Maximum = 100 })
                {
                    nud.Text = "1,5";
                    Assert.Equal(1.5m, nud.Value);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AxisDialogShowsTheRangeWithinScaledLimits()
        {
            // An axis without SI prefix whose display unit is 10^-3 of the input unit.
            var logic = new AxisOptionDialog_Logic(0, -3, false, 10);
            // Values given in the input unit are shown times 10^3: 0.001 shows as 1, 0.004 as 4,
            // and the limit 0.005 as 5.
            logic.AxisMin = 0.001;
            logic.AxisMax = 0.004;
            logic.SetAxisLimits(0, 0.005);

            using (var min = new NumericUpDown { DecimalPlaces = 4 })
            using (var max = new NumericUpDown { DecimalPlaces = 4 })
            using (var div = new NumericUpDown { DecimalPlaces = 4 })
            {
                logic.RegisterMinMaxSelectors(min, max, div);

                Assert.Equal(1m, min.Value);
                Assert.Equal(4m, max.Value);
                Assert.Equal(5m, max.Maximum);
            }
        }

        [Fact]
        public void CancelledAxisDialogKeepsTheRangeGivenToIt()
        {
            // An axis without SI prefix whose display unit is 10^-3 of the input unit.
            var logic = new AxisOptionDialog_Logic(0, -3, false, 10);
            logic.AxisMin = 0.001;
            logic.AxisMax = 0.004;

            // Cancel must leave the range exactly as it was set, which is checked to 12 decimal
            // places.
            logic.OnCancel();

            Assert.Equal(0.001, logic.AxisMin, 12);
            Assert.Equal(0.004, logic.AxisMax, 12);
        }
    }
}
