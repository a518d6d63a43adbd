/*
 * A WinForms plot control that shows a calibration working set as dots with an interpolated curve
 * drawn through them, and lets the user select, drag, add, delete, fix and restore points.
 * RegisterWorkSet keeps the caller's WorkSet for editing and also builds a second WorkSet from it,
 * reset to original values, which is drawn as a reference curve. Drawing is deferred:
 * TriggerRepaint only sets a flag and enables a timer, the timer tick renders into off-screen
 * bitmaps, and OnPaint copies the finished bitmap to the screen. The mouse handlers convert
 * between pixels and data values with ScaleX/ScaleY/OffsetX/OffsetY, which only UpdatePlot_Data
 * sets, so hit-testing and dragging use the mapping from the most recent render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LinePlot;
using RalleLin;

namespace FTSCalibrationAssistant
{
    public class CalibrationGraph : GeneralLinePlot
    {
        /// <summary>
        /// Raised after the interpolation is recomputed, and after a point is fixed, released or
        /// restored.
        /// </summary>
        public event UserChangedWorkingSet OnUserChangedWorkingSet;
        /// <summary>
        /// Raised after a left or middle click, and after a point is added or deleted.
        /// </summary>
        public event UserChangedWorkingSet OnUserActiveWorkingSetPoint;
    
        /// <summary>
        /// The caller's own set, passed to RegisterWorkSet: drags, additions and deletions change
        /// it in place.
        /// </summary>
        public WorkSet m_workSet;
    	/// <summary>
    	/// Reference set built from the registered set and reset to its original values, drawn in
    	/// black when m_showOriginalData is set.
    	/// </summary>
    	protected WorkSet m_originalData;
    	/// <summary>
    	/// Non-null only from a mouse down on a non-fixed point until the next mouse up or menu
    	/// edit; OnMouseMove drags only this point.
    	/// </summary>
    	protected WorkSetPoint m_curDraggedPoint;
    
    	/// <summary>
    	/// The mapping is pixel = value * Scale + Offset, and its inverse is value = (pixel -
    	/// Offset) / Scale; see UpdateScalingFactors for a worked example.
    	/// </summary>
    	protected double ScaleX;
    	protected double ScaleY;
    	protected double OffsetX;
    	protected double OffsetY;
    
    	// display options
    	protected bool m_showOriginalData;
    	protected bool m_showDerivative;
    
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem autoScaleGraphToolStripMenuItem;
        private ToolStripMenuItem addPointToolStripMenuItem;
        private ToolStripMenuItem deletePointToolStripMenuItem;
        private ToolStripMenuItem fixPointToolStripMenuItem;
        private ToolStripMenuItem restorePointToolStripMenuItem;
    
        // some helping flags
        private bool m_isShowingTooltip = false;
        // our tooltip
        private ToolTip m_tooltip;
    
        public CalibrationGraph()
        {
            // UserPaint and AllPaintingInWmPaint make OnPaint do all of the drawing, and
            // DoubleBuffer keeps the bitmap copy from flickering.
            SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
    
            // show the original data, but no derivative
            m_showOriginalData = true;
            m_showDerivative = false;
    
            m_curDraggedPoint = null;
    
            InitializeComponent();
    
            // Replaces the extents calculator with a CalibrationExtentsCalculator, which
            // RegisterWorkSet later casts m_extentsCalculator to.
            CreateExtentsCalculator();
        }
    
        public bool ShowOriginalData
        {
            get
            {
                return m_showOriginalData;
            }
    		set
    		{
    			// ForceUpdate runs right after the flag is stored, so the next render draws or
    			// skips the reference curve.
    			m_showOriginalData = value;				
    				
    			// force update
    			ForceUpdate();
    		}
        }
    
        public bool ShowDerivative
        {
    		get
            {
                return m_showDerivative;
            }
    		set
    		{
    			m_showDerivative = value;
    			ForceUpdate();
    		}
        }
    
        
    
    
    
    
    
    
    
    	/// <summary>
    	/// Point positions must be followed by this call before a repaint, so that the drawn curve
    	/// passes through the current points; during a drag it runs and raises the event on every
    	/// mouse move.
    	/// </summary>
    	public void UpdateInterpolation() 
    	{		
    		// update interpolation
    		m_workSet.UpdateInterpolation();
    		
    		if(null != OnUserChangedWorkingSet)
    			OnUserChangedWorkingSet();
    	}
    
    	/// <summary>
    	/// Skips the repaint while the control has no visible size.
    	/// </summary>
    	public void UpdateDisplay()	
    	{
            // display is shown
            if( !DisplaySizeIsZero() )
            {
                TriggerRepaint();
            }
        }
        
        /// <summary>
        /// Overridden with an empty body, so the registered work set stays displayed.
        /// </summary>
        public override void ClearGraph(bool keepDisplayRange)
        {
            // do nothing
        }
    	public virtual void ClearData()
        {
    		// do nothing
        }
         
        public override void ClearHistory()
        {
            // do nothing
        }
             
    	/// <summary>
    	/// Order matters here: the working set must be stored before the interpolation and the
    	/// extents are computed from it, and the zoom ranges are set to the full plot range only
    	/// after the extents calls.
    	/// </summary>
    	public void RegisterWorkSet( WorkSet DataPtr )
    	{		
    		// ResetWorkSetToOriginal is called on the WorkSet newly built from DataPtr, never on
    		// DataPtr itself.
    		WorkSet tmp = new WorkSet(DataPtr);
    		m_originalData = tmp;
    		m_originalData.ResetWorkSetToOriginal();
    		
    		m_workSet = DataPtr;
    		
    		UpdateInterpolation();
    
    		// calculate extets
    		((CalibrationExtentsCalculator)m_extentsCalculator).SetData( m_workSet );
    		m_extentsCalculator.GetFullHorizontalExtent();
    		m_extentsCalculator.GetFullVerticalExtent();
    		
    		
    		// All three zoom ranges (bottom, left and right) are set to fullPlotRange, so a newly
    		// registered set is shown unzoomed.
    		m_userEventHandler.IsDataDisplayed( true );
    
    		m_properties.SetBottomZoomRange( m_properties.fullPlotRange );
    		m_properties.SetLeftZoomRange( m_properties.fullPlotRange );
    		m_properties.SetRightZoomRange( m_properties.fullPlotRange );
    		
    		TriggerRepaint();
    	}
         
    	public override void PrintDisplay( Graphics g, int width, int height, ScreenShotOptions screenshotOptions)
    	{
            // do nothing
    	}
    
    
    	/// <summary>
    	/// Returns 0 for every position.
    	/// </summary>
    	public override double GetActiveChannelValueAt( double position )
        {
            return 0f;
        }
    
        private void ReleaseResources()
        {
        }
    #region other methods    
        /// create an new extents calculator
        protected override void CreateExtentsCalculator()
        {
            // The new calculator is linked both to the plot properties and to the user event
            // handler before it is used.
            CalibrationExtentsCalculator tmpCalc = new CalibrationExtentsCalculator();
            
            m_extentsCalculator = tmpCalc;
            tmpCalc.SetPlotProperties( m_properties );
            m_userEventHandler.SetExtentCalculator( m_extentsCalculator );
        }
    
        protected override void ResizeComponents()
        {
            // this plot is not resized 
        }
        
        /// trigger repainting of the graph
        protected override void TriggerRepaint()
        {
            // Calls are coalesced: many calls before the next tick produce a single render. If
            // there is no timer, nothing is scheduled.
            if( null != m_repaintTimer )
            {
                m_needsRepaint = true;
                m_repaintTimer.Enabled = true;
            }
        }
    
        /// paint the event as described by e
        protected override void OnPaint(object sender, PaintEventArgs e)
        {
            // only paint if display is in use
            if( !DisplaySizeIsZero() && !DisplayIsFixed() )
            {
                // write data on Screen
                System.Drawing.Bitmap dspCopy = bmpDsp;
                Point pnt = new Point(0, 0);
                // Copies the finished bmpDsp unscaled at the origin; nothing is drawn while the
                // display has zero size or is fixed.
                e.Graphics.DrawImageUnscaled( dspCopy, pnt );
            }
        }
    
        /// recalculate the pixel data if necessary, so we do not need to do it twice
        protected override void RepaintTimer_Tick(object sender, EventArgs e)
        {
            // do we need repaint?
            if( m_needsRepaint )
            {
                // create Bitmaps if required
                if( bmpGrid == null || bmpDsp == null || bmpPlot == null )
                {
                    // The bitmaps are created when any of them is missing, and created again
                    // whenever a recreation was requested.
                    CreateBitmaps();
                }
                // recreate bitmaps as a precaution
                if( m_recreateBitmapsInRepaint )
                {
                    CreateBitmaps();
                }
                
                // copy grid to plot
                mdcPlot.DrawImageUnscaled( bmpGrid, new Point(0,0) );
    
                // Recalculate Data
                Graphics g_plot = mdcPlot;
    
                // The data is drawn over the grid that was just copied into the plot bitmap, sized
                // to the control's current width and height.
                UpdatePlot_Data( g_plot, (uint)this.Width, (uint)Height);
    
                // copy graph to display
                Point displayPoint = new Point(0, 0);
                
                // copy temporary data on plot
                mdcDsp.DrawImageUnscaled( bmpPlot, displayPoint );
    
                // success
                m_recalculateDataInRepaint = false;
                // Clearing the flags and stopping the timer means nothing more is rendered until
                // the next TriggerRepaint; Invalidate then lets OnPaint show the new bmpDsp.
                m_recreateBitmapsInRepaint = false;
                m_needsRepaint = false;
                m_repaintTimer.Enabled = (false);
               
                this.Invalidate();
            }
        }
    
        protected override bool NoDataDisplayed()	
        {
        	// An empty set counts as no data. m_workSet is read here, so RegisterWorkSet must have
        	// been called first.
        	return ( m_workSet.PointNum == 0 );
        }
    
    	protected override bool NoXAxisData()	
        {
        	return ( m_workSet.PointNum == 0 );
        }
    #endregion    
        
        #region windows generated code
    ///<summary>
    /// this function initializes the components
    ///</summary>
    protected virtual void InitializeComponent() 
    {
    	base.InitializeComponent();
        this.components = new System.ComponentModel.Container();
        this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.autoScaleGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.addPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deletePointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.fixPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.restorePointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.m_tooltip = new System.Windows.Forms.ToolTip(this.components);
        this.contextMenuStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // contextMenuStrip
        // 
        this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoScaleGraphToolStripMenuItem,
            this.addPointToolStripMenuItem,
            this.deletePointToolStripMenuItem,
            this.fixPointToolStripMenuItem,
            this.restorePointToolStripMenuItem});
        this.contextMenuStrip.Name = "contextMenuStrip";
        this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
        this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
        // 
        // autoScaleGraphToolStripMenuItem
        // 
        this.autoScaleGraphToolStripMenuItem.Name = "autoScaleGraphToolStripMenuItem";
        this.autoScaleGraphToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
        this.autoScaleGraphToolStripMenuItem.Text = "Auto Scale Graph";
        this.autoScaleGraphToolStripMenuItem.Click += new System.EventHandler(this.autoScaleGraphToolStripMenuItem_Click);
        // 
        // addPointToolStripMenuItem
        // 
        this.addPointToolStripMenuItem.Name = "addPointToolStripMenuItem";
        this.addPointToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
        this.addPointToolStripMenuItem.Text = "Add Point";
        this.addPointToolStripMenuItem.Click += new System.EventHandler(this.addPointToolStripMenuItem_Click);
        // 
        // deletePointToolStripMenuItem
        // 
        this.deletePointToolStripMenuItem.Name = "deletePointToolStripMenuItem";
        this.deletePointToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
        this.deletePointToolStripMenuItem.Text = "Delete Point";
        this.deletePointToolStripMenuItem.Click += new System.EventHandler(this.deletePointToolStripMenuItem_Click);
        // 
        // fixPointToolStripMenuItem
        // 
        this.fixPointToolStripMenuItem.Name = "fixPointToolStripMenuItem";
        this.fixPointToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
        this.fixPointToolStripMenuItem.Text = "Fixate Point";
        this.fixPointToolStripMenuItem.Click += new System.EventHandler(this.fixPointToolStripMenuItem_Click);
        // 
        // restorePointToolStripMenuItem
        // 
        this.restorePointToolStripMenuItem.Name = "restorePointToolStripMenuItem";
        this.restorePointToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
        this.restorePointToolStripMenuItem.Text = "Restore Point";
        this.restorePointToolStripMenuItem.Click += new System.EventHandler(this.restorePointToolStripMenuItem_Click);
        // 
        // CalibrationGraph
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.Name = "CalibrationGraph";
        this.Size = new System.Drawing.Size(713, 319);
        this.Load += new System.EventHandler(this.CalibrationGraph_Load);
        this.contextMenuStrip.ResumeLayout(false);
        this.ResumeLayout(false);
    
    }
        #endregion
        
        #region event handlers
    
    
        // for checking for point click and dragging
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {  
        	// A right click enables the menu items for the current active point and opens the menu
        	// at the click position, without changing the selection.
        	if( e.Button == System.Windows.Forms.MouseButtons.Right ) 
        	{
                SetupContextMenu();
    			contextMenuStrip.Show( this, e.X, e.Y );
    		}
    		else
    		{
                if( null == m_workSet )
                {
                    base.OnMouseDown( sender, e );
                    return;
                }
                // The point within 6 pixels of the click becomes active and replaces any earlier
                // selection; a miss sets it to null.
                m_workSet.m_curActivePoint = GetNearestWorkingSetPoint(e.Location);
    
                WorkSetPoint activePoint = m_workSet.m_curActivePoint;
    			// Fixed points can still be selected, but they are never dragged.
    			if(null != activePoint ) 
    			{
    				// this point could be dragged
    				if (activePoint.isFixed) 
    				{   
                        // dont drag it
    					m_curDraggedPoint = null;
    				} 
    				else 
    				{   
                        // this point goes to dragging...
    					m_curDraggedPoint = activePoint;
    					Cursor = Cursors.NoMove2D;
    				}
    			} 
    			else 
    			{   
                    // set nothing to dragging	
    				m_curDraggedPoint = null;
    				m_workSet.m_curActivePoint = null;
                    // A click on empty space clears the selection and then passes the event to the
                    // base handler.
                    base.OnMouseDown( sender, e );	
    			}
    
    			// inform about changes
    			if( OnUserActiveWorkingSetPoint != null )
    			{
    				// Raised on every left or middle click, even when the selection did not
    				// change.
    				OnUserActiveWorkingSetPoint();
                }
    			
    			// repaint this guy
    			TriggerRepaint();
    		}
        }
    
        // dragging needs ot be taken into account
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // currently dragging this
            if(null != m_curDraggedPoint ) 
            {
                WorkSetPoint curPoint = null;
                WorkSetPoint nextPoint = null;
                Double dpX, dpY;
    			int idx;
    				
                // Inverse pixel mapping. With ScaleX 2 and OffsetX -800, mouse X 200 gives (200 +
                // 800) / 2 = 500.
                dpX = (e.Location.X - OffsetX) / ScaleX;
                dpY = (e.Location.Y - OffsetY) / ScaleY;
                
                // keep values in range
                dpX = Math.Max(0, Math.Min(65535, dpX));
                // Both coordinates are clamped to 0..65535 before the neighbour limits below are
                // applied.
                dpY = Math.Max(0, Math.Min(65535, dpY));
                    
                // get index
                idx = m_workSet.IndexOf(m_curDraggedPoint);
                    
    			// The neighbours bound X, so the dragged point cannot pass either of them and the
    			// X order of the set is kept. For example, with neighbours at 500 and 600, a drag
    			// to 650 stops at 600.
    			if(idx > 0 ) 
    			{
                    curPoint = m_workSet[idx - 1];
                    // ensure wavelength
                    dpX = Math.Max(dpX, curPoint.X);
    			}
    			
                if(idx < m_workSet.PointNum - 1 ) 
    			{
                    nextPoint = m_workSet[idx + 1];
                    // ensure wavelength
                    dpX = Math.Min(dpX, nextPoint.X);
    			}
    
                // update position 
                m_curDraggedPoint.X = dpX;
                // Writes straight into the registered set, so the caller sees the change before
                // OnUserChangedWorkingSet is raised.
                m_curDraggedPoint.Y = dpY;
                
                // update interpolation
    			UpdateInterpolation();
    
                TriggerRepaint();
            } 
            else 
            {
                // try to hit a point
    			WorkSetPoint pnt = GetNearestWorkingSetPoint(e.Location);
    			// While hovering without a drag, the active point gets the move cursor, and any
    			// other point gets a hand cursor and a tooltip.
    			if(null != pnt ) 
    			{
                    // dont show a cross, if it is the active point
    				if(pnt == m_workSet.m_curActivePoint ) 
    				{
    					Cursor = Cursors.NoMove2D;
                    } 
    				else 
    				{
                        // switch cursor for point highlight
    					Cursor = Cursors.Hand;
    
                        // make a tooltip
                        if( !m_isShowingTooltip ) 
    					{
                            // X is shown with no decimals plus "nm", and Y with three decimals.
                            // For example, X 532.4 and Y 0.12345 show as "532 nm" and "0.123". The
                            // flag keeps this first tooltip until the pointer leaves every point.
                            String tooltipString = String.Format( "{0:F0} nm\r\n{1:F3}", pnt.X, pnt.Y);
    						m_tooltip.Show( tooltipString, this, ( e.X + 20 ), ( e.Y - 20 ) );
    						m_isShowingTooltip = true;
    					}           
                    }
    			} 
    			else 
    			{
    				// remove tool tip 
                    m_tooltip.Hide( this );
    				m_isShowingTooltip = false;
                    base.OnMouseMove( sender, e );
    			}
            }        
        }
    
        // release button is set to end dragging
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
           // Ends both this control's drag and the base's dragged object, and leaves the base
           // mouse-up handler uncalled.
           m_curDraggedPoint = null;
    	   m_currentlyDraggedObject = null;
    	   Cursor = Cursors.Default;
        } 
    	
        private void CalibrationGraph_Load(object sender, EventArgs e)
        {
    
        }
     
    #endregion
     
    #region Drawing
        private void UpdatePlot_Data( Graphics gd, uint plotWidth, uint plotHeight )
        {
            // data available
    		WorkSetPoint tmpPoint;
    
            // Nothing is drawn when the reference set is missing or empty. The derivative is drawn
            // first, scaled to Y axis row 1, so it lies behind everything else. The rest is scaled
            // to row 0, and that mapping stays in place for the mouse handlers.
            if( (m_originalData != null) && ( m_originalData.PointNum != 0 ) ) 
    		{
                // show the derivative curve
                if(m_showDerivative) 
    			{
                    // get the scaling
    				UpdateScalingFactors(1, plotWidth, plotHeight);
    				
                    // some color, you like here
    				Color cLightBlue = Color.LightBlue;
    				
                    // draw this curve in light blue
                    DrawWorkSetDerivative( gd, m_workSet, cLightBlue);
    			}
    
                // get the scaling
    			UpdateScalingFactors(0, plotWidth, plotHeight);
    				
                SolidBrush pBlackBrush = new SolidBrush( Color.Black );
    		    Pen p_BlackPen = new Pen( Color.Black );
    			
                int[] xPnt = new int[1000];
    			int[] yPnt = new int[1000];
    			
    			// draw this curve in black
    			if( m_showOriginalData ) 
    			{
                    // draw the black curve 
    				Color cBlack = Color.Black;
                    DrawWorkSet( gd, m_originalData, cBlack);
    			}
    				
                Color cRed = Color.CadetBlue;
    			DrawWorkSet( gd, m_workSet, cRed);
    				
                // draw current highlighted point
    			if( null != m_workSet.m_curActivePoint ) 
    			{
                    SolidBrush pRedBrush = new SolidBrush( Color.Red );
                    tmpPoint = m_workSet.m_curActivePoint;
    				// The active point is marked by an 11-pixel red circle whose top-left corner
    				// is 5 pixels up and left of the point's pixel, drawn over the set's own dot.
    				gd.FillEllipse( pRedBrush, Convert.ToSingle( tmpPoint.X * ScaleX + OffsetX - 5), Convert.ToSingle(tmpPoint.Y * ScaleY + OffsetY - 5), 11, 11);
    			}
            }
        }
    
        // draws a work sets points
        private void DrawWorkSet( Graphics gc, WorkSet spline, Color color)
        {
            uint i;
        	double inc, xmax, x;
    
            SolidBrush my_Brush = new SolidBrush( color );
            SolidBrush p_RedBrush = new SolidBrush( Color.Chocolate );
            Pen pen1 = new Pen( color );
    		int[] xpnt = new int[1000];
    		int[] ypnt = new int[1000];
    		
            // Fixed points are drawn in chocolate and all other points in the given colour, each
            // as an 11-pixel circle.
            foreach(WorkSetPoint p_Ptr in spline.m_data) 
    		{
    			if(p_Ptr.isFixed) 
    			{
                    gc.FillEllipse( p_RedBrush, 
                        Convert.ToSingle(p_Ptr.X * ScaleX + OffsetX - 5), 
                        Convert.ToSingle(p_Ptr.Y * ScaleY + OffsetY - 5), 11, 11);
    			} 
    			else 
    			{
                    gc.FillEllipse( my_Brush, 
                        Convert.ToSingle(p_Ptr.X * ScaleX + OffsetX - 5), 
                        Convert.ToSingle(p_Ptr.Y * ScaleY + OffsetY - 5), 11, 11);
                }
    		}
    
            // The curve is sampled at 1000 evenly spaced X values, from XMin to XMax inclusive:
            // dividing by 999 makes i = 999 land on XMax. For example, XMin 400 and XMax 1399 give
            // a step of 1, and 999 line segments join the samples.
            inc = (spline.XMax - spline.XMin)/999;
    
            for( i = 0; i < 1000; i++) 
    		{
                x = (i * inc + spline.XMin);
    	
                double y = spline.m_interpolation.GetValueAt(x);
    			xpnt[i] = (int)(ScaleX * x + OffsetX);
    			ypnt[i] = (int)(ScaleY * y + OffsetY);
            }
    
            for(i = 0; i < 999; i++) 
    		{
                gc.DrawLine( pen1, xpnt[i], ypnt[i], xpnt[i+1], ypnt[i+1] );
            }
        }
    
        // draws the derivatives (moving average) of a work set
        private void DrawWorkSetDerivative( Graphics gc, WorkSet spline, Color color)
        {
            uint i;
    		
            int[] xpnt = new int[1000];
    		int[] ypnt = new int[1000];
    
            Pen p_pen1 = new Pen( color );
            // Reads the first 1000 entries of m_derivativeX and m_derivativeY, so both must hold
            // at least that many.
            for( i = 0; i < 1000; i++) 
            {
                xpnt[i] = (int)(spline.m_derivativeX[i] * ScaleX + OffsetX);
    			ypnt[i] = (int)(spline.m_derivativeY[i] * ScaleY + OffsetY);
            }
            for(i = 0; i < 999; i++) 
            {
                gc.DrawLine( p_pen1, xpnt[i], ypnt[i], xpnt[i+1], ypnt[i+1] );
            }
    
        }
    
    #endregion
    
        // return the nearest point to the workset
        private WorkSetPoint GetNearestWorkingSetPoint( Point p )
        {
    		double xWindow, yWindow;
    		double maxVal, val_sq;
    
            // get workSet
            WorkSet spline = m_workSet;
            // Returns null when no set is registered.
            if( null == spline )
            { 
                return null;
            }
            // 36 is the squared pixel radius 6. A point 3 pixels across and 4 down scores 25 and
            // hits; a point 6 pixels away in a straight line scores 36 and misses, because the
            // test is strict. A closer point replaces an earlier hit, and on an equal distance the
            // first one wins.
            maxVal = (double)36;
    
            WorkSetPoint tmpPoint = null;
            foreach(WorkSetPoint pnt in spline.m_data)
    		{
    			xWindow = pnt.X * ScaleX + OffsetX;
    			yWindow = pnt.Y * ScaleY + OffsetY;
    				
    			// calculate dist
    			val_sq = (double)((yWindow - p.Y) * (yWindow - p.Y));
               	val_sq = (double)( ( xWindow - p.X) * ( xWindow - p.X)) + val_sq;
            
               	if( val_sq < maxVal ) 
    			{
                   maxVal = val_sq;
                   tmpPoint = pnt;
                }
            }
            // return nearest point found
            return tmpPoint;
        }
    
    #region menu event handler
        private void autoScaleGraphToolStripMenuItem_Click( object sender, System.EventArgs e )
        {
    		// calulate the full vertical extent
    		AutoScaleVertical();			
        }
    
        private void addPointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            int idx;
            double x_val, y_val, dx;    
            Point pnt;
    		WorkSetPoint newPoint;
    
    		// no more than 30 points are allowed
    		if(30 == m_workSet.PointNum ) 
    		{
                String caption = "Too many points";
    			String message = String.Format("No more than {0:D} points can be specified in the power calibration", 30);
    
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    			return;
            }
    		
    		// get location frm contect menu
    		pnt = contextMenuStrip.Location;
    		
    		// from screen to client
    		Point loc;
    		loc = this.PointToClient(pnt);
            
    		// convert to input variables
            dx = (loc.X - OffsetX) / ScaleX;
            y_val = (loc.Y - OffsetY) / ScaleY;
            
            // we would like to use the current ordinate value except it outside of the 
            // interpolation range
            if( ( dx < m_workSet.XMax) && ( dx > m_workSet.XMin) )
            {
                y_val = m_workSet.m_interpolation.GetValueAt(dx);
            }
    		
    		// adjust to legal ranges.
            x_val = dx;
    		
    		// keep values in range
            y_val = Math.Max(0, Math.Min(65535, y_val));
    
    		newPoint = new WorkSetPoint();
    
    		newPoint.X = x_val;
    		newPoint.Y = y_val;
    		newPoint.isFixed = false;
    		// An originalIdx of -1 marks a point that was not in the set when it was registered;
    		// its original X and Y are the position where it was added.
    		newPoint.originalIdx = -1;
    		newPoint.originalX = x_val;
    		newPoint.originalY = y_val;
    			
    		// add to the work set
    		m_workSet.Add(newPoint);
    			
    		// update interpolation
    		UpdateInterpolation();
    
    		// The selection and any drag are cleared, so the new point is not active after it is
    		// added.
    		m_workSet.m_curActivePoint = null;
    		m_curDraggedPoint = null;
    			
    		// update UI
    		if(OnUserActiveWorkingSetPoint != null) 
    		{
    			OnUserActiveWorkingSetPoint();
    		}
    		
    		// update graph
    		TriggerRepaint();
    			
        }
    
        private void deletePointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
    		WorkSetPoint p_Ptr = m_workSet.m_curActivePoint;
    
    		if(null != p_Ptr)
    		{
    			// Deletes only the active point. The menu is disabled for fixed points, but this
    			// handler does not check isFixed itself.
    			m_workSet.Remove(p_Ptr);
    			
    			// update interpolation
    			UpdateInterpolation();
    
    			m_workSet.m_curActivePoint = null;
    			m_curDraggedPoint = null;
    				
    			// update graph
    			TriggerRepaint();
    				
    			// update UI
    			if(OnUserActiveWorkingSetPoint != null) 
    			{
    				OnUserActiveWorkingSetPoint();
    			}    		
    		}
        }
    
        private void fixPointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
    		WorkSetPoint p_Ptr = m_workSet.m_curActivePoint;
    		if(null != p_Ptr) 
    		{			    			
    			// Toggles fixed/released. No position changes, so the interpolation is not
    			// recomputed and the event is raised directly instead.
    			p_Ptr.isFixed = !p_Ptr.isFixed;
    
    			m_workSet.m_curActivePoint = null;
    			m_curDraggedPoint = null;
    
    			// update UI
    			if(OnUserChangedWorkingSet != null) 
    			{
    				OnUserChangedWorkingSet();
    			}

    			// update graph
    			TriggerRepaint();
    		}
        }
    
        private void restorePointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
    		WorkSetPoint p_Ptr = m_workSet.m_curActivePoint;
    		if(null != p_Ptr) 
    		{
    			// Restore changes the point's values, so the interpolation is recomputed before
    			// the selection is cleared.
    			p_Ptr.Restore();	
    			
    			// update interpolation
    			UpdateInterpolation();
    
    			m_workSet.m_curActivePoint = null;
    			m_curDraggedPoint = null;
    
    			// update UI
    			if(OnUserChangedWorkingSet != null) 
    			{
    				OnUserChangedWorkingSet();
    			}

    			// update graph
    			TriggerRepaint();
    		}
        }  
    #endregion
    
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
    		
        }
    #region helper functions  
        private void SetupContextMenu()
        {
            // not more than 30 points
    		addPointToolStripMenuItem.Enabled = m_workSet.m_data.Count < 30;
    		
    		// delete point only if there is an point focussed, and it is not fixed
            WorkSetPoint pnt1 = m_workSet.m_curActivePoint;
    		deletePointToolStripMenuItem.Enabled = ( pnt1 != null ) && !pnt1.isFixed;
    
    		// fix only if there is an point focussed		
    		fixPointToolStripMenuItem.Enabled = m_workSet.m_curActivePoint != null;
    		// restore only if there is an point focussed, and it is not fixed
            WorkSetPoint pnt2 = m_workSet.m_curActivePoint;
    		restorePointToolStripMenuItem.Enabled = ( pnt2 != null ) && !pnt2.isFixed;
    		
    		WorkSetPoint pnt = m_workSet.m_curActivePoint;
    		if( pnt != null) 
    		{
    			// change text: as fixed points cant be dragged noghmore
    			if(pnt.isFixed) 
    			{
    				// The same menu item toggles, so its text shows what a click on it would do to
    				// the active point.
    				fixPointToolStripMenuItem.Text = "Release Point";
    			} 
    			else 
    			{
    				fixPointToolStripMenuItem.Text = "Fixate Point";	
    			}
            }
        }
    
        // update the internal scaling vars
    	private void UpdateScalingFactors(int axis, uint plotWidth, uint plotHeight)
    	{
            // X always uses zoom row 2, and `axis` picks the Y row. ScaleY is negative, so larger
            // values are drawn higher. For example, X range 400..800 on 800 pixels gives ScaleX 2
            // and OffsetX -800, so 500 lands at pixel 200; Y range 0..1 on 300 pixels gives ScaleY
            // -300 and OffsetY 300, so 0.5 lands at pixel 150.
            ScaleX = (double)plotWidth / (m_properties.zoomRange[2, 1] - m_properties.zoomRange[2, 0]);
            ScaleY = -(double)plotHeight / (m_properties.zoomRange[axis, 1] - m_properties.zoomRange[axis, 0]);
            OffsetX = ScaleX * (double)-m_properties.zoomRange[2, 0];
            OffsetY = (double)plotHeight - m_properties.zoomRange[axis, 0] * ScaleY;
    	}
    
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The try/finally makes base.Dispose(true) run even if releasing this
                    // control's resources throws.
                    this.ReleaseResources();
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

    #endregion    
    }
}
