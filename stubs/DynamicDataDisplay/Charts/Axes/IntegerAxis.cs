// Replacement of the DynamicDataDisplay chart library (Microsoft.Research.DynamicDataDisplay), which
// no package serves: the axes of the chart, with ticks and labels at whole numbers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    /// <summary>
    /// An axis beside the plot area. It draws its line, and ticks with labels at whole numbers of
    /// the visible range, about ten of them, spaced by 1, 2 or 5 times a power of ten.
    /// </summary>
    public abstract class AxisBase : FrameworkElement
    {
        private const double TickLength = 4;

        protected AxisBase(Orientation orientation)
        {
            Orientation = orientation;
        }

        public Orientation Orientation { get; }

        /// <summary>The chart that shows this axis; set when the axis is given to the chart.</summary>
        public ChartPlotter Plotter { get; internal set; }

        /// <summary>Whole-number tick spacing for a range: the 1, 2 or 5 times a power of ten nearest above a tenth of it.</summary>
        private static long TickStep(double range)
        {
            double rough = range / 10;
            if (!(rough > 1))
                return 1;
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double mantissa = rough / power;
            double step = (mantissa <= 1 ? 1 : mantissa <= 2 ? 2 : mantissa <= 5 ? 5 : 10) * power;
            return (long)step;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return Orientation == Orientation.Horizontal ? new Size(0, 22) : new Size(44, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Plotter == null)
                return;

            var pen = new Pen(Brushes.Black, 1);
            var size = new Size(ActualWidth, ActualHeight);
            Rect visible = Plotter.Viewport.Visible;
            bool horizontal = Orientation == Orientation.Horizontal;

            if (horizontal)
                drawingContext.DrawLine(pen, new Point(0, 0), new Point(ActualWidth, 0));
            else
                drawingContext.DrawLine(pen, new Point(ActualWidth, 0), new Point(ActualWidth, ActualHeight));

            double min = horizontal ? visible.Left : visible.Top;
            double max = horizontal ? visible.Right : visible.Bottom;
            long step = TickStep(max - min);
            var typeface = new Typeface("Segoe UI");
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            for (long value = (long)Math.Ceiling(min / step) * step; value <= max; value += step)
            {
                var label = new FormattedText(value.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, typeface, 10, Brushes.Black, pixelsPerDip);
                Point screen = Plotter.Viewport.DataToScreen(new Point(value, value), size);
                if (horizontal)
                {
                    drawingContext.DrawLine(pen, new Point(screen.X, 0), new Point(screen.X, TickLength));
                    drawingContext.DrawText(label, new Point(screen.X - label.Width / 2, TickLength));
                }
                else
                {
                    drawingContext.DrawLine(pen, new Point(ActualWidth - TickLength, screen.Y), new Point(ActualWidth, screen.Y));
                    drawingContext.DrawText(label, new Point(ActualWidth - TickLength - label.Width - 2, screen.Y - label.Height / 2));
                }
            }
        }
    }

    /// <summary>The axis below the plot area, labelled at whole numbers.</summary>
    public class HorizontalIntegerAxis : AxisBase
    {
        public HorizontalIntegerAxis() : base(Orientation.Horizontal)
        {
        }
    }

    /// <summary>The axis left of the plot area, labelled at whole numbers.</summary>
    public class VerticalIntegerAxis : AxisBase
    {
        public VerticalIntegerAxis() : base(Orientation.Vertical)
        {
        }
    }
}
