/*
 * Turns mouse input on a WinForms plot into changes of the shared PlotProperties state: panning
 * and zooming the X range, panning both Y ranges, dragging horizontal and vertical marker bars,
 * moving shapes, and moving or resizing the legend. As used here, zoomRange and fullPlotRange rows
 * 0 and 1 are the two vertical axes (scaled by m_scaleY[0] and m_scaleY[1]), row 2 is X (scaled by
 * m_scaleX), and column 0 is the minimum and column 1 the maximum. A press records m_ptBase
 * through OnMouseButtonDown_Left. Each later drag method measures the pixel delta from that point,
 * converts it to data or fractional units, then moves m_ptBase to the current position so the next
 * call works incrementally. SetPlotProperties must run before any drag, zoom or legend method, and
 * the delegates are called directly once an axis changes. HighLightedRegion stores a start/stop
 * pair, each with its own visibility flag, and ToScreenMapping turns a shared zoomRange array into
 * linear data-to-pixel factors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace LinePlot
{
    // handle all the mouse down event here
    public class UserEventHandler
    {
        /// <summary>
        /// Raised after an X-only pan and after every accepted zoom; OnBothAxisChanged, of the same
        /// delegate type, is raised when one pan moved both X and Y.
        /// </summary>
        public HorizontalAxisChanged OnHorizontalAxisChanged;
        public VerticalAxisChanged OnVerticalAxisChanged;
        public HorizontalAxisChanged OnBothAxisChanged;
        /// <summary>
        /// Control whose width clamps the wheel pointer and whose client coordinates Zoom_X uses;
        /// when it is null, raw coordinates are used instead.
        /// </summary>
        UserControl m_owner;
        PlotProperties m_plotProperties;
        IExtentsCalculator m_extentCalculator;
        /// <summary>
        /// m_ptBase is the last processed pointer position, advanced by each drag method; m_ptMove
        /// and m_ptPrevMove are the two most recent positions accepted by DragGraph, read by
        /// GetDragDistance_X.
        /// </summary>
        Point m_ptBase, m_ptMove, m_ptPrevMove;
        /// <summary>
        /// Starts true, so CanZoom refuses every zoom until IsDataDisplayed(true) is called.
        /// </summary>
        Boolean m_noDataDisplayed;
        public UserEventHandler(System.Windows.Forms.UserControl owner)
        {
            m_owner = owner;
            m_plotProperties = null;
            m_noDataDisplayed = true;
            m_extentCalculator = null;
        }

        public void SetPlotProperties(PlotProperties p)
        {
            m_plotProperties = p;
        }
        public void SetExtentCalculator(IExtentsCalculator e)
        {
            m_extentCalculator = e;
        }
        public void IsDataDisplayed(Boolean containsData)
        {
            m_noDataDisplayed = !containsData;
        }

        /// <summary>
        /// Horizontal pixel distance between the last two positions accepted by DragGraph, positive
        /// when the pointer moved left; it is 0 right after a left press.
        /// </summary>
        public Int32 GetDragDistance_X()
        {
            Int32 result = m_ptPrevMove.X - m_ptMove.X;
            return result;
        }

        /// <summary>
        /// Starts a drag by setting all three tracked points to the press position, so the first
        /// drag step measures from here and GetDragDistance_X reads 0.
        /// </summary>
        public void OnMouseButtonDown_Left(System.Windows.Forms.MouseEventArgs e)
        {
            Point pointBase = new Point(e.X, e.Y);
            m_ptBase = pointBase;
            Point pointPrevMove = m_ptBase;
            m_ptPrevMove = pointPrevMove;
            Point pointMove = m_ptBase;
            m_ptMove = pointMove;
        }

        /// <summary>
        /// For each vertical axis whose m_fixed flag is false, calls GetCurrentVerticalExtent (its
        /// return value is unused) and then copies the current zoomRange into both the left and
        /// right zoom ranges. The Y scale is recomputed and OnVerticalAxisChanged raised when at
        /// least one vertical axis is free; when both are fixed, nothing changes.
        /// </summary>
        public void OnMouseButtonDown_Right(System.Windows.Forms.MouseEventArgs e)
        {
            bool isVerticalZoomChanged = false;
            if (m_plotProperties.m_fixed[0] == false)
            {
                // reset both scale to the full range
                // Zoom seeting in GUI may have changed
                m_extentCalculator.GetCurrentVerticalExtent(VerticalAxis.Primary);
                double[,] zoomRange = m_plotProperties.zoomRange;
                m_plotProperties.SetLeftZoomRange(zoomRange);
                m_plotProperties.SetRightZoomRange(zoomRange);
                isVerticalZoomChanged = true;
            }
            // The else branch below runs only when axis 1 is fixed, and it returns only if axis 0
            // was fixed too.
            if (m_plotProperties.m_fixed[1] == false)
            {
                // reset both scale to the full range
                // Zoom seeting in GUI may have changed
                m_extentCalculator.GetCurrentVerticalExtent(VerticalAxis.Secondary);
                double[,] zoomRange = m_plotProperties.zoomRange;
                m_plotProperties.SetLeftZoomRange(zoomRange);
                m_plotProperties.SetRightZoomRange(zoomRange);
            }
            else if (isVerticalZoomChanged == false)
                return;

            m_plotProperties.UpdateYScale();
            OnVerticalAxisChanged();
        }

        /// <summary>
        /// Zooms X with the wheel and keeps the data value under the pointer at the same pixel. A
        /// positive Delta zooms in. The factor is 0.8 (0.4 when rapid) and is inverted for a zoom
        /// in, so m_scaleX is multiplied by 1.25 (2.5) to zoom in or by 0.8 (0.4) to zoom out.
        /// Returns false when CanZoom refuses.
        /// </summary>
        public bool WheelEvent(MouseEventArgs e, bool rapid)
        {
            double zoomFactor, filteredX, currentMappedDataMaxX, currentMappedDataMinX;
            bool isZoomIn = (e.Delta > 0);
            if (CanZoom(isZoomIn) == false)
                return false;
            if (rapid == true)
                zoomFactor = 0.4;
            else
                zoomFactor = 0.8;
            if (e.Delta >= 0)
                zoomFactor = 1.0 / zoomFactor;
            // New number of pixels per data unit.
            double currentZoomX = m_plotProperties.m_scaleX * zoomFactor;
            double clampedPointerLocation;
            if (m_owner != null)
                clampedPointerLocation = Math.Min(m_owner.Width, Math.Max(0, e.X));
            else
                clampedPointerLocation = e.X;
            // Pointer offset converted to data units at the current scale.
            double pointerXData = clampedPointerLocation / m_plotProperties.m_scaleX;
            double anchorX = m_plotProperties.zoomRange[2, 0] + pointerXData;
            // Keeps the anchor from lying beyond the current maximum.
            anchorX = Math.Min(anchorX, m_plotProperties.zoomRange[2, 1]);
            // E.g. range 0..100, Width 500, m_scaleX 5, pointer at 250: the anchor is 50. Zooming
            // in gives a scale of 6.25, a new min of 50 − 250/6.25 = 10 and a new max of 500/6.25
            // + 10 = 90, so 50 stays at pixel 250. Clamping to the full range can shorten the span
            // at the edges.
            currentMappedDataMinX = Math.Max(m_plotProperties.fullPlotRange[2, 0], anchorX - clampedPointerLocation / currentZoomX);
            filteredX = m_plotProperties.Width / currentZoomX + currentMappedDataMinX;
            currentMappedDataMaxX = Math.Min(m_plotProperties.fullPlotRange[2, 1], filteredX);
            return ZoomXRange(currentMappedDataMinX, currentMappedDataMaxX, anchorX, isZoomIn);
        }
        public bool WheelEvent(MouseEventArgs e)
        {
            return WheelEvent(e, false);
        }
        /// <summary>
        /// Step zoom about the mouse cursor in which only the side of 1 that factor falls on
        /// matters. A factor below 1 multiplies m_scaleX by 1/0.99 (zoom in), and a factor above 1
        /// multiplies it by 0.99, so each call changes the scale by about 1%. Anchoring works as in
        /// WheelEvent, with xmax holding the anchor data value.
        /// </summary>
        public bool Zoom_X(float factor)
        {
            double currentZoomX;
            double zoomX, zoomFactor, currentMappedDataMaxX, currentMappedDataMinX;
            bool bZoomIn = (factor < 1.0f);
            if (CanZoom(bZoomIn) == false)
                return false;
            Point p1 = System.Windows.Forms.Cursor.Position;
            System.Windows.Forms.Control userEventHandlerParent = m_owner;
            // left is used only when there is no owner to convert the screen point.
            int left = (userEventHandlerParent != null) ? m_owner.Bounds.Left : 0;
            // Cursor.Position is in screen coordinates; it is converted to the owner's client
            // coordinates so this is a plot-relative X.
            double cursorX = (userEventHandlerParent != null) ? userEventHandlerParent.PointToClient(p1).X : p1.X - left;
            if (factor > 1)
                zoomFactor = 0.99;
            else
                zoomFactor = 1.0 / 0.99;
            currentZoomX = m_plotProperties.m_scaleX * zoomFactor;
            double xmax = m_plotProperties.zoomRange[2, 0] + cursorX / m_plotProperties.m_scaleX;
            xmax = Math.Min(xmax, m_plotProperties.zoomRange[2, 1]);
            currentMappedDataMinX = Math.Max(m_plotProperties.fullPlotRange[2, 0], xmax - cursorX / currentZoomX);
            zoomX = m_plotProperties.Width / currentZoomX + currentMappedDataMinX;
            currentMappedDataMaxX = Math.Min(m_plotProperties.fullPlotRange[2, 1], zoomX);
            return ZoomXRange(currentMappedDataMinX, currentMappedDataMaxX, xmax, bZoomIn);
        }

        /// <summary>
        /// Moves a horizontal bar by the vertical pointer delta since m_ptBase. Value is converted
        /// with m_scaleY[0] and SecondaryValue with m_scaleY[1], and each result is subtracted, so
        /// moving up (negative delta) raises the values. E.g. −10 px with m_scaleY[0] = 2 raises
        /// Value by 5. Both values are then clamped to zoomRange rows 0 and 1.
        /// </summary>
        public void DragHBar(MouseEventArgs e, HorizontalBar draggedBar)
        {
            double dx, dx2;
            double ymove = draggedBar.Value;
            double ymove2 = draggedBar.SecondaryValue;
            dx = e.Y - m_ptBase.Y;
            dx2 = dx / m_plotProperties.m_scaleY[0];
            draggedBar.Value = draggedBar.Value - dx2;
            draggedBar.SecondaryValue = draggedBar.SecondaryValue - (e.Y - m_ptBase.Y) / m_plotProperties.m_scaleY[1];
            // The base advances before clamping, so pointer travel past a limit is dropped rather
            // than stored, and moving back moves the bar at once.
            m_ptBase.Y = e.Y;
            draggedBar.Value = Math.Min(draggedBar.Value, m_plotProperties.zoomRange[0, 1]);
            draggedBar.Value = Math.Max(draggedBar.Value, m_plotProperties.zoomRange[0, 0]);
            draggedBar.SecondaryValue = Math.Min(draggedBar.SecondaryValue, m_plotProperties.zoomRange[1, 1]);
            draggedBar.SecondaryValue = Math.Max(draggedBar.SecondaryValue, m_plotProperties.zoomRange[1, 0]);
            // A locked partner keeps its original offset from the dragged bar, computed from the
            // values saved before this move.
            if (draggedBar.IsLocked())
            {
                HorizontalBar horizontalBar = draggedBar.LockedTo() as HorizontalBar;
                double coupledBarMoveDeltaX = horizontalBar.Value - ymove;
                double coupledBarMoveDeltaX2 = horizontalBar.SecondaryValue - ymove2;
                horizontalBar.Value = draggedBar.Value + coupledBarMoveDeltaX;
                horizontalBar.SecondaryValue = draggedBar.SecondaryValue + coupledBarMoveDeltaX2;
            }
        }

        /// <summary>
        /// Vertical bars follow the pointer absolutely rather than by delta: e.X maps linearly
        /// across Width−1 pixels of the X zoom range. E.g. range 0..100 and Width 501 give 5 px per
        /// unit, so e.X = 250 gives 50. The result is clamped into the X zoom range.
        /// </summary>
        public void DragVBar(MouseEventArgs e, VerticalBar draggedBar)
        {
            double dx, dx2;
            double xmove = draggedBar.Value;
            dx2 = e.X;
            int graphWidth = m_plotProperties.Width - 1;
            dx = graphWidth / (m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0]);
            draggedBar.Value = m_plotProperties.zoomRange[2, 0] + dx2 / dx;
            draggedBar.Value = Math.Min(draggedBar.Value, m_plotProperties.zoomRange[2, 1]);
            draggedBar.Value = Math.Max(draggedBar.Value, m_plotProperties.zoomRange[2, 0]);
            if (draggedBar.IsLocked())
            {
                VerticalBar verticalBar = draggedBar.LockedTo() as VerticalBar;
                double coupledBarMoveDeltaX = verticalBar.Value - xmove;
                verticalBar.Value = draggedBar.Value + coupledBarMoveDeltaX;
            }
            m_ptBase.X = e.X;
        }

        /// <summary>
        /// Legend location is a fraction of the plot size. Each pixel delta is divided by Width or
        /// Height and added to CurrentLocation, so 40 px on a 400-px-wide plot moves the legend by
        /// 0.1. Each coordinate is clamped to [0, 0.99] and the base is advanced.
        /// </summary>
        public void MoveLegend(MouseEventArgs e, Legend m_legend)
        {
            double dy;
            float newCurrentWidth, newCurrentHeight;
            double dx = (float)(e.X - m_ptBase.X);
            dx = dx / (float)m_plotProperties.Width;
            newCurrentWidth = (float)(m_legend.CurrentLocation.X + dx);
            double dy1 = (float)(e.Y - m_ptBase.Y);
            dy = dy1 / (float)m_plotProperties.Height;
            newCurrentHeight = (float)(m_legend.CurrentLocation.Y + dy);
            newCurrentWidth = Math.Max(0.0f, Math.Min(newCurrentWidth, 0.99f));
            newCurrentHeight = Math.Max(0.0f, Math.Min(newCurrentHeight, 0.99f));
            PointF newCurrentPoint = new PointF(newCurrentWidth, newCurrentHeight);
            m_legend.CurrentLocation = newCurrentPoint;
            m_ptBase.X = e.X;
            m_ptBase.Y = e.Y;
        }

        /// <summary>
        /// Dragging the right edge changes only the width, by the X delta as a fraction of plot
        /// width, clamped to [0, 0.99].
        /// </summary>
        public void ResizeLegend_Right(MouseEventArgs e, Legend m_legend)
        {
            float newCurrentWidth;
            SizeF current = m_legend.CurrentSize;
            double dx = (float)(e.X - m_ptBase.X);
            dx = dx / (float)m_plotProperties.Width;
            newCurrentWidth = (float)(current.Width + dx);
            newCurrentWidth = Math.Max(0.0f, Math.Min(newCurrentWidth, 0.99f));
            SizeF newCurrentSize = new SizeF(newCurrentWidth, m_legend.CurrentSize.Height);
            m_legend.CurrentSize = newCurrentSize;
            m_ptBase.X = e.X;
        }
        /// <summary>
        /// Dragging the bottom edge changes only the height, by the Y delta as a fraction of plot
        /// height, clamped to [0, 0.99].
        /// </summary>
        public void ResizeLegend_Bottom(MouseEventArgs e, Legend m_legend)
        {
            double dy;
            float newCurrentHeight;
            SizeF current = m_legend.CurrentSize;
            double dy1 = (float)(e.Y - m_ptBase.Y);
            dy = dy1 / (float)m_plotProperties.Height;
            newCurrentHeight = (float)(current.Height + dy);
            newCurrentHeight = Math.Max(0.0f, Math.Min(newCurrentHeight, 0.99f));
            SizeF newCurrentSize = new SizeF(m_legend.CurrentSize.Width, newCurrentHeight);
            m_legend.CurrentSize = newCurrentSize;
            m_ptBase.Y = e.Y;
        }
        /// <summary>
        /// Combines the right and bottom edge resizes, clamping each fraction to [0, 0.99] and
        /// advancing both base coordinates.
        /// </summary>
        public void ResizeLegend_Free(MouseEventArgs e, Legend m_legend)
        {
            double dy;
            float newCurrentWidth, newCurrentHeight;
            SizeF current = m_legend.CurrentSize;
            double dx = (float)(e.X - m_ptBase.X);
            dx = dx / (float)m_plotProperties.Width;
            newCurrentWidth = (float)(current.Width + dx);
            current = m_legend.CurrentSize;
            double dy1 = (float)(e.Y - m_ptBase.Y);
            dy = dy1 / (float)m_plotProperties.Height;
            newCurrentHeight = (float)(current.Height + dy);
            newCurrentWidth = Math.Max(0.0f, Math.Min(newCurrentWidth, 0.99f));
            newCurrentHeight = Math.Max(0.0f, Math.Min(newCurrentHeight, 0.99f));
            current = new SizeF(newCurrentWidth, newCurrentHeight);
            m_legend.CurrentSize = current;
            m_ptBase.X = e.X;
            m_ptBase.Y = e.Y;
        }
        /// <summary>
        /// Resizes from the bottom-right corner while keeping the aspect ratio; the top-left corner
        /// stays put. E.g. Height 400, Location.Y 0.25 (top at 100 px), e.Y 220: the new height is
        /// 120 px, or 0.3. Against an old height of 0.2 the ratio is 1.5, so an old width of 0.4
        /// becomes 0.6.
        /// </summary>
        public void ResizeLegend_BottomRight(MouseEventArgs e, Legend legend)
        {
            float arrowBottom = m_plotProperties.Height * legend.CurrentLocation.Y;
            float newCurrentHeight = e.Y - arrowBottom;
            float newCurrentWidth = newCurrentHeight / m_plotProperties.Height;
            // As the names stand, newCurrentWidth holds the new height fraction and
            // newCurrentHeight is reused for the scaled width. They are passed width first,
            // matching the argument order of the other Resize calls.
            float id = (float)(newCurrentWidth / legend.CurrentSize.Height);
            newCurrentHeight = (float)(legend.CurrentSize.Width * id);
            legend.Resize(legend.CurrentLocation.X, legend.CurrentLocation.Y, newCurrentHeight, newCurrentWidth, true);
        }
        /// <summary>
        /// Resizes from the top-left corner with the bottom edge fixed: the new pixel height is old
        /// top + old pixel height − e.Y. E.g. Height 400, top at 100 px, height 0.2 (80 px), e.Y
        /// 60: the height becomes 120 px (0.3), a ratio of 1.5, so a width of 0.4 becomes 0.6.
        /// </summary>
        public void ResizeLegend_TopLeft(MouseEventArgs e, Legend legend)
        {
            float arrowBottom = m_plotProperties.Height * legend.CurrentLocation.Y;
            float arrowTop = m_plotProperties.Height * legend.CurrentSize.Height;
            float absoluteTop = arrowTop - (e.Y - arrowBottom);
            float newCurrentHeight = absoluteTop / m_plotProperties.Height;
            float id = (float)(newCurrentHeight / legend.CurrentSize.Height);
            float newCurrentWidth = (float)(legend.CurrentSize.Width * id);
            // The position moves left and up by the growth, 0.2 and 0.1 in that example, so the
            // bottom-right corner stays put.
            float newPositionX = (float)(legend.CurrentLocation.X - (float)(newCurrentWidth - legend.CurrentSize.Width));
            float newPositionY = (float)(legend.CurrentLocation.Y - (float)(newCurrentHeight - legend.CurrentSize.Height));
            legend.Resize(newPositionX, newPositionY, newCurrentWidth, newCurrentHeight, true);
        }
        /// <summary>
        /// Same height computation as ResizeLegend_TopLeft, but only Y shifts, so the bottom-left
        /// corner stays put.
        /// </summary>
        public void ResizeLegend_TopRight(MouseEventArgs e, Legend legend)
        {
            float arrowBottom = m_plotProperties.Height * legend.CurrentLocation.Y;
            float arrowTop = m_plotProperties.Height * legend.CurrentSize.Height;
            float absoluteTop = arrowTop - (e.Y - arrowBottom);
            float newCurrentHeight = absoluteTop / m_plotProperties.Height;
            float id = (float)(newCurrentHeight / legend.CurrentSize.Height);
            float newCurrentWidth = (float)(legend.CurrentSize.Width * id);
            float newPositionY = (float)(legend.CurrentLocation.Y - (float)(newCurrentHeight - legend.CurrentSize.Height));
            legend.Resize(legend.CurrentLocation.X, newPositionY, newCurrentWidth, newCurrentHeight, true);
        }
        /// <summary>
        /// Like ResizeLegend_BottomRight, with the same reuse of variable names, but X shifts left
        /// by the width growth so the top-right corner stays put.
        /// </summary>
        public void ResizeLegend_BottomLeft(MouseEventArgs e, Legend legend)
        {
            float arrowBottom = m_plotProperties.Height * legend.CurrentLocation.Y;
            float newCurrentHeight = e.Y - arrowBottom;
            float newCurrentWidth = newCurrentHeight / m_plotProperties.Height;
            float id = (float)(newCurrentWidth / legend.CurrentSize.Height);
            newCurrentHeight = (float)(legend.CurrentSize.Width * id);
            float ptX = (float)(newCurrentHeight - legend.CurrentSize.Width);
            float newPositionX = (float)(legend.CurrentLocation.X - ptX);
            legend.Resize(newPositionX, legend.CurrentLocation.Y, newCurrentHeight, newCurrentWidth, true);
        }
        /// <summary>
        /// Moves a shape only along the directions its AllowedMoveDirection permits. X is set
        /// absolutely from e.X, using the same mapping as DragVBar but without clamping. Y moves
        /// incrementally by the pixel delta divided by m_scaleY[0]. Both base coordinates advance
        /// whichever branch ran.
        /// </summary>
        public void MoveShape(MouseEventArgs e, IMovableShape shape)
        {
            double newYClampedToMaximum;
            double newXClampedToMaximum;
            PointD shapeLocation = shape.Location;
            newXClampedToMaximum = shapeLocation.X;
            newYClampedToMaximum = shapeLocation.Y;

            if (shape.AllowedMoveDirection == DragDirection.HorizontalMove ||
                shape.AllowedMoveDirection == DragDirection.HorizontalResize ||
                shape.AllowedMoveDirection == DragDirection.MoveAny)
            {
                double dx = (double)e.X;
                int graphWidth = m_plotProperties.Width - 1;
                double mapX = graphWidth / (m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0]);
                newXClampedToMaximum = (m_plotProperties.zoomRange[2, 0] + dx / mapX);
            }

            if (shape.AllowedMoveDirection == DragDirection.VerticalMove ||
                shape.AllowedMoveDirection == DragDirection.VerticalResize ||
                shape.AllowedMoveDirection == DragDirection.MoveAny)
            {
                double dy1 = e.Y - m_ptBase.Y;
                double dy = dy1 / m_plotProperties.m_scaleY[0];
                newYClampedToMaximum = shapeLocation.Y - dy;
            }
            PointD pt = new PointD(newXClampedToMaximum, newYClampedToMaximum);
            shape.Location = pt;
            m_ptBase.X = e.X;
            m_ptBase.Y = e.Y;
        }

        /// <summary>
        /// Pans the view. X pans when its axis is free, and Y pans only when both vertical axes are
        /// free; each needs more than 1 px of travel from m_ptBase. Returns false, with no event
        /// and no tracked-point update, when neither pans.
        /// </summary>
        public bool DragGraph(MouseEventArgs e)
        {
            int axesDragged = 0;
            // The base is advanced only inside the Calculate methods, so sub-threshold moves add
            // up until they pass 1 px.
            if ((m_plotProperties.m_fixed[2] == false) && (Math.Abs(m_ptBase.X - e.X) > 1))
            {
                CalculateGraphDrag_Horizontal(e);
                axesDragged = 1;
            }
            if ((m_plotProperties.m_fixed[0] == false) && (m_plotProperties.m_fixed[1] == false) && (Math.Abs(m_ptBase.Y - e.Y) > 1))
            {
                CalculateGraphDrag_Vertical(e);
                axesDragged |= 2;
            }
            // Bit 1 marks an X pan and bit 2 a Y pan, so 3 means both.
            if (axesDragged == 3)
                OnBothAxisChanged();
            else if (axesDragged == 2)
                OnVerticalAxisChanged();
            else if (axesDragged == 1)
                OnHorizontalAxisChanged();
            else
                return false;
            m_ptPrevMove = m_ptMove;
            Point point = new Point(e.X, e.Y);
            m_ptMove = point;
            return true;
        }

        /// <summary>
        /// Zooming needs a free X axis and displayed data. Zooming out is then always allowed.
        /// Zooming in also needs a valid X zoom range, a span above about 1e-6, and at least one
        /// displayed array whose index zoom range spans more than 5.
        /// </summary>
        bool CanZoom(bool zoomIn)
        {
            uint j;
            if (false == m_plotProperties.m_fixed[2] && false == m_noDataDisplayed)
            {
                if (zoomIn == true)
                {
                    if (m_plotProperties.IsValidZoomRange(2) == false)
                    {
                        return false;
                    }
                    if (m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0] <= 1e-6f)
                    {
                        return false;
                    }
                    int numberOfArraysDisplayed = m_plotProperties.NumberOfArraysDisplayed;
                    if (numberOfArraysDisplayed > 0)
                    {
                        // Despite its name, this accumulates the maximum span over all displayed
                        // arrays.
                        int minFileIndexRangeDelta = Int32.MinValue;
                        for (j = 0; j < m_plotProperties.NumberOfArraysDisplayed; ++j)
                        {
                            minFileIndexRangeDelta = Math.Max(minFileIndexRangeDelta, (int)(m_plotProperties.indexZoomRange[j, 1] - m_plotProperties.indexZoomRange[j, 0]));
                        }
                        if (minFileIndexRangeDelta <= 5)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a new X range while trying to keep anchorPoint at the same fraction of the range
        /// and so at the same pixel. Then it updates the X scale, raises OnHorizontalAxisChanged
        /// and returns true.
        /// </summary>
        bool ZoomXRange(double desiredXMin, double desiredXMax, double anchorPoint, bool zoomIn)
        {
            // Widens a degenerate zoom-in range by about 1e-6 centred on it.
            if (desiredXMax - desiredXMin <= 1e-6f && zoomIn)
            {
                double half = 0.5 * 1e-6f;
                desiredXMin -= half;
                desiredXMax += half;
            }
            double oldAnchorPointPosition;
            // Anchor's fraction of the old range: anchor 50 in 0..100 gives 0.5.
            double proportionalPosition = anchorPoint - m_plotProperties.zoomRange[2, 0];
            proportionalPosition /= m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0];
            m_plotProperties.zoomRange[2, 0] = desiredXMin;
            m_plotProperties.zoomRange[2, 1] = desiredXMax;
            // Rounding and re-anchoring happen only when neither new end lies within 1e-7 of a
            // full-range end; otherwise the desired range stays as given.
            if (Math.Abs(m_plotProperties.zoomRange[2, 0] - m_plotProperties.fullPlotRange[2, 0]) > 1e-7 && Math.Abs(m_plotProperties.zoomRange[2, 1] - m_plotProperties.fullPlotRange[2, 1]) > 1e-7)
            {
                if (m_plotProperties.zoomRange[2, 0] > m_plotProperties.fullPlotRange[2, 0] && m_plotProperties.zoomRange[2, 1] < m_plotProperties.fullPlotRange[2, 1])
                {
                    // The calculator receives the shared zoomRange array together with axis 2 and
                    // the grid density.
                    PlotScaleCalculator calculator = new PlotScaleCalculator();
                    var grid = m_plotProperties.m_GridDensity;
                    calculator.MakeRoundDivisionSpacing_Centered(m_plotProperties.zoomRange, 2, grid, zoomIn);

                }
                // Re-places the range so the anchor keeps its old fraction: for a span of 80 and
                // fraction 0.5, the min is 50 − 40 = 10 and the max is 90.
                double diff = m_plotProperties.zoomRange[2, 1] - m_plotProperties.zoomRange[2, 0];
                oldAnchorPointPosition = anchorPoint - diff * proportionalPosition;
                m_plotProperties.zoomRange[2, 0] = oldAnchorPointPosition;
                m_plotProperties.zoomRange[2, 1] = oldAnchorPointPosition + diff;

                {
                    // Clamping can shorten the span when re-anchoring pushed it past the data.
                    m_plotProperties.zoomRange[2, 0] = Math.Max(m_plotProperties.zoomRange[2, 0], m_plotProperties.fullPlotRange[2, 0]);
                    m_plotProperties.zoomRange[2, 1] = Math.Min(m_plotProperties.zoomRange[2, 1], m_plotProperties.fullPlotRange[2, 1]);
                }
            }
            m_plotProperties.UpdateXScale();
            OnHorizontalAxisChanged();
            return true;
        }


        /// <summary>
        /// Shifts both X ends by the pixel delta over m_scaleX, so a drag right moves the window
        /// toward lower values. E.g. a 20 px drag right with m_scaleX 5 shifts 10..90 to 6..86. The
        /// window is then pushed back inside the full range.
        /// </summary>
        void CalculateGraphDrag_Horizontal(MouseEventArgs e)
        {
            double xmove = m_plotProperties.zoomRange[2, 0];
            m_plotProperties.zoomRange[2, 0] = (m_ptBase.X - e.X) / m_plotProperties.m_scaleX + xmove;
            xmove = m_plotProperties.zoomRange[2, 1];
            m_plotProperties.zoomRange[2, 1] = (m_ptBase.X - e.X) / m_plotProperties.m_scaleX + xmove;
            m_ptBase.X = e.X;
            LimitZoomRange(2);
        }
        /// <summary>
        /// Shifts both vertical axes by the same pixel delta, each divided by its own m_scaleY
        /// entry, keeping the spans, then limits each axis separately.
        /// </summary>
        void CalculateGraphDrag_Vertical(MouseEventArgs e)
        {
            double yerrorPosition0_Y = m_plotProperties.zoomRange[0, 0];
            double yerrorScale0_Y = m_ptBase.Y - e.Y;
            m_plotProperties.zoomRange[0, 0] = yerrorPosition0_Y - yerrorScale0_Y / m_plotProperties.m_scaleY[0];
            double yerrorPosition0_YMax = m_plotProperties.zoomRange[0, 1];
            double yerrorScale0_YMax = m_ptBase.Y - e.Y;
            m_plotProperties.zoomRange[0, 1] = yerrorPosition0_YMax - yerrorScale0_YMax / m_plotProperties.m_scaleY[0];
            double yerrorPosition1_YMin = m_plotProperties.zoomRange[1, 0];
            double yerrorScale1_YMin = m_ptBase.Y - e.Y;
            m_plotProperties.zoomRange[1, 0] = yerrorPosition1_YMin - yerrorScale1_YMin / m_plotProperties.m_scaleY[1];
            double yerrorPosition1_YMax = m_plotProperties.zoomRange[1, 1];
            double yerrorScale1_YMax = m_ptBase.Y - e.Y;
            m_plotProperties.zoomRange[1, 1] = yerrorPosition1_YMax - yerrorScale1_YMax / m_plotProperties.m_scaleY[1];
            m_ptBase.Y = e.Y;
            LimitZoomRange(0);
            LimitZoomRange(1);
        }

        /// <summary>
        /// Slides an out-of-bounds window back inside the full range while keeping its span. E.g.
        /// full 0..100 with zoom −5..45 becomes 0..50. If the span exceeds the full span, both
        /// checks fire and the min ends below the full minimum.
        /// </summary>
        void LimitZoomRange(int axis)
        {
            double newMax;
            double newMin;
            double yerrorScale0_YMin = m_plotProperties.zoomRange[axis, 0];
            if (yerrorScale0_YMin < m_plotProperties.fullPlotRange[axis, 0])
            {
                double leftEdgeOvershoot = m_plotProperties.fullPlotRange[axis, 0] - m_plotProperties.zoomRange[axis, 0];
                newMax = m_plotProperties.zoomRange[axis, 1] + leftEdgeOvershoot;
                m_plotProperties.zoomRange[axis, 1] = newMax;
                m_plotProperties.zoomRange[axis, 0] = m_plotProperties.fullPlotRange[axis, 0];
            }
            double yerrorScale1_YMax = m_plotProperties.zoomRange[axis, 1];
            if (yerrorScale1_YMax > m_plotProperties.fullPlotRange[axis, 1])
            {
                double rightEdgeOvershoot;
                rightEdgeOvershoot = m_plotProperties.zoomRange[axis, 1] - m_plotProperties.fullPlotRange[axis, 1];
                newMin = m_plotProperties.zoomRange[axis, 0] - rightEdgeOvershoot;
                m_plotProperties.zoomRange[axis, 0] = newMin;
                m_plotProperties.zoomRange[axis, 1] = m_plotProperties.fullPlotRange[axis, 1];
            }
        }
    }

    // holds highlighted region information
    internal class HighLightedRegion
    {
        /// <summary>
        /// Index 0 is the start and index 1 the stop. Setting Start or Stop also enables that end,
        /// while ShowStart and ShowStop toggle the flags without touching the values.
        /// </summary>
        double[] highLightedRegion;
        bool[] enabled;
        public HighLightedRegion()
        {
            highLightedRegion = new double[2];
            enabled = new bool[2];
        }
        /// <summary>
        /// True when either end is enabled.
        /// </summary>
        public bool IsOn()
        {
            if ((enabled[0] || enabled[1]) == false)
            {
                return false;
            }
            return true;
        }
        public bool ShowStart
        {
            get
            {
                return enabled[0];
            }
            set
            {
                enabled[0] = value;
            }
        }
        public bool ShowStop
        {
            get
            {
                return enabled[1];
            }
            set
            {
                enabled[1] = value;
            }
        }
        public double Start
        {
            get
            {
                return highLightedRegion[0];
            }
            set
            {
                highLightedRegion[0] = value;
                enabled[0] = true;
            }
        }
        public double Stop
        {
            get
            {
                return highLightedRegion[1];
            }
            set
            {
                highLightedRegion[1] = value;
                enabled[1] = true;
            }
        }
    }

    /// <summary>
    /// Base for mappers that turn data values into pixel positions. It uses the X range (row 2) and
    /// one chosen vertical row of the shared zoom range. Subclasses are notified of size changes
    /// through OnDisplaySizeChange.
    /// </summary>
    internal abstract class ToScreenMapping
    {
        protected const int MinimumAllowedPixelValue = -2;
        //Plot Properties
        protected double m_kx, m_ky, m_mx, m_my;
        //size of the plot
        protected UInt32 m_plotWidth, m_plotHeight;
        protected UInt32 m_oldPlotWidth, m_oldPlotHeight;
        protected System.Drawing.Color m_backgroundColor;
        /// <summary>
        /// Arrays are reference types, so this holds the caller's array and later edits to it are
        /// seen here.
        /// </summary>
        protected double[,] m_zoomRange;
        //Set the zoom range of the graph
        public void SetZoomRangeArray(double[,] zoomRange)
        {
            m_zoomRange = zoomRange;
        }
        /// <summary>
        /// Records the previous size and calls OnDisplaySizeChange only when the width or height
        /// actually changes.
        /// </summary>
        public void SetDisplaySize(UInt32 plotWidth, UInt32 plotHeight)
        {
            UInt32 oldWidth = m_plotWidth;
            if (oldWidth != plotWidth || m_plotHeight != plotHeight)
            {
                m_oldPlotWidth = oldWidth;
                m_oldPlotHeight = m_plotHeight;
                m_plotWidth = plotWidth;
                m_plotHeight = plotHeight;
                OnDisplaySizeChange();
            }
        }

        public System.Drawing.Color BackgroundColor
        {
            get
            {
                return m_backgroundColor;
            }
            set
            {
                m_backgroundColor = value;
            }
        }
        /// <summary>
        /// New height over previous height; before the first height change the previous height is
        /// 0, so float division gives Infinity (or NaN when both are 0).
        /// </summary>
        public float PlotHeightResizeRatio
        {
            get
            {
                float plotHeightResizeRatio = (float)m_plotHeight / (float)m_oldPlotHeight;
                return plotHeightResizeRatio;
            }
        }

        protected virtual void OnDisplaySizeChange()
        {
        }

        /// <summary>
        /// Linear maps: pixelX = m_kx·(x − xmin), and pixelY runs from m_plotHeight at the axis
        /// minimum to 0 at its maximum, because m_ky is negative. E.g. height 200 and Y range 0..10
        /// give m_ky −20 and m_my 200, so the value 5 maps to 100. The integer value of axis
        /// selects the zoomRange row.
        /// </summary>
        protected void UpdateScalingFactors(VerticalAxis axis)
        {
            double multX, multY;
            m_kx = m_plotWidth / (m_zoomRange[2, 1] - m_zoomRange[2, 0]);
            m_ky = -(double)m_plotHeight / (m_zoomRange[(int)axis, 1] - m_zoomRange[(int)axis, 0]);
            multX = -m_zoomRange[2, 0];
            m_mx = m_kx * multX;
            multY = m_plotHeight;
            m_my = multY - m_ky * m_zoomRange[(int)axis, 0];
        }

        /// <summary>
        /// Truncates toward zero and clamps to [−2, height+1], so values far off-screen land just
        /// outside the plot.
        /// </summary>
        protected Int32 ConvertToVerticalPixel(double value)
        {
            double p1;
            Int32 maxPixel = (Int32)m_plotHeight + 1;
            p1 = (m_ky * value + m_my);
            Int32 p = Math.Max(MinimumAllowedPixelValue, Math.Min((Int32)p1, maxPixel));
            System.GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// Rounds (Math.Round sends midpoints to the even integer) rather than truncating, and
        /// clamps to [−1, width+1].
        /// </summary>
        protected Int32 ConvertToHorizontalPixel(double value)
        {
            UInt32 maxPixel = m_plotWidth + 1;
            double filteredPosition = m_kx * value + m_mx;
            Int32 p = Math.Min((Int32)Math.Max(-1d, Math.Round(filteredPosition)), (Int32)maxPixel);
            System.GC.KeepAlive(this);
            return p;
        }
    }
}
