using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataPlot;
using FTSGUI;
using RalleLin;
using RalleLin.Data;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// File ▸ Save Image and Print draw the main window's image as Form1 does: title and trace
    /// labels on top, the plot below them and the status text at the bottom.
    /// </summary>
    [Collection("RalleLin")]
    public class ScreenshotImageTests
    {
        private static readonly Color TraceColor = Color.FromArgb(255, 0, 0);

        private static bool HasColor(Bitmap image, int top, int bottom, Func<Color, bool> match)
        {
            for (int y = top; y < bottom; y++)
                for (int x = 0; x < image.Width; x++)
                    if (match(image.GetPixel(x, y)))
                        return true;
            return false;
        }

        [Fact]
        public void ImageHoldsTheLabelsThePlotAndTheStatusInTheirBands()
        {
            MainGuiThread.Run(() =>
            {
                var traces = new TraceCollection(4);
                traces.SetData(0, DataPlotTests.DataPlotControlTests.Spectrum(i => i));
                traces[0].Color = TraceColor;
                traces[0].Show = true;

                using (var form = new Form { ClientSize = new Size(800, 500) })
                {
                    var plot = new DataPlotControl(new SoftwareSettings(), traces) { Dock = DockStyle.Fill };
                    form.Controls.Add(plot);
                    form.Show();
                    plot.UpdateDisplay(true, true, true);

                    var renderer = new ImageRenderer(plot, 96f, form.Location, form.Size, "Acquisition done");
                    ValueType[] labels = { new TraceLabelScreenshot { traceLetter = "A", traceLabelText = "Line", traceColor = TraceColor } };
                    using (var image = new Bitmap(800, 600))
                    {
                        using (Graphics graphics = Graphics.FromImage(image))
                            renderer.RenderScreenShot(graphics, 800, 600, 1f, labels, "OSA203");

                        // Header: the top tenth, with the letter box in the trace color.
                        Assert.True(HasColor(image, 0, 60, c => c.ToArgb() == TraceColor.ToArgb()));
                        // Plot: between header and status line, with the trace drawn in its color.
                        Assert.True(HasColor(image, 60, 570, c => c.R > 200 && c.G < 80 && c.B < 80));
                        // Status line: the bottom twentieth, with dark text on white.
                        Assert.True(HasColor(image, 570, 600, c => c.R < 100 && c.G < 100 && c.B < 100));
                    }
                }
            });
        }
    }
}
