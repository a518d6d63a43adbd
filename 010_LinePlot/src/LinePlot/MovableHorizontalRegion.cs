/*
 * Models a full-height band over a horizontal data range, bordered by two draggable edge lines.
 * Location.X is the band's center and Size.Width is its width, and setting either one pushes new,
 * AllowedRange-clamped positions into the edges. Dragging an edge works the other way: OnEdgeMoved
 * rebuilds the band from both edges and raises OnMove naming the side. Lower and upper are decided
 * by comparing X each time, since the edges can cross.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DortaTo;

namespace LinePlot
{
    public class MovableHorizontalRegion : MovableRegion, ICompositeShape
    {
        public enum Edge
        {
            Left = 1,
            Right
        }

        private const string TooltipLowerEdge = "Move lower edge";

        private const string TooltipUpperEdge = "Move upper edge";

        /// <summary>
        /// Index 0 is not always the lower edge, because a dragged edge can pass the other.
        /// </summary>
        private MovableLine[] m_edges;

        /// <summary>
        /// The band and its edges run from -1e9 to +1e9 in Y, above any smaller plotted range.
        /// </summary>
        private static double ScreenHeight = 1e9;

        /// <summary>
        /// Starts as an empty band at x = 0; SetSizeAndLocation places it. A move of either edge
        /// line rebuilds the band from both edges.
        /// </summary>
        public MovableHorizontalRegion()
            : base(0.0, 0.0 - ScreenHeight, 0.0, ScreenHeight * 2.0)
        {
            // Edges start without a location, and SetSizeAndLocation or the Location and Size
            // setters place them.
            m_edges = new MovableLine[2] { CreateEdgeLine(), CreateEdgeLine() };
            m_edges[0].OnMove += OnEdgeMoved;
            m_edges[1].OnMove += OnEdgeMoved;
        }

        private MovableLine CreateEdgeLine()
        {
            MovableLine movableLine = new MovableLine();
            movableLine.AllowedMoveDirection = DragDirection.HorizontalResize;
            movableLine.Size = new SizeD(0.0, ScreenHeight * 2.0);
            movableLine.LineWidth = 4f;
            GC.KeepAlive(this);
            return movableLine;
        }

        public override Color ForegroundColor
        {
            get => base.ForegroundColor;
            set {
                base.ForegroundColor = value;
                m_edges[0].ForegroundColor = value;
                m_edges[1].ForegroundColor = value;
                GC.KeepAlive(this);
            }
        }

        public override PointD Location
        {
            get => base.Location;
            set {
                SizeD size = Size;
                // Edges move to the new center with the current width before the base changes.
                // Only the edges are clamped; the stored location is not.
                UpdateLinePositions(value, size);
                base.Location = value;
            }
        }

        public override DragDirection AllowedMoveDirection
        {
            get => DragDirection.HorizontalMove;
            set {
            }
        }

        public override RectangleF ActiveRegion
        {
            get {
                RectangleF screenCoordinates = base.ScreenCoordinates;
                // Keeps the middle 75% of the screen rectangle: a width of 100 gives a region 12.5
                // in from each side and 75 wide.
                double offset = screenCoordinates.Width * 0.25 * 0.5;
                float x = (float)(screenCoordinates.X + offset);
                float y = screenCoordinates.Y;
                float width = screenCoordinates.Width * 0.75f;
                RectangleF result = new RectangleF(x, y, width, screenCoordinates.Height);
                GC.KeepAlive(this);
                return result;
            }
        }

        public override SizeD Size
        {
            get => base.Size;
            set {
                PointD location = Location;
                UpdateLinePositions(location, value);
                base.Size = value;
            }
        }

        public void SetSizeAndLocation(double xMin, double xMax)
        {
            // Bounds may come in either order: xMin 6 and xMax 2 give span -4, half span 2, center
            // 4, width 4, and edges at 2 and 6.
            double span = xMax - xMin;
            double halfSpan = Math.Abs(span) * 0.5;
            double x = Math.Min(xMin, xMax) + halfSpan;
            double y = 0.0 - ScreenHeight;
            double width = Math.Abs(span);
            double height = ScreenHeight * 2.0;
            SetLocation(x, y);
            SetSize(width, height);
            double lowerX = Math.Min(xMin, xMax);
            double upperX = Math.Max(xMin, xMax);
            m_edges[0].Tooltip = "Move lower edge";
            m_edges[0].Location = new PointD(lowerX, 0.0 - ScreenHeight);
            m_edges[1].Tooltip = "Move upper edge";
            m_edges[1].Location = new PointD(upperX, 0.0 - ScreenHeight);
            GC.KeepAlive(this);
        }

        public override void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize)
        {
            SolidBrush solidBrush = interiorBrush as SolidBrush;
            // Only a solid transparent brush skips the fill, and any other brush fills. Edge lines
            // are not drawn here; ListParts returns them.
            if (solidBrush == null || solidBrush.Color != Color.Transparent)
            {
                destination.FillRectangle(interiorBrush, boundingRect);
            }
            GC.KeepAlive(this);
        }

        public virtual IEnumerable<IShape> ListParts()
        {
            return m_edges;
        }

        private void OnEdgeMoved(object sender, MoveEventArgs e)
        {
            MovableLine[] edges = m_edges;
            MovableLine movableLine;
            // The edge at the smaller X counts as lower, and on a tie edges[1] does.
            if (edges[0].Location.X < edges[1].Location.X)
            {
                edges = m_edges;
                movableLine = edges[0];
            }
            else
            {
                edges = m_edges;
                movableLine = edges[1];
            }
            double x = m_edges[0].Location.X;
            PointD location = m_edges[1].Location;
            double centerX = (location.X + x) * 0.5;
            double width = Math.Abs(m_edges[0].Location.X - m_edges[1].Location.X);
            PointD regionLocation = new PointD(centerX, 0.0 - ScreenHeight);
            SizeD size = new SizeD(width, ScreenHeight * 2.0);
            // The base setters skip this class's overrides, so UpdateLinePositions does not move
            // or clamp the edges that were just dragged.
            base.Size = size;
            base.Location = regionLocation;
            // Dragging the lower edge reports Left and the lower X; otherwise it reports Right and
            // the upper X. For example, edges at 3 and 7 give center 5 and width 4, and dragging
            // the line at 7 reports Right and 7.
            if (object.ReferenceEquals(movableLine, sender))
            {
                raise_OnMove(this, new MoveEventArgs(e.OldValue, centerX - width * 0.5, (int)Edge.Left));
            }
            else
            {
                raise_OnMove(this, new MoveEventArgs(e.OldValue, width * 0.5 + centerX, (int)Edge.Right));
            }
            GC.KeepAlive(this);
        }

        private void UpdateLinePositions(PointD newLocation, SizeD newSize)
        {
            double halfWidth = Math.Abs(newSize.Width) * 0.5;
            double left = newLocation.X - halfWidth;
            double right = newLocation.X + Math.Abs(newSize.Width) * 0.5;
            // Each edge is clamped into AllowedRange: center 5, width 4 and range 0 to 6 give left
            // 3 and right 7, which is clamped to 6.
            left = Math.Max(left, AllowedRange.Left);
            left = Math.Min(left, AllowedRange.Right);
            right = Math.Max(right, AllowedRange.Left);
            right = Math.Min(right, AllowedRange.Right);
            if (Math.Abs(left - m_edges[0].Location.X) > float.Epsilon)
            {
                m_edges[0].Location = new PointD(left, 0.0 - ScreenHeight);
            }
            if (Math.Abs(right - m_edges[1].Location.X) > float.Epsilon)
            {
                m_edges[1].Location = new PointD(right, 0.0 - ScreenHeight);
            }
            // After this, edges[0] sits at the left position even if it was the upper edge before,
            // so the tooltips may need swapping.
            UpdateToolTipOfLines();
        }

        private void UpdateToolTipOfLines()
        {
            MovableLine lowerEdge;
            MovableLine upperEdge;
            if (m_edges[0].Location.X < m_edges[1].Location.X)
            {
                lowerEdge = m_edges[0];
                upperEdge = m_edges[1];
            }
            else
            {
                lowerEdge = m_edges[1];
                upperEdge = m_edges[0];
            }
            // Both tooltips are rewritten only when the lower edge lacks the lower label, as
            // happens after the edges cross.
            if (!lowerEdge.Tooltip.Equals(TooltipLowerEdge))
            {
                lowerEdge.Tooltip = TooltipLowerEdge;
                upperEdge.Tooltip = TooltipUpperEdge;
            }
            GC.KeepAlive(this);
        }
    }
}
