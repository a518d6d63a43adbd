using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LinePlot
{

    /// <summary>gui control for displaying x-y values</summary>
    public abstract class GeneralLinePlot : System.Windows.Forms.UserControl, IDataDisplay
    {
        /// <summary>constructor</summary>
        public GeneralLinePlot()
        {
            // This is assigned before the try because the field is readonly and the mouse and
            // timer handlers use it without a null check.
            m_autoScroll = new AutoScroll();
            try
            {
                m_debug_IdOfUIThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                // All painting goes through OnPaint into an off-screen buffer. This suppresses
                // background erase and flicker while traces update.
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
                // Both flags start raised, so the first repaint builds the bitmaps and computes
                // the data range.
                m_recalculateDataInRepaint = true;
                m_recreateBitmapsInRepaint = true;

                //normally I should put this in "InitializeComponent", but I cant.
                VerticalBars = new VerticalBarCollection();
                VerticalBars.Color = Color.Lime;
                VerticalBars.BarPositionChange += NotifyVBarValueChange;
                HorizontalBars = new HorizontalBarCollection();
                HorizontalBars.Color = Color.OrangeRed;
                HorizontalBars.BarPositionChange += NotifyHBarValueChange;

                // The control itself stands for "the graph background" as the object under the
                // cursor. A press on it starts a graph drag.
                m_objectUnderCursor = this;
                m_currentlyDraggedObject = null;

                m_properties = new PlotProperties();
                m_properties.Width = this.Width;
                m_properties.Height = this.Height;

                // A zero width or height makes the Bitmap constructor throw an ArgumentException.
                // That lands in the catch below.
                bmpDsp = new Bitmap(this.Width, this.Height);
                mdcDsp = Graphics.FromImage(bmpDsp);

                m_isFixed = false;
                m_symbolLayer = new SymbolLayer();

                BackgroundColor = Color.Black;
                m_gridColor = Color.DarkCyan;

                m_movableMarkerRenderer = new MovableMarkerRenderer();
                m_movableMarkerRenderer.RegisterBars(VerticalBars, HorizontalBars);

                m_highLightedRegion = new HighLightedRegion();
                // By default the control takes the focus when the mouse enters, so the wheel zooms
                // it without a click.
                m_isFocusStealing = true;
                m_toolTipIsShowing = false;
                m_tooltipText = String.Empty;

                //create the user event handler
                m_userEventHandler = new UserEventHandler(this);
                m_userEventHandler.SetPlotProperties(m_properties);
                m_userEventHandler.IsDataDisplayed(false);
                // The constructor does not assign m_extentsCalculator, so the handler receives
                // whatever the field holds at this point.
                m_userEventHandler.SetExtentCalculator(m_extentsCalculator);
                m_userEventHandler.OnHorizontalAxisChanged += OnUserEventHandlerChangedHorizontal;
                m_userEventHandler.OnVerticalAxisChanged += OnUserEventHandlerChangedVertical;
                m_userEventHandler.OnBothAxisChanged += OnUserEventHandlerChangedBothAxes;

                m_needsRepaint = true;
                m_repaintTimer = new Timer();
                // 40 ms gives about 25 ticks per second. Each tick goes to the derived
                // RepaintTimer_Tick.
                m_repaintTimer.Interval = 40; // 25 frames per second
                m_repaintTimer.Tick += RepaintTimer_Tick;
                m_repaintTimer.Enabled = true;

                //no need to tell everyone that we're done - since the constructor is still running
                //and no one could possibly be registered yet. However - the order of construction could
                //make it so that extents are calculated before this constructor is done.
                GC.KeepAlive(this);
            }
            catch
            {
                // If construction fails, the base control is disposed so its resources are
                // released, and the original exception is rethrown unchanged.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>call when you're finished with the GL_graph instance</summary>
        private void InternalDispose()
        {
            // Each field is set to null after disposal, so a second Dispose call skips it.
            if (components != null)
            {
                components.Dispose();
                components = null;
            }
            if (m_repaintTimer != null)
            {
                m_repaintTimer.Dispose();
                m_repaintTimer = null;
            }
            if (m_tooltip != null)
            {
                m_toolTipIsShowing = false;
                m_tooltip.Dispose();
                m_tooltip = null;
            }

            //dispose of the graphics canvases
            if (mdcDsp != null)
            {
                mdcDsp.Dispose();
                mdcDsp = null;
            }
            if (mdcGrid != null)
            {
                mdcGrid.Dispose();
                mdcGrid = null;
            }
            if (mdcPlot != null)
            {
                mdcPlot.Dispose();
                mdcPlot = null;
            }

            //dispose of the bitmaps
            if (bmpDsp != null)
            {
                bmpDsp.Dispose();
                bmpDsp = null;
            }
            if (bmpGrid != null)
            {
                bmpGrid.Dispose();
                bmpGrid = null;
            }
            if (bmpPlot != null)
            {
                bmpPlot.Dispose();
                bmpPlot = null;
            }

            if (null != m_legend)
            {
                // An open legend edit is ended so its text box does not outlive the plot.
                m_legend.StopEditMode();
            }

            GC.KeepAlive(this);
        }

        /// <summary>override of the Control.dispose method</summary>
        /// <param name="disposing">true if this function should clean up managed resources</param>        
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On the finalizer path, other managed objects may already be finalized. Only the base
            // cleanup runs, and the bitmaps and legend are not touched.
            if (!disposing)
            {
                base.Dispose(false);
                return; //this can exit without GC.KeepAlive(this) because we're disposing.
            }

            try
            {
                InternalDispose();
            }
            finally
            {
                // The base dispose runs even if releasing bitmaps or stopping legend edit throws.
                base.Dispose(true);
            }
        }

        /// <summary>get the left position of the vertical axis, in userdefined units</summary>
        /// <returns>value indicating the axis minimum</returns>
        public virtual double MinX()
        {
            return (m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN]);
        }

        /// <summary>get the right position of the vertical axis, in userdefined units</summary>
        /// <returns>value indicating the axis maximum</returns>
        public virtual double MaxX()
        {
            return (m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX]);
        }

        /// <summary>get the lower position of the horizontal axis, in userdefined units</summary>
        /// <param name="axis">selects the primary or secondary vertival axis</param>
        /// <returns>value indicating the axis minimum</returns>
        public virtual double MinY(uint axis)
        {
            // The axis number is used directly as the row of the range array, next to the X_AXIS
            // row.
            return (m_properties.zoomRange[(int)axis, (int)AxisConstants.AXIS_MIN]);
        }

        /// <summary>get the upper position of the horizontal axis, in userdefined units</summary>
        /// <param name="axis">selects the primary or secondary vertival axis</param>
        /// <returns>value indicating the axis maximum</returns>
        public virtual double MaxY(uint axis)
        {
            return (m_properties.zoomRange[(int)axis, (int)AxisConstants.AXIS_MAX]);
        }

        /// <summary>manually sets the left axis</summary>
        /// <param name="min">lower range of the left axis</param>
        /// <param name="max">upper range of the left axis</param>
        /// <param name="bUpdate">if true, the new value is immediately applied. Otherwise, it will be applied during the next repaint.</param>
        public virtual void SetLeftAxis(double min, double max, bool bUpdate)
        {
            // With bUpdate false, the range is only stored. Nothing is redrawn until something
            // else triggers a repaint.
            m_properties.SetLeftAxis(min, max);
            if (bUpdate)
            {
                UpdateDisplay(true);
            }
        }

        /// <summary>manually sets the right axis</summary>
        /// <param name="min">lower range of the right axis</param>
        /// <param name="max">upper range of the right axis</param>
        /// <param name="bUpdate">if true, the new value is immediately applied. Otherwise, it will be applied during the next repaint.</param>
        public virtual void SetRightAxis(double min, double max, bool bUpdate)
        {
            m_properties.SetRightAxis(min, max);
            //update all the secondary axis values
            UpdateSecondaryValuesOfLevelMarkers();
            // Only the right axis maps level markers to secondary values. The left and bottom
            // setters leave those values alone.
            if (bUpdate)
            {
                UpdateDisplay(true);
            }
        }

        /// <summary>manually sets the bottom axis</summary>
        /// <param name="min">lower range of the bottom axis</param>
        /// <param name="max">upper range of the bottom axis</param>
        /// <param name="bUpdate">if true, the new value is immediately applied. Otherwise, it will be applied during the next repaint.</param>
        public virtual void SetBottomAxis(double min, double max, bool bUpdate)
        {
            m_properties.SetBottomAxis(min, max);
            if (bUpdate)
            {
                UpdateDisplay(true);
            }
        }

        /// <summary>the user must now that it is time to get a new legend label. it will only
        /// work if the channels are already registered. So, make sure you call this function once at the beginning.</summary>
        /// <param name="info">DisplayedLegendInfo</param>
        public void RegisterLegendLabels(ICollection<DisplayedLegendInfo> info)
        {
            GetLegend().RegisterData(info);
            GC.KeepAlive(this);
        }

        /// <summary>changes all extent settings of the graph</summary>
        /// <param name="leftMin">lower left axis range</param>
        /// <param name="leftMax">upper left axis range</param>
        /// <param name="rightMin">lower right axis range</param>
        /// <param name="rightMax">upper right axis range</param>
        /// <param name="bottomMin">lower bottom axis range</param>
        /// <param name="bottomMax">upper bottom axis range</param>
        /// <param name="update">if true, the settings are applied immediately</param>
        public void SetExtents(double leftMin, double leftMax, double rightMin, double rightMax, double bottomMin, double bottomMax, bool update)
        {
            m_properties.SetExtents(leftMin, leftMax, rightMin, rightMax, bottomMin, bottomMax);
            //update all the secondary axis values
            UpdateSecondaryValuesOfLevelMarkers();
            if (update)
            {
                UpdateDisplay(true);
            }
        }

        /// <summary>requests a screen update</summary>
        /// <param name="recalculateDataRange">if true, the extents are recalculated from, for example, the maximum and minimum 
        /// arrays</param>
        public void UpdateDisplay(bool recalculateDataRange)
        {
            // Both early returns also drop the recalculation request. Unfreezing with Fixed =
            // false calls UpdateDisplay(true) again to make up for it.
            if (DisplaySizeIsZero())
            {
                return; //no point in updating if the control is hidden
            }
            if (DisplayIsFixed())
            {
                return; //no point in updating if the graph is fixed.
            }

            // A false argument only leaves the flag as it is. An earlier pending recalculation is
            // not cancelled.
            if (recalculateDataRange)
            {
                m_recalculateDataInRepaint = true;
            }

            TriggerRepaint();
        }

        /// <summary>sometimes wait handles waiting for the wrong time. This function will
        /// be executed immediately in the GUI thread (if called from a different thread), and thus allows you to ensure that
        /// the image has been drawn when the function returns.</summary>
        public void ForceUpdate()
        {
            // InvokeRequired is true only on threads other than the one that owns the control's
            // handle. Those threads take the Invoke path.
            if (this.InvokeRequired)
            {
                try
                {
                    // Invoke waits until the call has run. The call re-enters ForceUpdate on the
                    // UI thread.
                    this.Invoke(new System.Windows.Forms.MethodInvoker(ForceUpdate));
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }

            // This reuses the resize path, which also rebuilds the bitmaps and recalculates the
            // range.
            OnResize(this, new EventArgs());
        }

        /// <summary>Zoom the horizontal axis by a given factor around the center of the displayed region</summary>
        /// <param name="factor">amount to zoom</param>
        public void Zoom_X(float factor)
        {
            m_userEventHandler.Zoom_X(factor);
            GC.KeepAlive(this);
        }

        /// <summary>informs the listeners that a vertical bar has changed its position</summary>
        /// <param name="barIdx">index of the bar</param>
        public void NotifyVBarValueChange(int barIdx)
        {
            // The channel value lookup needs displayed data, so listeners get no notification
            // before data arrives.
            if (NoDataDisplayed())
            {
                return;
            }

            double position = VerticalBars[barIdx].Value;
            double channelValue = GetActiveChannelValueAt(position);
            if (null != VerticalBarChanged)
            {
                // Vertical bars report the bar position and the channel value there. The last
                // argument is always 0.0.
                VerticalBarChanged(barIdx, position, channelValue, 0.0);
            }
            GC.KeepAlive(this);
        }

        /// <summary>informs the listeners that a horizontal bar has changed its position</summary>
        /// <param name="barIdx">index of the bar</param>
        public void NotifyHBarValueChange(int barIdx)
        {
            // The secondary value is the level on the right axis that matches this bar. It is kept
            // current by UpdateSecondaryValuesOfLevelMarkers.
            HorizontalBar hBar = HorizontalBars[barIdx] as HorizontalBar;
            double secondaryValue = hBar.SecondaryValue;
            if (null != HorizontalBarChanged)
            {
                // Horizontal bars report 0.0 in the position slot, then the primary and secondary
                // levels.
                HorizontalBarChanged(barIdx, 0.0, hBar.Value, secondaryValue);
            }
            GC.KeepAlive(this);
        }

        /// <summary>autoscale vertical axes</summary>
        protected void AutoScaleVertical()
        {
            // Autoscaling reuses the right-button handler, called with null event arguments.
            m_userEventHandler.OnMouseButtonDown_Right(null);
            GC.KeepAlive(this);
        }

        /// <summary>set the number of lines on the x- and y-axes</summary>
        /// <param name="ptgrid"> Point (x,y) where x is the number of horizontal divisions, and y is the number of vertical ones.</param> 
        protected void SetGridDensity(Point ptgrid)
        {            
            m_properties.SetGridDensity(ptgrid);
            // Before CreateBitmaps has run there is no grid canvas. CreateBitmaps then draws the
            // grid with the new density.
            if(mdcGrid != null)
            {
                DrawGrid(mdcGrid, BackgroundColor, m_gridColor, bmpGrid.Width, bmpGrid.Height);
                UpdateDisplay(true); // redraw
            }
        }

        /// <summary>designer generated function: creates the components and registers the event handlers</summary>
        protected void InitializeComponent()
        {
            System.ComponentModel.Container container = new System.ComponentModel.Container();
            components = container;
            timerScroll = new System.Windows.Forms.Timer(container);
            m_tooltip = new System.Windows.Forms.ToolTip();
            this.SuspendLayout();

            timerScroll.Interval = 50;
            timerScroll.Tick += scrollGraphTimer_TickEvent;

            // 
            // LinePlotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "LinePlotControl";
            this.Size = new System.Drawing.Size(639, 371);
            this.Resize += new System.EventHandler(this.OnResize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnWheelEvent);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this.DoubleClick += new System.EventHandler(this.OnMouseDoubleClick);
            this.LostFocus += new System.EventHandler(this.OnLostFocus);
            this.BackColorChanged += new System.EventHandler(this.LinePlotControl_BackColorChanged);
            this.ResumeLayout(false);

        }

        /// <summary>updates the plot with the highlighted regions</summary>
        protected void UpdatePlot_HighLight(Graphics destination, uint plotWidth, uint plotHeight)
        {
            // Nothing is drawn unless the region is switched on.
            if (false == m_highLightedRegion.IsOn())
            {
                GC.KeepAlive(this);
                return;
            }
            VerifyIsUIThread();

            // Alpha 128 of black dims the trace under the shaded area to about half its brightness
            // instead of hiding it.
            using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(128, Color.Black)))
            {
                float height = (float)plotHeight;
                float width = (float)plotWidth;
                if (m_highLightedRegion.ShowStart)
                {
                    // The offset from the left edge of the zoom range is scaled to pixels. For
                    // example, a zoom minimum of 100, a start of 150 and m_scaleX of 2 give 100
                    // pixels, and everything left of that is shaded. A start left of the zoom
                    // window gives a negative width, and nothing is filled.
                    double ptStart = m_highLightedRegion.Start - m_properties.zoomRange[(int)AxisConstants.X_AXIS,(int)AxisConstants.AXIS_MIN];
                    float pFirst = (float)(m_properties.m_scaleX * ptStart);
                    // The fill goes into the display canvas mdcDsp, not into the destination
                    // argument.
                    mdcDsp.FillRectangle(solidBrush, 0.0f, 0.0f, pFirst, height);

                }
                if (m_highLightedRegion.ShowStop)
                {
                    double ptStop = m_highLightedRegion.Stop - m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN];
                    float pLast = (float)(m_properties.m_scaleX * ptStop);
                    // width is passed as the rectangle width, so the fill runs from pLast to the
                    // right edge or past it. Drawing outside the bitmap is clipped.
                    mdcDsp.FillRectangle(solidBrush, pLast, 0.0f, width, height);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>updates the plot with any movable markers (lines)</summary>
        protected void UpdatePlot_Cursors(Graphics destination, uint plotWidth, uint plotHeight)
        {
            if (DisplayIsFixed()) return;
            if (NoDataDisplayed()) return;

            m_movableMarkerRenderer.SetZoomRangeArray(m_properties.zoomRange);
            m_movableMarkerRenderer.SetDisplaySize(plotWidth, plotHeight);

            Color backgroundColor = BackgroundColor;
            m_movableMarkerRenderer.BackgroundColor = backgroundColor;
            m_movableMarkerRenderer.Draw(destination);

            GC.KeepAlive(this);
        }

        /// <summary>event that responds to each resize</summary>
        /// <param name="sender">source of event - ignored</param>
        /// <param name="e">ignored</param>
        protected virtual void OnResize(object sender, EventArgs e)
        {
            // Resize can be raised while the control is still being set up, before m_properties is
            // assigned.
            if (null != m_properties)
            {
                m_properties.Width = this.Width;
                m_properties.Height = this.Height;

                // A hidden or zero-sized control keeps its old bitmaps, because new ones of size
                // zero cannot be created.
                if (false == DisplaySizeIsZero())
                {
                    ResizeComponents();
                    m_recreateBitmapsInRepaint = true;
                    m_recalculateDataInRepaint = true;
                    TriggerRepaint();
                }
            }
        }

        /// <summary>respond to scroll wheel action</summary>
        /// <param name="sender">source of event - ignored</param>
        /// <param name="e">the mouse event arguments (determine wheel delta)</param>
        protected virtual void OnWheelEvent(object sender, MouseEventArgs e)
        {
            // Only Control on its own selects the right axis. Control together with Shift uses the
            // left axis.
            Byte activeAxisIsRightAxis = (Byte)((ModifierKeys == Keys.Control) ? 1 : 0);
            m_userEventHandler.WheelEvent(e, activeAxisIsRightAxis != 0);
            GC.KeepAlive(this);
        }


        /// <summary>responds to the mouse down action</summary>
        /// <param name="sender">source of event - ignored</param>
        /// <param name="e">the mouse event information</param>
        protected virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                Legend leg = m_legend;
                // A press on a legend corner starts a resize. OnMouseMove resizes while
                // IsInResizeMode is set, and OnMouseUp clears it.
                if ((null != leg) && leg.IsCursorInCorner)
                {
                    m_legend.IsInResizeMode = true;
                }
                else if (m_currentlyDraggedObject == this)
                {
                    m_currentlyDraggedObject = null;
                    Cursor = DefaultMouseCursor();
                    timerScroll.Enabled = false;

                    GC.KeepAlive(this);
                }
                else
                {
                    // A new press stops any running auto-scroll, so the graph does not keep moving
                    // under the grab.
                    timerScroll.Enabled = false;
                    m_userEventHandler.OnMouseButtonDown_Left(e);

                    object graphObject = m_objectUnderCursor;
                    // The object found by the last hover test becomes the drag target. A press
                    // without a prior MouseMove drags whatever was found last.
                    m_currentlyDraggedObject = graphObject;

                    if (null != (m_objectUnderCursor as VerticalBar))
                    {
                        this.Cursor = MoveLeftRight_MouseCursor();
                    }
                    else if (null != (m_objectUnderCursor as HorizontalBar))
                    {
                        this.Cursor = MoveUpDown_MouseCursor();
                    }
                }
            }
            else if (MouseButtons.Right == e.Button)
            {
                AutoScaleVertical();
            }
        }

        /// <summary>event handler for mouse action</summary>
        /// <param name="sender">object that triggered the event (ignored)</param>
        /// <param name="e">mouse event arguments</param>
        protected virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                // Releasing always ends the drag, even when no data is displayed.
                m_currentlyDraggedObject = null;
                this.Cursor = DefaultMouseCursor();

                if (false == NoDataDisplayed())
                {
                    // AutoScroll decides from the last horizontal drag distance whether the
                    // release was a flick. The x scale converts the pixel distance to axis units
                    // for the timer steps.
                    if (m_autoScroll.DoStartScroll(m_userEventHandler.GetDragDistance_X()))
                    {
                        m_autoScroll.SetXScale(m_properties.m_scaleX);
                        timerScroll.Enabled = true;
                    }
                    else
                    {
                        timerScroll.Enabled = false;
                    }

                    Legend leg = m_legend;
                    if ((null != leg) && (leg.IsInResizeMode))
                    {
                        m_legend.IsInResizeMode = false;
                        // The legend's new size affects the layout, so the range is recalculated.
                        UpdateDisplay(true);
                    }
                }
            }
        }

        /// <summary>event handler for mouse action</summary>
        /// <param name="sender">object that triggered the event (ignored)</param>
        /// <param name="e">mouse event arguments</param>
        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            // This is a re-entrancy guard. The drag handlers call Application.DoEvents, which can
            // dispatch another MouseMove while this one is still running. The nested call returns
            // here at once and does not start a second drag step.
            if (false != m_isGraphMoving) return;

            m_isGraphMoving = true;

            object graphObject = m_currentlyDraggedObject;
            Legend leg = m_legend;
            if ((null != leg) && (leg.IsInResizeMode))
            {
                // Only corner locations resize. Any other location in resize mode only triggers
                // the redraw.
                if (m_legend.CurrentCursorLocation == Legend.CursorLocation.BottomRightCorner)
                {
                    m_userEventHandler.ResizeLegend_BottomRight(e, m_legend);
                }
                else if (m_legend.CurrentCursorLocation == Legend.CursorLocation.TopLeftCorner)
                {
                    m_userEventHandler.ResizeLegend_TopLeft(e, m_legend);
                }
                else if (m_legend.CurrentCursorLocation == Legend.CursorLocation.TopRightCorner)
                {
                    m_userEventHandler.ResizeLegend_TopRight(e, m_legend);
                }
                else if (m_legend.CurrentCursorLocation == Legend.CursorLocation.BottomLeftCorner)
                {
                    m_userEventHandler.ResizeLegend_BottomLeft(e, m_legend);
                }
                UpdateDisplay(true);

            }
            else if (null != graphObject)
            {
                // The branch is chosen from m_objectUnderCursor, which still holds this control
                // only when the press did not land on the legend or a bar. graphObject then equals
                // the same object.
                if (m_objectUnderCursor == this)
                {
                    OnDragGraph(e);
                }
                else if ((null != leg) && (graphObject == leg))
                {
                    OnDragLegend(e);
                }
                else if (null != (graphObject as IBar))
                {
                    OnDragBar(e, (graphObject as IBar));
                }
                else
                {
                    OnDragShape(e);
                }
                // The flag is cleared before the early return. Without this, every later move
                // would be ignored.
                m_isGraphMoving = false;
                return;
            }
            else
            {
                //test the mouse location against the location of a bar. You have to do this before testing whether
                //the cursor is inside of the plot, since the bars are drawn slightly outside of the plot area.
                //whether it's inside or not, we'll make arrows appear to show location changes.
                bool foundBar = TestCursorPositionAgainstMovableObjects(e);
                if (false == foundBar)
                {
                    //reset to defautl cursor if we're not on top of a bar.
                    if (this.Cursor != DefaultMouseCursor())
                    {
                        this.Cursor = DefaultMouseCursor();
                    }

                    //test the cursor position against everything else (so that people can set tooltip messages)
                    bool didSomething = TestCursorPositionAgainstAllObjects(e);
                    // Without a hit from a derived class, a stale tooltip is hidden.
                    if (false == didSomething)
                    {
                        HideTooltip();
                    }
                }
            }
            m_isGraphMoving = false;
        }

        /// <summary>event indicating the mouse has entered the display</summary>
        /// <param name="sender">object that triggered the event</param>
        /// <param name="e">event variables</param>
        protected virtual void OnMouseEnter(object sender, EventArgs e)
        {
            if (m_isFocusStealing)
            {
                this.Focus();
            }
        }

        /// <summary>event indicating a mouse double-click on the display</summary>
        /// <param name="sender">object that triggered the event</param>
        /// <param name="e">event variables</param>
        protected virtual void OnMouseDoubleClick(object sender, EventArgs e)
        {
            if (null == m_legend)
            {
                return;
            }

            //get the mouse location
            MouseEventArgs mMouse = (MouseEventArgs)e;
            Legend.CursorLocation cLoc = m_legend.GetCursorLocation((uint)mMouse.X,
                                                                  (uint)mMouse.Y,
                                                                  (uint)this.Width,
                                                                  (uint)this.Height);

            //if the mouse double-clicked on the edit box's text window...
            if ((CanEditLegend) && (mMouse.Button == MouseButtons.Left) &&
                ((uint)cLoc != (uint)Legend.CursorLocation.Outside))
            {
                //start edit mode.
                m_legend.ToggleEdit((uint)mMouse.X, (uint)mMouse.Y, (uint)this.Width, (uint)this.Height);

                UpdateDisplay(true);
            }
        }

        /// <summary>event indicates the mouse has left the display</summary>
        /// <param name="sender">object that triggered the event</param>
        /// <param name="e">event variables</param>
        protected virtual void OnLostFocus(object sender, EventArgs e)
        {
            HideTooltip();
        }

        /// <summary>inform the user that legend values have been updated</summary>
        protected void OnLegendSaveEvent()
        {
            Legend leg = m_legend;
            if (null != leg)
            {
                // The trace index and the label text are both read from the same legend instance.
                if (null != LegendUpdatedEvent)
                {
                    LegendUpdatedEvent(leg.LastEditedTraceIndex, leg.LastEditedLabelText);
                }
                UpdateDisplay(true);
            }
        }

        /// <summary>Legend has cancelled edit mode.</summary>
        protected void OnLegendCancelEvent()
        {
            UpdateDisplay(true);
        }

        /// <summary>Legend has changed sizes</summary>
        /// <param name="legendFontSizeInPoints">new legend font size in points</param>
        protected void OnLegendResizedEvent(double legendFontSizeInPoints)
        {
            if (null != LegendResizedEvent)
            {
                LegendResizedEvent(legendFontSizeInPoints);
            }
            GC.KeepAlive(this);
        }

        /// <summary>Scroll the graph according to the dragging movement</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        protected void scrollGraphTimer_TickEvent(object sender, EventArgs e)
        {
            // An increment of exactly zero means there is nothing left to scroll, so the timer
            // stops itself.
            if (m_autoScroll.ScrollIncrement() == 0)
            {
                timerScroll.Enabled = false;
                GC.KeepAlive(this);
                return;
            }

            // Min and max get the same increment, so the visible width is unchanged. A negative
            // increment moves the view towards smaller x values.
            double zrMinX = m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN]
                          + m_autoScroll.ScrollIncrement();
            m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN] = zrMinX;

            double zrMaxX = m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX]
                          + m_autoScroll.ScrollIncrement();
            m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX] = zrMaxX;

            // Auto-scroll can carry the view past the left end of the full data range. The window
            // is then shifted right by the overshoot so its width stays the same. For example,
            // with a full range of 0..100 and a view of -5..15, delta is 5, so the view becomes
            // 0..20. Scrolling then stops at the edge.
            if (m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN]
                < m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN])
            {
                double delta = m_properties.fullPlotRange[(int)AxisConstants.X_AXIS,
                                                          (int)AxisConstants.AXIS_MIN]
                             - m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN];
                m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX]
                    = m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX] + delta;
                m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN]
                    = m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN];

                timerScroll.Enabled = false;
            }

            // This mirrors the left-edge check for the right end. With a full range of 0..100 and
            // a view of 90..110, the overshoot is 10 and the view becomes 80..100. Both checks run
            // on every tick, so a view wider than the full range is first pinned left and then
            // pinned right.
            if (m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX]
                > m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX])
            {
                double[,] zoomRange = m_properties.zoomRange;
                double zoomRange_MaxValue = m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX];
                double tempDelta__MaxValue = zoomRange_MaxValue
                    - m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX];
                double tempValue_MaxValue = zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN]
                    - tempDelta__MaxValue;
                m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN] = tempValue_MaxValue;

                m_properties.zoomRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX]
                    = m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX];

                timerScroll.Enabled = false;
            }

            UpdateDisplay(true);
            if (null != HorizontalDrag)
            {
                HorizontalDrag();
            }

            GC.KeepAlive(this);
        }


        /// <summary>dummy function</summary>
        /// <param name="e">mouse event</param>
        virtual protected void OnDragShape(MouseEventArgs e)
        {
        }

        /// <summary>We are dragging a bar. update the value according to the mouse's movement</summary>
        /// <param name="e">mouse event</param>
        protected void OnDragBar(MouseEventArgs e, IBar draggedBar)
        {
            // Moves outside the control bounds are ignored, so a bar cannot be dragged off the
            // plot.
            if ((null != draggedBar) && (false == IsOutsideOfPlotArea(e)))
            {
                // Any bar not vertical is treated as a horizontal bar.
                if (draggedBar.Direction == BarDirection.BAR_VERTICAL)
                {
                    VerticalBar vBar = draggedBar as VerticalBar;

                    m_userEventHandler.DragVBar(e, vBar);
                    // While a bar is dragged, the data range is not recalculated. Only the overlay
                    // needs redrawing.
                    UpdateDisplay(false);
                    NotifyVBarValueChange((int)vBar.Index);
                    // A locked partner moves with the dragged bar, so its listeners are notified
                    // as well.
                    if (VerticalBars[(int)vBar.Index].IsLocked())
                    {
                        //special case when vbar is locked to another one: we also need to update the locked one.
                        IBar lockedBar = vBar.LockedTo();
                        NotifyVBarValueChange((int)lockedBar.Index);
                    }
                }
                else
                {

                    HorizontalBar hBar = draggedBar as HorizontalBar;

                    m_userEventHandler.DragHBar(e, hBar);
                    UpdateDisplay(false);
                    if (null != HorizontalBarChanged)
                    {
                        double secondaryValue = hBar.SecondaryValue;
                        HorizontalBarChanged((int)(hBar.Index), 0.0, hBar.Value, secondaryValue);
                    }
                    if (hBar.IsLocked())
                    {
                        //special case when hbar is locked to another one: we also need to update the locked one.
                        if (null != HorizontalBarChanged)
                        {
                            HorizontalBar lockedBar = hBar.LockedTo() as HorizontalBar;
                            double secondaryValue = lockedBar.SecondaryValue;
                            HorizontalBarChanged((int)(lockedBar.Index), 0.0, lockedBar.Value, secondaryValue);

                        }
                    }
                }

                // don't understand ... But else the mouse events are stuck in the queue but are not processed. 
                // It's like they are missing the WM_ACTIVATE messages...the class is not in the front window
                Application.DoEvents();
                GC.KeepAlive(this);
            }
        }

        /// <summary>have the graph drag itself according to the mouse's movements</summary>
        /// <param name="e">mouse event object</param>
        protected void OnDragGraph(MouseEventArgs e)
        {
            bool needsUpdate = m_userEventHandler.DragGraph(e);
            if (needsUpdate)
            {
                // AutoScroll records the drag distance so the release can decide whether to keep
                // scrolling.
                m_autoScroll.OnDragGraph(m_userEventHandler.GetDragDistance_X());
                // Panning changes the right-axis range, so level markers get new secondary values.
                UpdateSecondaryValuesOfLevelMarkers();
            }
        }

        /// <summary>have the legend drag itself according to the mouse's movements</summary>
        /// <param name="e">mouse event object</param>
        protected void OnDragLegend(MouseEventArgs e)
        {
            Legend leg = m_legend;
            // The legend moves only while it is the object grabbed at press time.
            if ((null != leg) && (m_currentlyDraggedObject == leg))
            {
                m_userEventHandler.MoveLegend(e, leg);
                UpdateDisplay(false);
            }
        }

        /// <summary>Dummy function - does nothing. When overridden, this function tests
        /// a mouse event location against the rest of objects in the Spectrum display
        /// (like Inspectors, Legend, etc). It should return true if the position was found to be inside of any of those objects</summary>
        /// <param name="e">mouse arguments</param>
        /// <returns>true if a spectrum-related object was found at the location of the mouse</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        protected virtual bool TestCursorPositionAgainstAllObjects(MouseEventArgs e)
        {
            return false;
        }

        /// <summary>Test the cursor position against all movable objects. If found, then when the user clicks on the graph, it will
        /// trigger a corresponding movement.</summary>
        /// <param name="e">arguments from the mouse event</param>
        /// <returns>true if the mouse is on top of a movable object</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        protected virtual bool TestCursorPositionAgainstMovableObjects(MouseEventArgs e)
        {
            m_objectUnderCursor = this;

            // The legend is tested first, so a legend lying over a bar takes the press.
            Legend leg = m_legend;
            if ((null != leg) && leg.Enabled)
            {
                if (Legend.CursorLocation.Outside != leg.GetCursorLocation((uint)e.X, (uint)e.Y, (uint)this.Width, (uint)this.Height))
                {
                    // Top-left and bottom-right corners show the NW-SE resize cursor. Top-right
                    // and bottom-left show NE-SW. Inside the legend, the 2-D move cursor appears.
                    if ((leg.CurrentCursorLocation != Legend.CursorLocation.BottomRightCorner) &&
                        (leg.CurrentCursorLocation != Legend.CursorLocation.TopLeftCorner))
                    {
                        if ((leg.CurrentCursorLocation != Legend.CursorLocation.TopRightCorner) &&
                            (leg.CurrentCursorLocation != Legend.CursorLocation.BottomLeftCorner))
                        {
                            Cursor = Drag2DCursor();
                        }
                        else
                        {
                            Cursor = Cursors.SizeNESW;
                        }
                    }
                    else
                    {
                        Cursor = Cursors.SizeNWSE;
                    }


                    m_objectUnderCursor = m_legend;
                    return true;
                };
            }

            // A bar within 10 pixels of the cursor can be grabbed. Lines one pixel wide would
            // otherwise be hard to hit.
            const double resizeMargin = 10;
            // Vertical bars are tested before horizontal ones, so a vertical bar wins where two
            // bars cross.
            IBar bar = VerticalBars.GetClosestEnabledBar(e.X, resizeMargin);
            if (null != bar)
            {
                m_objectUnderCursor = bar;
                this.Cursor = MoveLeftRight_MouseCursor();
                return true;
            };
            bar = HorizontalBars.GetClosestEnabledBar(e.Y, resizeMargin);
            if (null != bar)
            {
                m_objectUnderCursor = bar;
                this.Cursor = MoveUpDown_MouseCursor();
                return true;
            };

            return false;
        }

        /// <summary>returns true if display is updated at a fixed rate independent of the data acquisition rate</summary>
        /// <returns>true if the display is fixed</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        virtual protected bool DisplayIsFixed()
        {
            return m_isFixed;
        }
             
        /// <summary>returns true if the picture has no width or height</summary>
        /// <returns>true if then image size is zero</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        protected virtual bool DisplaySizeIsZero()
        {
            // Negative sizes count as zero as well.
            bool sizeIsZeroFlag = !(Width > 0 && Height > 0);
            return sizeIsZeroFlag;
        }

        /// <summary>check if this bar exists</summary>
        /// <param name="bar">the index of the bar</param>
        /// <returns>true if 0 is less than or equal to bar is less than 2</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        protected bool IsLegalBarIndex(int bar)
        {
            // The cast to uint makes negative indices very large, so one comparison rejects them.
            // For example, -1 becomes 4294967295. Only 0 and 1 pass.
            return ((uint)bar < 2) ? true : false;
        }

        /// <summary>draws the grid</summary>
        /// <param name="bmp">graphics object to draw into</param>
        /// <param name="background">background color</param>
        /// <param name="grid">grid color</param>
        /// <param name="bmpWidth"> the actual width in pixels of the bitmap to be drawn</param>
        /// <param name="bmpHeight"> the actual height in pixels of the bitmap to be drawn</param>
        protected void DrawGrid(Graphics bmp, Color background, Color grid, int bmpWidth, int bmpHeight)
        {
            if (null != bmp)
            {
                VerifyIsUIThread();
                
                bmp.Clear(background);
                // The pen grows one pixel for every 2000 pixels of bitmap width, which keeps grid
                // lines visible on large print bitmaps. A width of 639 gives 1 pixel, and a width
                // of 4000 gives 3 pixels.
                using (Pen gridPen = new Pen(grid, (int)Math.Floor((double)bmpWidth / 2000) + 1))
                {
                    //draw dotted lines for the GRID
                    float[] dashValues = { 4, 2 };
                    gridPen.DashPattern = dashValues;

                    //x grid lines
                    for (int ndx = 1; ndx <= m_properties.m_GridDensity.X; ndx++)
                    {
                        //calculate the x location of the grid line
                        float x = (float)(ndx * bmpWidth) / (m_properties.m_GridDensity.X + 1);
                        bmp.DrawLine(gridPen, x, 0, x, bmpHeight);
                    }
                    //y grid lines
                    for (int ndx = 1; ndx <= m_properties.m_GridDensity.Y; ndx++)
                    {
                        //calculate the y location of the grid line
                        float y = (float)(ndx * bmpHeight) / (m_properties.m_GridDensity.Y + 1);
                        bmp.DrawLine(gridPen, 0, y, bmpWidth, y);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>show the tooltip only if it isnt already on the same spot</summary>
        /// <param name="text">the new text of the tooltip</param>
        /// <param name="x">x location to draw</param>
        /// <param name="y">y location to draw</param>
        protected void ShowTooltip(string text, int x, int y)
        {
            // The tooltip is shown again only for new text. Repeating Show on every mouse move
            // would make it flicker or jump.
            if (!m_toolTipIsShowing || !m_tooltipText.Equals(text))
            {
                m_toolTipIsShowing = true;
                m_tooltip.Show(text, this, x, y);
                m_tooltipText = text;
            }
        }

        /// <summary>hide the tooltip</summary>
        protected void HideTooltip()
        {
            if (m_toolTipIsShowing)
            {
                m_toolTipIsShowing = false;
                m_tooltip.Hide(this);
                m_tooltipText = string.Empty;
            }
        }

        /// <summary>responds to the UserEventHandler event of the horizontal axis changing</summary>
        protected void OnUserEventHandlerChangedHorizontal()
        {
            UpdateDisplay(true);
            if (null != HorizontalDrag)
            {
                HorizontalDrag();
            }
            // DoEvents processes pending messages, paints and input included, before returning.
            // Handlers of this control can run again inside this call.
            System.Windows.Forms.Application.DoEvents();
            GC.KeepAlive(this);
        }

        /// <summary>responds to the UserEventHandler event of the vertical axis changing</summary>
        protected void OnUserEventHandlerChangedVertical()
        {
            UpdateDisplay(true);
            if (null != VerticalChanged)
            {
                VerticalChanged();
            }
            System.Windows.Forms.Application.DoEvents();
            GC.KeepAlive(this);
        }

        /// <summary>responds to the UserEventHandler event of both the horizontal and vertical axes changing</summary>
        protected void OnUserEventHandlerChangedBothAxes()
        {
            UpdateDisplay(true);
            if (null != HorizontalDrag)
            {
                HorizontalDrag();
            }
            if (null != VerticalChanged)
            {
                VerticalChanged();
            }
            System.Windows.Forms.Application.DoEvents();
            GC.KeepAlive(this);
        }


        /// <summary>responds to a change of the background color - does nothing</summary>
        /// <param name="sender">source of the request - ignored</param>
        /// <param name="e">event arguments - ignored</param>
        protected void LinePlotControl_BackColorChanged(object sender, EventArgs e)
        {
        }

        /// <summary>test if mouse position is outside the plotting area</summary>
        /// <param name="e">mouse event</param>
        /// <returns>true if the mouse is outside the plot control</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        protected bool IsOutsideOfPlotArea(MouseEventArgs e)
        {
            int val;
            // The bounds are inclusive, so X equal to Width still counts as inside.
            if (e.X >= 0 && e.X <= this.Width && e.Y >= 0 && e.Y <= this.Height)
            {
                val = 0;
            }
            else
            {
                val = 1;
            }
            return val != 0;
        }

        /// <summary>returns the ascii cursor type for the Default cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor DefaultMouseCursor()
        {
            Cursor returnVar = Cursors.Default;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the 2-D move cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor Drag2DCursor()
        {
            Cursor returnVar = Cursors.NoMove2D;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the 2-D resize cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor Resize2D_MouseCursor()
        {
            Cursor returnVar =  Cursors.SizeNWSE;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the up/down resize cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor ResizeUpDown_MouseCursor()
        {
            Cursor returnVar =  Cursors.SizeNS;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the left/right resize cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor ResizeLeftRight_MouseCursor()
        {
            Cursor returnVar = Cursors.SizeWE;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the left/right move cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor MoveLeftRight_MouseCursor()
        {
            Cursor returnVar =  Cursors.NoMoveHoriz;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>returns the ascii cursor type for the up/down move cursor</summary>
        /// <returns>cursor object</returns>
        protected Cursor MoveUpDown_MouseCursor()
        {
            Cursor returnVar =  Cursors.NoMoveVert;
            GC.KeepAlive(this);
            return returnVar;
        }

        /// <summary>updates the secondary axis values of all level markers</summary>
        protected void UpdateSecondaryValuesOfLevelMarkers()
        {
            HorizontalBars.UpdateSecondaryValue(m_properties.zoomRange);

            GC.KeepAlive(this);
        }

        /// <summary>create the bitmaps with the current width/height</summary>
        protected void CreateBitmaps()
        {
            // This uses this.Width and this.Height. A zero size makes the Bitmap constructor
            // throw, which is why callers check DisplaySizeIsZero first.
            VerifyIsUIThread();
            // Create a new bitmap for display and assign a new graphics canvas to it
            Graphics tempDsp = mdcDsp;
            Bitmap tempBmpDsp = bmpDsp;
            // Each new bitmap and canvas is created before the old ones are disposed. If an
            // allocation throws, the fields still refer to live objects. The new format is
            // premultiplied ARGB, unlike the plain Bitmap made in the constructor.
            bmpDsp = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppPArgb);
            mdcDsp = Graphics.FromImage(bmpDsp);
            if (null != tempBmpDsp)
            {
                tempBmpDsp.Dispose();
            }
            if (null != tempDsp)
            {
                tempDsp.Dispose();
            }

            // Create a new bitmap for grid display and assign a new graphics canvas to it              
            Graphics mdcGridTemp = mdcGrid;
            Bitmap BmpGridTemp = bmpGrid;
            bmpGrid = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppPArgb);
            mdcGrid = Graphics.FromImage(bmpGrid);
            if (null != BmpGridTemp)
            {
                BmpGridTemp.Dispose();
            }
            if (null != mdcGridTemp)
            {
                mdcGridTemp.Dispose();
            }

            // Create a new bitmap for plotting and assign a new graphics canvas to it
            Bitmap tempBmpPlot = bmpPlot;
            Graphics tempMdcPlot = mdcPlot;
            bmpPlot = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppPArgb);
            mdcPlot = Graphics.FromImage(bmpPlot);
            if (null != tempBmpPlot)
            {
                tempBmpPlot.Dispose();
            }

            if (null != tempMdcPlot)
            {
                tempMdcPlot.Dispose();
            }

            // Clear the background and draw grid
            DrawGrid(mdcGrid, BackgroundColor, m_gridColor, bmpGrid.Width, bmpGrid.Height);
            Point tempGrid = new Point(0, 0);
            mdcDsp.DrawImageUnscaled(bmpGrid, tempGrid);

            GC.KeepAlive(this);
        }

        /// <summary>constructs the legend object if it doesnt already exist</summary>
        /// <returns>the legend object</returns>
        protected Legend GetLegend()
        {
            if (null == m_legend)
            {
                CreateLegend();
            }

            return m_legend;
        }

        /// <summary>hook for checking that the caller runs in the UI thread; currently does nothing</summary>
        protected void VerifyIsUIThread()
        {
        }

        /// <summary>creates the legend</summary>
        private void CreateLegend()
        {
            m_legend = new Legend();
            {
                Legend legend = m_legend;
                LegendSave d = OnLegendSaveEvent;
                // Delegate.Combine appends to any handlers the legend already holds instead of
                // replacing them.
                LegendSave legendSaveEvent =  (LegendSave) Delegate.Combine(legend.LegendSaveEvent,  d);
                m_legend.LegendSaveEvent = legendSaveEvent;
            }
            {
                Legend legend = m_legend;
                LegendCancel d = OnLegendCancelEvent;
                LegendCancel legendCancelEvent =  (LegendCancel) Delegate.Combine(legend.LegendCancelEvent,  d);
                m_legend.LegendCancelEvent = legendCancelEvent;
            }
            {
                Legend legend = m_legend;
                LegendResized d = OnLegendResizedEvent;
                LegendResized legendResizedEvent =  (LegendResized) Delegate.Combine(legend.LegendResizedEvent,  d);
                m_legend.LegendResizedEvent = legendResizedEvent;
            }
            // The stored size applies only to a legend created after RestoreLegendFontSize. An
            // existing legend keeps its font.
            m_legend.RestoreLegendFontSizePoints(m_storedLegendFontSizeInPoints);
            Color background = BackgroundColor;
            m_legend.BackgroundColor = background;
            Legend tLegend = m_legend;
            // The legend's edit box is hosted as a child control of the plot, so it can appear
            // over the graph.
            this.Controls.Add(tLegend.EditTextBox);
            GC.KeepAlive(this);
        }

        #region Properties

        /// <summary>the closest left extent of the  x-axis</summary>
        public virtual double FullPlotMinX
        {
            get
            {
                return m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN];
            }
            set
            {
                m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MIN] = value;
            }
        }

        /// <summary>the closest right extent of the  x-axis</summary>
        public virtual double FullPlotMaxX
        {
            get
            {
                return m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX];
            }
            set
            {
                m_properties.fullPlotRange[(int)AxisConstants.X_AXIS, (int)AxisConstants.AXIS_MAX] = value;
            }
        }

        /// <summary>the closest left extent of the primary y-axis</summary>
        public virtual double FullPlotMinY
        {
            get
            {
                return get_FullPlotMinY(VerticalAxis.Primary);
            }
            set
            {
                set_FullPlotMinY(VerticalAxis.Primary, value);
            }
        }

        /// <summary>the closest left extent of the selected y-axis</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <returns>getter: the desired minimum value</returns>
        public double get_FullPlotMinY(VerticalAxis   axis)
        {
            return m_properties.fullPlotRange[(int)axis, (int)AxisConstants.AXIS_MIN];
        }

        /// <summary>the closest left extent of the selected y-axis</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <param name="Value">setter: the desired minimum value</param>
        public void set_FullPlotMinY(VerticalAxis axis, double Value)
        {
            m_properties.fullPlotRange[(int)axis, (int)AxisConstants.AXIS_MIN] = Value;
        }

        /// <summary>the closest right extent of the selected y-axis</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <returns>getter: the desired maximum value</returns>
        public double get_FullPlotMaxY(VerticalAxis axis)
        {
            return m_properties.fullPlotRange[(int)axis, (int)AxisConstants.AXIS_MAX];
        }

        /// <summary>the closest right extent of the primary y-axis</summary>
        public virtual double FullPlotMaxY
        {
            get
            {
                return get_FullPlotMaxY(VerticalAxis.Primary);
            }
            set
            {
                set_FullPlotMaxY(VerticalAxis.Primary, value);
            }
        }

        /// <summary>the closest right extent of the selected y-axis</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <param name="Value">setter: the desired maximum value</param>
        public void set_FullPlotMaxY(VerticalAxis axis, double Value)
        {
            m_properties.fullPlotRange[(int)axis, (int)AxisConstants.AXIS_MAX] = Value;
        }

        /// <summary>get the top margin setting</summary>
        /// <returns>getter: amount of extra plotting space on top</returns>
        public double TopMarginSpace
        {
            get
            {
                return m_properties.marginSpaceY[(int)AxisConstants.AXIS_MAX];
            }
            set
            {
                m_properties.marginSpaceY[(int)AxisConstants.AXIS_MAX] = value;
            }
        }

        /// <summary>get the bottom margin setting</summary>
        /// <returns> amount of extra plotting space on the bottom</returns>
        public double BottomMarginSpace
        {
            get
            {
                return m_properties.marginSpaceY[(int)AxisConstants.AXIS_MIN];

            }
            set
            {
                m_properties.marginSpaceY[(int)AxisConstants.AXIS_MIN] = value;
            }
        }

        /// <summary>controls whether all data must be shown as crosses, not lines</summary>
        public bool ShowDataCrosses
        {
            get
            {
                return m_properties.ShowDataCrosses;
            }
            set
            {
                m_properties.ShowDataCrosses = value;
            }
        }

        /// <summary>show persistence - time stamps of older data readings</summary>
        public bool EnablePersistence
        {
            get
            {
                return m_properties.FadeOutEnabled;
            }
            set
            {
                m_properties.FadeOutEnabled = value;
                // Turning persistence off also clears the stored history, so re-enabling starts
                // empty.
                if (!value) //if it's disabled
                {
                    ClearHistory();
                }
            }
        }

        /// <summary>adjust primary y-axis so that it is always on an integer value</summary>
        public bool IntegerDivision
        {
            get
            {
                return m_properties.IntegerDivisionY;
            }
            set
            {
                m_properties.IntegerDivisionY = value;
            }
        }

        /// <summary>adjust the axes so that the number of divisions is always 10</summary>
        public bool BooleanDivision
        {
            get
            {
                return m_properties.BooleanDivisionY;
            }
            set
            {
                m_properties.BooleanDivisionY = value;
            }
        }

        /// <summary>speed of the persistence fade-out</summary>
        public uint DisplayPersistenceSpeed
        {
            get
            {
                // A negative stored speed becomes a large uint. For example, -1 reads back as
                // 4294967295.
                return (uint)m_properties.FadeOutSpeed;
            }
            set
            {
                // Values above 32767 wrap when cast to short. For example, 40000 is stored as
                // -25536.
                m_properties.FadeOutSpeed = (short)value;
            }
        }


        /// <summary>GridDensity is the number of lines shown on the x- and y-axes</summary>
        [Category("Layout"), Description("GridDensity is the number of lines shown on the x- and y-axes")]
        public virtual Point GridDensity
        {
            // gets the number of lines wanted on the x and y axis

            get
            {
                return m_properties.m_GridDensity;
            }
            // sets the number of lines wanted in the x and y axis

            set
            {
                // The density is applied at once, and the grid bitmap is redrawn if it exists.
                SetGridDensity(value);
            }
        }

        /// <summary>tests whether the scope image can be zoomed or not</summary>
        [Category("Properties"), Description("True if the graph can be zoomed by the user")]
        public bool Zoomable
        {
            get
            {
                bool retval =  m_properties.Zoomable;
                GC.KeepAlive(this);
                return retval;
            }
            set
            {
                m_properties.Zoomable = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>tests whether the x-axis can be zoomed or not</summary>
        [Category("Properties"), Description("True if the x-axis can be zoomed by the user")]
        public bool Zoomable_X
        {
            get
            {
                bool retval =  m_properties.Zoomable_X;
                GC.KeepAlive(this);
                return retval;
            }
            set
            {
                m_properties.Zoomable_X = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>tests whether the y-axis can be zoomed or not</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <returns>getter: true if the axis can be zoomed by the user</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        public bool get_Zoomable_Y(VerticalAxis axis)
        {
            // The PlotProperties indexer holds the zoomable flag of each vertical axis.
            bool retval =  m_properties[axis];
            GC.KeepAlive(this);
            return retval;
        }

        /// <summary>tests whether the y-axis can be zoomed or not</summary>
        /// <param name="axis">the primary or secondary vertival axis</param>
        /// <param name="Value">setter: true if the axis can be zoomed by the user</param>
        public void set_Zoomable_Y(VerticalAxis axis, bool Value)
        {
            m_properties[axis] = Value;
            GC.KeepAlive(this);
        }

        /// <summary>Flag sets whether clicks onto the diagram take the focus away from other diagrams.</summary>
        [Category("Properties"), Description("True if the graph should steal the focus.")]
        public bool FocusStealing
        {
            get
            {
                return m_isFocusStealing;
            }
            set
            {
                m_isFocusStealing = value;
            }
        }

        /// <summary>turns the highlight region on or off</summary>
        [Category("Properties"), Description("True if we should show a Highlight Region. All areas outside of the Highlight region are grayed out.")]
        public bool ShowHighLightedRegion
        {
            get
            {
                bool retVal = m_highLightedRegion.IsOn();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                // One switch controls both sides. ShowStart and ShowStop cannot be set separately
                // through this property.
                m_highLightedRegion.ShowStart = value;
                m_highLightedRegion.ShowStop = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>Start of the Highlighted region</summary>
        [Category("Properties"), Description("Start of the Highlight Region")]
        public double HighLightRegionStart
        {
            get
            {
                double retVal = m_highLightedRegion.Start;
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                m_highLightedRegion.Start = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>Stop of the Highlighted region</summary>
        [Category("Properties"), Description("Stop of the Highlight Region")]
        public double HighLightRegionStop
        {
            get
            {
                double retVal = m_highLightedRegion.Stop;
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                m_highLightedRegion.Stop = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>Background Color</summary>
        [Category("Properties"), Description("Background Color")]
        public Color BackgroundColor
        {
            get
            {                
                return m_properties.BackgroundColor;
            }
            set
            {
                m_properties.BackgroundColor = value;
                // The legend keeps its own copy of the background color, so it is updated here as
                // well.
                Legend leg = m_legend;
                if (null != leg)
                {
                    leg.BackgroundColor = value;
                }
            }
        }

        /// <summary>grid color</summary>
        [Category("Properties"), Description("Grid Color")]
        public Color GridColor
        {
            get
            {
                return m_gridColor;
            }
            set
            {
                // The new color is only stored. The grid bitmap keeps the old color until it is
                // redrawn.
                m_gridColor = value;
            }
        }

        /// <summary>color of the vertical bar (only the first one shown)</summary>
        [Category("Properties"), Description("Color of the vertical bars")]
        public Color VBarColor
        {
            get
            {
                Color retVal = VerticalBars.Color;
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                VerticalBars.Color = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>color of the horizontal bar (only the first one shown)</summary>
        [Category("Properties"), Description("Color of the horizontal bars")]
        public Color HBarColor
        {
            get
            {
                Color retVal = HorizontalBars.Color;
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                HorizontalBars.Color = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>width to draw the data</summary>
        [Category("Properties"), Description("Plot line width")]
        public int LineWidth
        {
            get
            {
                return (int)m_lineWidth;
            }
            set
            {
                // The width is never below 1 pixel. Both 0 and -5 become 1.
                m_lineWidth = (uint)Math.Max(value, 1);
                GC.KeepAlive(this);
            }
        }

        /// <summary>freezes the display</summary>
        [Category("Properties"), Description("Fixed")]
        public bool Fixed
        {
            get
            {
                return m_isFixed;
            }

            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                m_isFixed = value;
                // Unfreezing requests a full recalculation. Freezing only stops UpdateDisplay from
                // triggering repaints.
                if (false == value)
                {
                    UpdateDisplay(true);
                }
            }
        }

        /// <summary>The minimum value for the y-axis, independent of the maximum and minimum of the plotted data.
        /// If you would like to have a constant minimum len on the y-axis, while data is displayed adaptively, you 
        /// can use this attribute to achieve that. Note- in order for this to take effect, you must specify a single
        /// integer value. you cannot update a "range" of values. So, call it first for the minimum value and then for
        /// the maximum value. Setting a maximum of -1 means the maximum should not be overridden. The same goes with minimum.</summary>
        /// <param name="axis">selects the desired axis (left side or right side)</param>
        /// <returns>getter: the current left-hand or right hand y-axis minimum</returns>
        [System.Runtime.CompilerServices.IndexerName("DefaultMinY")]
        [Category("Properties"), Description("Default minimum y value")]
        public double this[VerticalAxis axis]
        {
            // IndexerName gives the indexer the name DefaultMinY for languages that call it by
            // name.
            get
            {
                double retVal = m_properties.GetDefaultMinY(axis);
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                m_properties.SetDefaultMinY(axis, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>get the legend font size in for output</summary>
        public double LegendFontSizeInPoints
        {
            get
            {
                Legend leg;
                // Without a legend this reports 1 rather than the stored size.
                double retVal = 1;
                leg = m_legend;
                if (null != leg)
                {
                    retVal = leg.LegendFont.SizeInPoints;
                }

                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>set the legend font size in points for output</summary>
        public void RestoreLegendFontSize(double legendFontSizeInPoints)
        {
            m_storedLegendFontSizeInPoints = (float)legendFontSizeInPoints;
        }

        /// <summary>true if the legend is shown</summary>
        public bool ShowLegend
        {
            get
            {
                if (null == m_legend)
                {
                    return false;
                }
                return m_legend.Enabled;
            }

            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                // Enabling creates the legend on first use. Disabling never creates one.
                if (value)
                {
                    if (null == m_legend)
                    {
                        CreateLegend();
                    }
                    m_legend.Enabled = true;
                }
                else if (null != m_legend)
                {
                    m_legend.Enabled = false;
                }
            }
        }

        /// <summary>allows the user to edit the legend by double-clicking</summary>
        public bool CanEditLegend
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_bCanEditLegend;
            }

            set
            {
                m_bCanEditLegend = value;
            }
        }
        #endregion

        #region ISymbolLayer Members

        /// <summary>get the symbol browsing object</summary>
        /// <returns>the ISymbolLayer object</returns>
        public ISymbolLayer GetSymbolLayer()
        {
            return m_symbolLayer;
        }

        #endregion

        /// <summary>is this the UI thread?</summary>
        public static bool IsUiThread
        {
            get
            {
                // The check depends on the application naming its UI thread "MainGUI". Unnamed
                // threads always report false.
                return ("MainGUI" == System.Threading.Thread.CurrentThread.Name);
            }
        }

        /// <summary>clears the graph</summary>
        /// <param name="keepDisplayRange">true if the current display range should be kept</param>
        public abstract void ClearGraph([MarshalAs(UnmanagedType.U1)] bool keepDisplayRange);
        /// <summary>clears the persistence history</summary>
        public abstract void ClearHistory();
        /// <summary>draws the display into the given graphics object</summary>
        public abstract void PrintDisplay(Graphics g, int width, int height, RalleLin.ScreenShotOptions screenshotOptions);
        /// <summary>returns the value of the active channel at the given position</summary>
        public abstract double GetActiveChannelValueAt(double position);
        abstract protected void ResizeComponents();
        abstract protected void RepaintTimer_Tick(object sender, EventArgs e);
        abstract protected void OnPaint(object sender, PaintEventArgs e);

        /// <summary>returns true if the histogram has no data yet</summary>
        /// <returns>true if no data is displayed</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        abstract protected bool NoDataDisplayed();
        [return:MarshalAs(UnmanagedType.U1)]
        abstract protected bool NoXAxisData();
        abstract protected void CreateExtentsCalculator();
        abstract protected void TriggerRepaint();

        #region Designer Members

        /// <summary>designer components</summary>
        protected System.ComponentModel.IContainer components;
        /// <summary>timer that triggers the repaints</summary>
        protected System.Windows.Forms.Timer m_repaintTimer;
        /// <summary>is a repaint needed?</summary>
        protected bool m_needsRepaint;

        /// <summary>bitmap for display</summary>
        protected Bitmap bmpDsp;
        /// <summary>bitmap for plot</summary>
        protected Bitmap bmpPlot;
        /// <summary>bitmap for the grid</summary>
        protected Bitmap bmpGrid;
        /// <summary>graphic for the display bitmap</summary>
        protected Graphics mdcDsp;
        /// <summary>graphic for the plot bitmap</summary>
        protected Graphics mdcPlot;
        /// <summary>graphic for the grid bitmap</summary>
        protected Graphics mdcGrid;
        /// <summary>the object under the mouse cursor</summary>
        protected object m_objectUnderCursor;
        /// <summary>the object the user is currently dragging</summary>
        protected object m_currentlyDraggedObject;
        /// <summary>automatic scrolling after dragging the graph</summary>
        protected readonly AutoScroll m_autoScroll;
        /// <summary>true to avoid some user action during processing</summary>
        protected bool m_isGraphMoving;
        /// <summary>timer for scrolling</summary>
        protected Timer timerScroll;
        /// <summary>the display properties</summary>
        protected PlotProperties m_properties;
        /// <summary>user events object</summary>
        protected UserEventHandler m_userEventHandler;
        /// <summary>extents calculation object</summary>
        protected IExtentsCalculator m_extentsCalculator;
        /// <summary>tooltip object for the display window</summary>
        protected ToolTip m_tooltip;
        /// <summary>true if a tip is currently being displayed</summary>
        protected bool m_toolTipIsShowing;
        /// <summary>the current text being displayed in a tip</summary>
        protected string m_tooltipText;
        /// <summary>true if the display has been frozen</summary>
        protected bool m_isFixed;
        /// <summary>tells whether we should grab the focus when the mouse enters the scope</summary>
        protected bool m_isFocusStealing;
        /// <summary>grid color</summary>
        protected Color m_gridColor;
        /// <summary>the line width</summary>
        protected uint m_lineWidth;

        /// <summary>toggles whether to update the display range of data</summary>
        protected bool m_recalculateDataInRepaint;
        /// <summary>toggles recreating the bitmaps</summary>
        protected bool m_recreateBitmapsInRepaint;
        /// <summary>a legend object</summary>
        private Legend m_legend;

        /// <summary>multi-purpose symbol window (find symbols, rename, etc.)</summary>
        private ISymbolLayer m_symbolLayer;
        /// <summary>renders the movable markers</summary>
        private MovableMarkerRenderer m_movableMarkerRenderer;
        /// <summary>shows certain regions as shaded or not shaded</summary>
        private HighLightedRegion m_highLightedRegion;

        #endregion

        #region Event Delegates

        /// <summary>triggered whenever the user is zooming or panning the graph horizontally</summary>
        [Category("Action")]
        public HorizontalDragHandler HorizontalDrag;
        /// <summary>triggered whenever the user is zooming or panning the graph vertically</summary>
        [Category("Action")]
        public VerticalChangedHandler VerticalChanged;
        /// <summary>a delegate for when the vertical line marker has been altered</summary>
        [Category("Action")]
        public BarDragHandler VerticalBarChanged;
        /// <summary>a delegate for when the left axis" line marker has been moved</summary>
        [Category("Action")]
        public BarDragHandler HorizontalBarChanged;
        /// <summary>when a legend label has changed</summary>
        [Category("Action")]
        public LegendUpdated LegendUpdatedEvent;
        /// <summary>when a legend size has changed</summary>
        [Category("Action")]
        public LegendIsResized LegendResizedEvent;
        /// <summary>trace legend can be edited by double clicking o it</summary>
        private bool m_bCanEditLegend;
        /// <summary>the legend font size in points for output</summary>
        protected float m_storedLegendFontSizeInPoints;

        #endregion

        /// <summary>vertical bar collection</summary>
        public VerticalBarCollection VerticalBars;
        /// <summary>horizontal bar (level marker) collection</summary>
        public HorizontalBarCollection HorizontalBars;
        /// <summary> for identifying the UI thread</summary>
        private int m_debug_IdOfUIThread;
    }
}
