/*
 * A WinForms line-plot control that draws sampled channel data, mathematical curves, shapes,
 * cursors and a legend into cached bitmaps. Callers hand data in through RegisterData and
 * RegisterCurves. These update the shared ArrayData and CurveData, which the renderers and the
 * extents calculator hold, and then reset the axis zoom ranges. Repaint requests from any thread
 * are sent to the UI thread, where they set a flag and start the repaint timer. Each timer tick
 * composes the grid, plot and display bitmaps, and OnPaint copies the display bitmap to the
 * screen. Mouse hit tests walk the symbol layer to pick shapes for dragging and tooltips.
 */
using System;

using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using DortaTo;
using RalleLin;

namespace LinePlot
{
    /// <summary>
    /// The one ArrayData, CurveData and set of renderers live for the whole life of the control and
    /// are wired together in the constructor; later registrations replace their contents rather
    /// than the objects.
    /// </summary>
    public class LinePlotControl : GeneralLinePlot
    {
        //# PUBLIC /////////////////////////////////////////////////////////////////////////////////

        public LinePlotControl()
        {
            // Stays false until every step has run, so the finally block can tell a failed
            // construction from a good one.
            bool constructed = false;
            try
            {
                // The renderers are created before CreateExtentsCalculator, because that method
                // passes the new calculator to m_dataRenderer.
                m_dataRenderer = new DataRenderer();
                m_curveRenderer = new CurveRenderer();
                m_symbolRenderer = new SymbolRenderer();
                m_activeChannel = 0;
                m_activeIsFunction = false;
                m_curveData = new CurveData();
                // The renderer reads the curves from the start, so clearing a graph that never got
                // curves finds an empty set.
                m_curveRenderer.RegisterCurves(m_curveData);
                // m_data must exist before CreateExtentsCalculator, which hands it to the
                // calculator through SetData.
                m_data = new ArrayData(m_properties);
                CreateExtentsCalculator();

                // This monitor is ticked once at the end of each repaint that completes.
                m_updateMonitor = new IntervalTimer();

                FixedMarker.Color = Color.Red;

                InitializeComponent();
                constructed = true;
            }
            finally
            {
                // If any step above threw, the base resources are released here and the exception
                // still propagates, since finally does not catch it.
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Only m_data and m_symbolRenderer are released here. Setting each to null means a second
        /// Dispose skips them.
        /// </summary>
        private void ReleaseResources()
        {
            if (m_data != null)
            {
                m_data.Dispose();
                m_data = null;
            }

            if (m_symbolRenderer != null)
            {
                m_symbolRenderer.Dispose();
                m_symbolRenderer = null;
            }
        }

        /// <summary>
        /// On an explicit Dispose, the finally block makes the base disposal run even if releasing
        /// the members throws. The finalizer path (disposing false) touches no managed members.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }



        /// <summary>
        /// Order matters here. The data is stored, the renderer and calculator are pointed at it,
        /// and only then are the zoom ranges reset from the extents.
        /// </summary>
        public void RegisterData(System.Collections.Generic.IEnumerable<DisplayedDataChannel> data, bool rescaleHorizontalAxis, bool rescalePrimaryYAxis, bool rescaleSecondaryYAxis)
        {

            // The channels are replaced first, because everything below reads m_data.
            m_data.RegisterData(data);

            Color oldColor = BackgroundColor;
            // The current background colour is passed in with the new channels before any drawing
            // uses them.
            m_data.CheckColors(oldColor);

            bool haveData = !NoDataDisplayed();
            // The event handler is told whether array data or curves are present after this
            // registration.
            m_userEventHandler.IsDataDisplayed(haveData);

            m_dataRenderer.RegisterData(m_data);
            m_dataRenderer.SetPlotProperties(m_properties);

            // The calculator is given the current data, curves and properties before the extents
            // are asked for.
            RegisterDataWith_ExtentsCalculator();

            // Each rescale copies m_properties.fullPlotRange right after the matching extent call.
            // The bottom axis takes the value present after the horizontal call.
            m_extentsCalculator.GetFullHorizontalExtent();
            if (rescaleHorizontalAxis)
            {
                m_properties.SetBottomZoomRange(m_properties.fullPlotRange);
            }

            m_extentsCalculator.GetFullVerticalExtent();
            if (rescalePrimaryYAxis)
            {
                m_properties.SetLeftZoomRange(m_properties.fullPlotRange);
            }

            // The secondary axis reuses the fullPlotRange left by the vertical extent call, so
            // both Y axes get the same range when both flags are set.
            if (rescaleSecondaryYAxis)
            {
                m_properties.SetRightZoomRange(m_properties.fullPlotRange);
            }

            UpdateSecondaryValuesOfLevelMarkers();
        }

        /// <summary>
        /// The arrays are stored in m_curveData, and that object is registered with the renderer
        /// again so it draws the new set. GC.KeepAlive(this) here and in other members keeps the
        /// control reachable until that point.
        /// </summary>
        public void RegisterCurves(MathFunction[] curves, VerticalAxis[] axis, System.Drawing.Color[] color, UInt32 nCurves)
        {
            this.m_curveData.RegisterCurves(curves, axis, color, nCurves);
            this.m_curveRenderer.RegisterCurves(m_curveData);
            GC.KeepAlive(this);
        }

        public override void ClearGraph(bool keepDisplayRange)
        {
            // This is read before Clear, which would otherwise report zero channels. It records
            // whether there was array data worth repainting.
            bool hasData = (m_data.NumberOfChannels != 0);

            m_data.Clear();

            GetSymbolLayer().Clear();
            m_curveRenderer.Clear();
            // The legend is switched off along with the data, so a cleared graph shows no stale
            // entries.
            ShowLegend = false;

            if (!keepDisplayRange)
            {
                m_properties.ClearDisplayRange();
            }

            // A repaint is requested only when array channels existed. A graph that held only
            // curves gets no UpdateDisplay from this method.
            if (hasData)
            {
                UpdateDisplay(true);
            }

        }

        public override void ClearHistory()
        {
            m_data.ClearHistory();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Renders the plot into a caller-supplied Graphics at the given size, with a white
        /// background and black foreground. The layers go in the order data, curves, cursors,
        /// shapes, highlight and legend, so later layers cover earlier ones.
        /// </summary>
        public override void PrintDisplay(Graphics g, int width, int height, ScreenShotOptions screenshotOptions)
        {
            Color foregroundColor = Color.Black;
            Color backgroundColor = Color.White;
            DrawGrid(g, backgroundColor, foregroundColor, width, height);

            UpdatePlot_Data(g, (uint)width, (uint)height);
            UpdatePlot_Curves(g, (uint)width, (uint)height);
            UpdatePlot_Cursors(g, (uint)width, (uint)height);
            UpdatePlot_Shapes(g, (uint)width, (uint)height);
            UpdateDisplay(true);
            UpdatePlot_HighLight(g, (uint)width, (uint)height);
            UpdatePlot_Legend(g, (uint)width, (uint)height, screenshotOptions);
        }

        public uint NumChannels
        {
            get
            {
                // m_data is copied to a local, so a Dispose that nulls the field between the check
                // and the read cannot cause a null dereference. After disposal the count is 0.
                ArrayData data = m_data;
                if (null != data)
                {
                    uint retVal = data.NumberOfChannels;
                    GC.KeepAlive(this);
                    return retVal;
                }
                else
                {
                    GC.KeepAlive(this);
                    return 0;
                }
            }

        }

        public UInt32 NumCurves
        {
            get
            {
                // This counts only the curves registered through RegisterCurves, not the
                // FunctionalShape items in the symbol layer.
                UInt32 retVal = m_curveRenderer.NumCurves;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// ActiveChannel and ActiveCurve share m_activeChannel, and m_activeIsFunction says which
        /// kind it indexes. Setting ActiveCurve = 2 makes ActiveChannel also read 2.
        /// </summary>
        public UInt32 ActiveChannel
        {
            get { return m_activeChannel; }
            set { SetActiveChannel(value, false); }
        }

        public UInt32 ActiveCurve
        {
            get { return m_activeChannel; }
            set { SetActiveChannel(value, true); }
        }

        /// <summary>
        /// The attributes give this property a description and a category in the designer's
        /// property grid.
        /// </summary>
        [System.ComponentModel.Description("Color of the fixed markers")]
        [System.ComponentModel.Category("Properties")]
        public System.Drawing.Color FixedMarkerColor
        {
            get { Color retVal = FixedMarker.Color; GC.KeepAlive(this); return retVal; }
            set { FixedMarker.Color = value; GC.KeepAlive(this); }
        }

        /// <summary>
        /// Returns the active trace's Y value at an X position. In curve mode the curve renderer
        /// computes it. In channel mode the result is NaN when there is no such channel, no X data,
        /// or the position lies outside the channel's X range.
        /// </summary>
        public override double GetActiveChannelValueAt(double position)
        {
            if (m_activeIsFunction)
            {
                double retVal = m_curveRenderer.GetValueAtX(m_activeChannel, position);
                GC.KeepAlive(this);
                return retVal;
            }

            // IsEmpty must come first, because NoXAxisData(channel) indexes DisplayedData without
            // checking bounds.
            if (IsEmpty(m_activeChannel))
            {
                return double.NaN;
            }

            if (NoXAxisData(m_activeChannel))
            {
                return double.NaN;
            }

            if ((position < m_data.DisplayedData[m_activeChannel].m_xAxisData.GetMinValue()) || (position > m_data.DisplayedData[m_activeChannel].m_xAxisData.GetMaxValue()))
            {
                GC.KeepAlive(this);
                return double.NaN;
            }

            // GetIndexAtValue returns a double, so the index can fall between two samples. That
            // fractional index is passed on to GetValueAtIndex.
            double index = m_data.DisplayedData[m_activeChannel].m_xAxisData.GetIndexAtValue(position);
            double value = m_data.GetValueAtIndex(m_activeChannel, index);

            GC.KeepAlive(this);

            return value;
        }

        public bool FadeOut()
        {
            return m_properties.FadeOutEnabled;
        }


        public void HideTraceNotShow(int[] notShownTraces)
        {
            m_data.HideTraceNotShow(notShownTraces);
            GC.KeepAlive(this);
        }


        // # PROTECTED ////////////////////////////////////////////////////////////////////////////                 

        protected override void CreateExtentsCalculator()
        {
            ExtentsCalculator value = new ExtentsCalculator();
            value.SetPlotProperties(m_properties);
            value.SetData(m_data);
            m_extentsCalculator = value;
            m_dataRenderer.SetExtentsCalculator(value);
            m_userEventHandler.SetExtentCalculator(m_extentsCalculator);
            GC.KeepAlive(this);
        }

        protected override void ResizeComponents()
        {
            // Only the symbol renderer is resized here. The data and curve renderers receive the
            // display size at each draw.
            m_symbolRenderer.SetDisplaySize((uint)Width, (uint)Height);
            GC.KeepAlive(this);
        }

        protected override void TriggerRepaint()
        {
            // An unnamed UI thread owns the handle and runs the block below. Other threads, and
            // an unnamed thread while the control has no handle, take the BeginInvoke path.
            if (!IsUiThread && (InvokeRequired || !IsHandleCreated))
            {
                try
                {
                    BeginInvoke(new Action(TriggerRepaint));
                }
                catch (Exception)
                {
                    //Type of Exception depends on the state of the underlying framework...just ignore it
                }

            }
            else //execute this block only in GUI-thread
            {
                // The timer field is copied to a local and checked for null. When there is no
                // timer, the request is dropped.
                var timer = m_repaintTimer;
                if (null != timer)
                {
                    // Several calls before the next tick only set the flag again, so they merge
                    // into one repaint.
                    m_needsRepaint = true;
                    timer.Enabled = true;
                }
            }
            GC.KeepAlive(this);

        }

        /// <summary>
        /// True only when both the array channels and the registered curves count zero. Either
        /// object may be null, and then counts as zero.
        /// </summary>
        protected override bool NoDataDisplayed()
        {
            int numChannels = 0;
            ArrayData arrayData = m_data;
            if (null != arrayData)
            {
                numChannels = (int)arrayData.NumberOfChannels;
            }

            CurveData curveData = m_curveData;
            if (null != curveData)
            {
                numChannels += (int)curveData.NumberOfChannels;
            }

            GC.KeepAlive(this);

            return (numChannels == 0);
        }

        /// <summary>
        /// The caller must have checked IsEmpty(channel) first. This overload indexes
        /// DisplayedData[channel] directly.
        /// </summary>
        protected virtual bool NoXAxisData(uint channel)
        {
            return NoXAxisData() || (m_data.DisplayedData[channel].m_xAxisData == null);
        }

        protected override bool NoXAxisData()
        {
            ArrayData data = m_data;
            bool retVal = (null == data || data.NumberOfChannels == 0);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Returns true when the data, its channel array or the channel's entry is null, or when
        /// the channel index is past the end of the array.
        /// </summary>
        protected virtual bool IsEmpty(uint channel)
        {
            ArrayData data = m_data;
            if (null != data)
            {
                NativeDisplayData[] displayedData = data.DisplayedData;
                if ((null != displayedData) && (channel < displayedData.Length) && (null != displayedData[channel]))
                {
                    return false;
                }
            }
            return true;
        }

        // # /PROTECTED ///////////////////////////////////////////////////////////////////////////                 

        // # BaseControl Event Handlers ///////////////////////////////////////////////////////////                 

        protected override void OnPaint(object sender, PaintEventArgs e)
        {
            // Nothing is drawn while the display size is zero or the display is fixed. Otherwise
            // the composed display bitmap is copied to the screen.
            if (!DisplaySizeIsZero() && !DisplayIsFixed())
            {
                if (bmpDsp.Width == Width && bmpDsp.Height == Height)
                {
                    e.Graphics.DrawImageUnscaled(bmpDsp, 0, 0);
                }
                else
                {
                    // After a resize, and before the bitmaps are recreated, the old bitmap is
                    // stretched to the new client size.
                    e.Graphics.DrawImage(bmpDsp, 0, 0, Width, Height);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The bitmaps form stages. bmpGrid is copied into bmpPlot through mdcPlot, and data and
        /// curves are drawn on top, but only when a recalculation is requested. bmpPlot is then
        /// copied into bmpDsp through mdcDsp, and the overlays are drawn over it.
        /// </summary>
        protected override void RepaintTimer_Tick(object sender, EventArgs e)
        {
            if (m_needsRepaint)
            {
                // Missing bitmaps are created before any drawing touches them.
                if ((null == bmpGrid) || (null == bmpDsp) || (null == bmpPlot))
                {

                    CreateBitmaps();
                }

                try
                {
                    if (m_recreateBitmapsInRepaint)
                    {
                        CreateBitmaps();
                    }

                    if (m_recalculateDataInRepaint)
                    {
                        System.Drawing.Point sourcePoint = new System.Drawing.Point(0, 0);
                        mdcPlot.DrawImageUnscaled(bmpGrid, sourcePoint);
                        UpdatePlot_Data(mdcPlot, (uint)Width, (uint)Height);
                        UpdatePlot_Curves(mdcPlot, (uint)Width, (uint)Height);
                    }
                    // Cursors, highlight, shapes and legend are redrawn on every repaint. When the
                    // data has not changed, the cached bmpPlot is reused, which avoids drawing the
                    // data again.
                    System.Drawing.Point plotOrigin = new System.Drawing.Point(0, 0);
                    mdcDsp.DrawImageUnscaled(bmpPlot, plotOrigin);
                    UpdatePlot_Cursors(mdcDsp, (uint)Width, (uint)Height);
                    UpdatePlot_HighLight(mdcDsp, (uint)Width, (uint)Height);
                    UpdatePlot_Shapes(mdcDsp, (uint)Width, (uint)Height);
                    UpdatePlot_Legend(mdcDsp, (uint)Width, (uint)Height);
                    // The flags are cleared and the timer stopped only after every step succeeds.
                    // If an exception is thrown, the flags stay set and the timer stays enabled,
                    // so the next tick tries again.
                    m_recalculateDataInRepaint = false;
                    m_recreateBitmapsInRepaint = false;
                    m_needsRepaint = false;
                    m_repaintTimer.Enabled = false;
                    m_updateMonitor.Tick();
                    // This queues OnPaint, which shows the newly composed bmpDsp.
                    Invalidate();
                }
                catch (System.Exception exception)
                {
                    System.Diagnostics.Debug.WriteLine("An unhandled exception happened in LinePlotControl.RepaintTimer_Tick, exception was: " + exception);
                }
                GC.KeepAlive(this);
            }
        }

        protected override void OnDragShape(MouseEventArgs e)
        {
            // Only objects that implement IMovableShape can be dragged. Any other object under the
            // mouse is ignored here.
            IMovableShape movableShape = m_currentlyDraggedObject as IMovableShape;
            if (null != movableShape)
            {
                m_userEventHandler.MoveShape(e, movableShape);
                if (m_toolTipIsShowing)
                {
                    HideTooltip();
                }
                UpdateDisplay(true);
            }
        }

        protected override bool TestCursorPositionAgainstMovableObjects(MouseEventArgs e)
        {
            //Check previously registered objects first. If this registration was not successful, then go ahead
            
          if (base.TestCursorPositionAgainstMovableObjects(e)) 
          {
              return true;
          }

          //Check every object and every layer
          foreach (IMovableShape item in GetSymbolLayer().ListAll<IMovableShape>())
          {
              //Check every object and every layer
              if (item.IsUserMovable)
              {
                  // Before each user-movable item is hit-tested, it is limited to the full plot
                  // rectangle. This also happens for items the cursor misses.
                  double height = FullPlotMaxY - FullPlotMinY;
                  double width = FullPlotMaxX - FullPlotMinX;
                  RectangleD allowedRange = new RectangleD(FullPlotMinX, FullPlotMinY, width, height);
                  item.AllowedRange = allowedRange;
                  
                  // The hit area is the shape's active region grown by 5 pixels on each side. For
                  // Left 100 and Right 120, any X from 95 to 125 counts.
                  int clickThreshold = 5;
                  RectangleF shapesRectangle = item.ActiveRegion;

                  if ((e.X >= shapesRectangle.Left - clickThreshold) && (e.X <= shapesRectangle.Right + clickThreshold) && (e.Y >= shapesRectangle.Top - clickThreshold) && (e.Y <= shapesRectangle.Bottom + clickThreshold))
                  {
                      // Each drag direction picks its own cursor. A direction not listed leaves
                      // the current cursor unchanged.
                      if (item.AllowedMoveDirection == DragDirection.MoveAny)
                      {
                          Cursor = Drag2DCursor();
                      }
                      else if (item.AllowedMoveDirection == DragDirection.HorizontalMove)
                      {
                          Cursor = MoveLeftRight_MouseCursor();
                      }
                      else if (item.AllowedMoveDirection == DragDirection.VerticalMove)
                      {
                          Cursor = MoveUpDown_MouseCursor();
                      }
                      else if (item.AllowedMoveDirection == DragDirection.HorizontalResize)
                      {
                          Cursor = ResizeLeftRight_MouseCursor();
                      }
                      else if (item.AllowedMoveDirection == DragDirection.VerticalResize)
                      {
                          Cursor = ResizeUpDown_MouseCursor();
                      }

                      // The first matching item is recorded and the search stops, so where shapes
                      // overlap, the one listed first wins.
                      m_objectUnderCursor = item;

                      if (!string.IsNullOrWhiteSpace(item.Tooltip))
                      {
                          //We have a tool tip
                          ShowTooltip(item.Tooltip, e.X, e.Y);
                      }
                      GC.KeepAlive(this);
                      return true;
                  }
              } //end if (item.IsUserMovable)
          }

          GC.KeepAlive(this);
          return false;
        }

        /// <summary>
        /// This hit test uses each shape's ScreenCoordinates rather than its active region. It
        /// reports a hit only when the shape also has a non-blank tooltip, so a hit without a
        /// tooltip lets the search go on.
        /// </summary>
        protected override bool TestCursorPositionAgainstAllObjects(MouseEventArgs e)
        {
            foreach (IShape item in GetSymbolLayer().ListAll<IShape>())
            {
                int clickThreshold = 5;
                RectangleF shapesRectangle = item.ScreenCoordinates;

                if ((e.X >= shapesRectangle.Left - clickThreshold) && (e.X <= shapesRectangle.Right + clickThreshold) && (e.Y >= shapesRectangle.Top - clickThreshold) && (e.Y <= shapesRectangle.Bottom + clickThreshold))
                {
                    if (!string.IsNullOrWhiteSpace(item.Tooltip))
                    {
                        //We have a tool tip
                        ShowTooltip(item.Tooltip, e.X, e.Y);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Below 2001 pixels on the longer side, the configured line width is used as it is. Above
        /// that, it scales with the size. A 3000×1500 print with m_lineWidth 2 gives 3000×2/1000 =
        /// 6.
        /// </summary>
        private void UpdatePlot_Data(Graphics destination, uint plotWidth, uint plotHeight)
        {
            VerifyIsUIThread();
            ArrayData data = m_data;
            if (null != data && data.NumberOfChannels > 0)
            {
                uint measuredLineWidth;
                if (Math.Max(plotWidth, plotHeight) > 2000)
                {
                    uint lineWidth = m_lineWidth;
                    // This is unsigned integer division, so it rounds down. At 2001 pixels with
                    // width 1, it gives 2.
                    measuredLineWidth = Math.Max(plotWidth, plotHeight) * lineWidth / 1000;
                }
                else
                {
                    measuredLineWidth = m_lineWidth;
                }

                // The renderer receives the zoom ranges and size at every draw, so screen and
                // print output can use different sizes.
                m_dataRenderer.SetZoomRangeArray(m_properties.zoomRange);
                m_dataRenderer.SetDisplaySize(plotWidth, plotHeight);
                m_dataRenderer.Draw(destination, measuredLineWidth);
                
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the registered curves first, then any FunctionalShape items from the symbol layer.
        /// Both use the same size-based line width rule as UpdatePlot_Data.
        /// </summary>
        private void UpdatePlot_Curves(Graphics destination, UInt32 plotWidth, UInt32 plotHeight)
        {
            VerifyIsUIThread();
            if (m_curveRenderer.NumCurves > 0)
            {
                uint measuredLineWidth;
                if (Math.Max(plotWidth, plotHeight) > 2000)
                {
                    uint lineWidth = m_lineWidth;
                    measuredLineWidth = Math.Max(plotWidth, plotHeight) * lineWidth / 1000;
                }
                else
                {
                    measuredLineWidth = m_lineWidth;
                }

                m_curveRenderer.SetZoomRangeArray(m_properties.zoomRange);
                m_curveRenderer.SetDisplaySize(plotWidth, plotHeight);
                m_curveRenderer.Draw(destination, (int)measuredLineWidth);
                
            }

            IEnumerable<FunctionalShape> resultOfList = GetSymbolLayer().ListAll<FunctionalShape>();
           
            if (null != resultOfList)
            {
                uint measuredLineWidth;
                if (Math.Max(plotWidth, plotHeight) > 2000)
                {
                    uint lineWidth = m_lineWidth;
                    measuredLineWidth = Math.Max(plotWidth, plotHeight) * lineWidth / 1000;
                }
                else
                {
                    measuredLineWidth = m_lineWidth;
                }
                
                int measuredLineWidthAsInt = (int)measuredLineWidth;

                // Functional shapes use a separate renderer, so the zoom and size settings of the
                // registered curves stay as they are.
                CurveRenderer curveRenderer = new CurveRenderer();
                Pen pen = null;
                curveRenderer.SetZoomRangeArray(m_properties.zoomRange);
                curveRenderer.SetDisplaySize(plotWidth, plotHeight);

                foreach (var item in resultOfList)
                {
                    // A new pen is made only when an item's colour differs from the previous pen's
                    // colour. Runs of items with the same colour share one pen.
                    if (pen != null)
                    {
                        if (pen.Color != item.ForegroundColor)
                        {
                            pen = new Pen(item.ForegroundColor, measuredLineWidthAsInt);
                        }
                    }
                    else
                    {
                        pen = new Pen(item.ForegroundColor, measuredLineWidthAsInt);
                    }

                    
                    curveRenderer.Draw(destination, pen, item.Data, item.Axis);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The legend is registered with the symbol renderer whenever ShowLegend is set. It is
        /// drawn only when the display is not fixed and the legend is non-empty and enabled.
        /// </summary>
        private void UpdatePlot_Legend(Graphics destination, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            if (ShowLegend)
            {
                VerifyIsUIThread();
                Legend legend = GetLegend();
                m_symbolRenderer.RegisterLegend(legend);

                if (DisplayIsFixed() == false && legend.IsEmpty() == false && legend.Enabled)
                {
                    m_symbolRenderer.SetZoomRangeArray(m_properties.zoomRange);
                    Color backgroundColor = BackgroundColor;
                    m_symbolRenderer.BackgroundColor = backgroundColor;
                    m_symbolRenderer.SetDisplaySize(plotWidth, plotHeight);
                    // Automatic sizing is skipped while the user is resizing the legend, so the
                    // size being dragged is not overwritten.
                    if (legend.IsInResizeMode == false)
                    {
                        m_symbolRenderer.AutoSizeLegend(destination, plotWidth, plotHeight);
                    }

                    m_symbolRenderer.DrawLegend(destination, plotWidth, plotHeight, screenshotOptions);
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The repaint tick uses this overload, passing default screenshot options.
        /// </summary>
        private void UpdatePlot_Legend(Graphics destination, uint plotWidth, uint plotHeight)
        {
            ScreenShotOptions screenshotOptions = default(ScreenShotOptions);
            UpdatePlot_Legend(destination, plotWidth, plotHeight, screenshotOptions);
        }

        private void UpdatePlot_Shapes(Graphics destination, uint plotWidth, uint plotHeight)
        {
            VerifyIsUIThread();
            // Drawing is skipped when the display is fixed or the symbol layer holds no IShape.
            if (!DisplayIsFixed() && GetSymbolLayer().Count<IShape>() != 0)
            {
                m_symbolRenderer.SetZoomRangeArray(m_properties.zoomRange);
                System.Drawing.Color backgroundColor = BackgroundColor;
                m_symbolRenderer.BackgroundColor = backgroundColor;
                m_symbolRenderer.SetDisplaySize(plotWidth, plotHeight);
                m_symbolRenderer.DrawShapes(destination, GetSymbolLayer().GetAllShapes());
                GC.KeepAlive(this);
                return;
            }
           
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A change is detected when either the index or the channel/curve mode differs. Setting
        /// the same selection again notifies nothing.
        /// </summary>
        private void SetActiveChannel(UInt32 value, bool useCurve)
        {
            if ((value != m_activeChannel) || (useCurve != m_activeIsFunction))
            {
                m_activeChannel = value;
                m_activeIsFunction = useCurve;
                // Each enabled vertical bar is notified by index after the active trace changes.
                for (int i = 0; i < VerticalBars.Count(); i++)
                {
                    if (VerticalBars[i].Enabled)
                    {
                        NotifyVBarValueChange(i);
                    }
                }
            }
        }


        private void RegisterDataWith_ExtentsCalculator()
        {
            // The cast relies on CreateExtentsCalculator having stored an ExtentsCalculator.
            // Unlike creation, this also passes the curves, so curve extents are included.
            ExtentsCalculator calculator = (ExtentsCalculator)m_extentsCalculator;

            calculator.SetData(m_data);
            calculator.SetCurves(m_curveData);
            calculator.SetPlotProperties(m_properties);
            GC.KeepAlive(this);
            return;
        }


        // # Member variables /////////////////////////////////////////////////////////////////////////                 

        private DataRenderer m_dataRenderer;
        /// <summary>
        /// Holds the same m_curveData instance that the extents calculator receives.
        /// </summary>
        private CurveRenderer m_curveRenderer;
        /// <summary>
        /// Draws shapes and the legend, and is disposed together with the control.
        /// </summary>
        private SymbolRenderer m_symbolRenderer;

        /// <summary>
        /// The meaning of this index depends on m_activeIsFunction. When that flag is false, it
        /// selects a data channel; when true, it selects a curve.
        /// </summary>
        private uint m_activeChannel;
        private bool m_activeIsFunction;

        private IntervalTimer m_updateMonitor;
        /// <summary>
        /// This is shared by reference with m_curveRenderer and the extents calculator, so
        /// registering new curves here reaches both.
        /// </summary>
        private CurveData m_curveData;
        /// <summary>
        /// Shared with the data renderer and the extents calculator. It is null after Dispose,
        /// which the null-checking readers allow for.
        /// </summary>
        private ArrayData m_data;

        // # /Member variables ////////////////////////////////////////////////////////////////////////                 
    }
}
