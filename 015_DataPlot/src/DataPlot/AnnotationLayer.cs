/*
 * Builds shapes for the drawable items of analysis results and keeps them on a symbol layer it
 * shares with other code. RegisterAnalysisSymbols first removes the shapes from the last call,
 * then walks each result and builds lines, points, functions and horizontal regions. Add gives
 * every shape its axis, colour and tag, records it in m_shapes and hands it to the symbol layer.
 * Because only recorded shapes are removed, shapes that other code put on the same layer stay in
 * place.
 */
using System.Collections.Generic;
using LinePlot;
using RalleLin;
using RalleLin.Analysis;

namespace DataPlot
{
    /// <summary>
    /// Draws the drawable items of analysis results as shapes on the graph's symbol layer: lines,
    /// points, functions and horizontal regions. Each registration replaces the shapes of the one
    /// before.
    /// </summary>
    public class AnnotationLayer : IAnnotationLayer
    {
        /// <summary>
        /// Radius given to every point ellipse; FixedSize is set on each of them.
        /// </summary>
        private const double PointRadius = 4.0;

        private readonly ISymbolLayer m_symbolLayer;
        /// <summary>
        /// Shapes this layer added, in the order they were added; Clear uses this list to remove
        /// exactly these from the symbol layer.
        /// </summary>
        private readonly List<IShape> m_shapes = new List<IShape>();

        public AnnotationLayer(ISymbolLayer symbolLayer)
        {
            m_symbolLayer = symbolLayer;
        }

        public void RegisterAnalysisSymbols(IEnumerable<IDrawableAnalysisResult> analysisResults)
        {
            // Clear runs before the null check, so passing null removes the previous annotations
            // and adds none.
            Clear();
            if (null == analysisResults)
            {
                return;
            }
            foreach (IDrawableAnalysisResult result in analysisResults)
            {
                foreach (DrawableLine line in result.Get<DrawableLine>())
                {
                    Line shape = new Line(new PointD(line.StartX, line.StartY), new PointD(line.EndX, line.EndY), line.Tooltip);
                    if (null != line.Pattern)
                    {
                        shape.SetPattern(line.Pattern);
                    }
                    Add(shape, line);
                }
                foreach (DrawablePoint point in result.Get<DrawablePoint>())
                {
                    Ellipse shape = new Ellipse(new PointD(point.X, point.Y), PointRadius);
                    shape.FixedSize = true;
                    shape.BackgroundColor = point.ForegroundColor;
                    Add(shape, point);
                }
                foreach (DrawableFunction function in result.Get<DrawableFunction>())
                {
                    Add(new FunctionalShape(function.Data), function);
                }
                foreach (DrawableHorizontalRegion region in result.Get<DrawableHorizontalRegion>())
                {
                    MovableHorizontalRegion shape = new MovableHorizontalRegion();
                    shape.SetSizeAndLocation(region.XMin, region.XMax);
                    // Transparency becomes the alpha of the fill colour; Color.FromArgb throws if
                    // it is outside 0 to 255.
                    shape.BackgroundColor = System.Drawing.Color.FromArgb(region.Transparency, region.FillColor);
                    Add(shape, region);
                }
            }
        }

        public void Clear()
        {
            foreach (IShape shape in m_shapes)
            {
                m_symbolLayer.Remove(shape);
            }
            m_shapes.Clear();
        }

        private void Add(IShape shape, DrawableItem item)
        {
            // Only PlotAxis.Right maps to the secondary axis; every other value maps to the
            // primary one.
            shape.Axis = (PlotAxis.Right == item.Axis) ? VerticalAxis.Secondary : VerticalAxis.Primary;
            shape.ForegroundColor = item.ForegroundColor;
            shape.Tag = item.Tag;
            // The shape is recorded before it goes onto the layer, so a later Clear can find it
            // again.
            m_shapes.Add(shape);
            m_symbolLayer.Add(shape);
        }
    }
}
