/*
 * Displays a calibration work set in a GeneralDataPlot control, with a CalibrationGraph as the
 * drawing surface created in CreateUIComponents and reached through Graph(). UpdateDisplay
 * reconciles the stored per-axis zoom settings with the graph. For each axis it decides whether to
 * rescale or to reapply the stored zoom range. It then reads the graph's displayed and full ranges
 * back into m_displaySettings, so the next call starts from what is on screen. RegisterWorkSet
 * hands data to the graph and repaints, and the two display flags pass straight through to the
 * graph.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelteTia;
using LinePlot;
using GraphAxes;
using DataPlot;
using RalleLin;

namespace FTSCalibrationAssistant
{
	/// <summary>
	/// Plot control that displays a calibration work set.
	/// </summary>
	public class CalibrationDataPlot : GeneralDataPlot
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// If setup throws, the base control is disposed before the exception is rethrown, so the
		/// partly built control is released first.
		/// </summary>
		public CalibrationDataPlot()
		{
            // This call is required by the Windows.Forms Designer.
            try
            {
                InitializeComponent();
                BackgroundColor = Color.White;
                GridColor = Color.Gray;
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The cast succeeds because CreateUIComponents stores a CalibrationGraph in m_graph; any
        /// other graph type there would make this throw InvalidCastException.
        /// </summary>
        public virtual CalibrationGraph Graph()
        {
            return (CalibrationGraph)m_graph;
        }

        public override void UpdateDisplay(bool bRescaleX, bool bRescaleY, bool bRescaleY2)
        {
            // An empty work set clears the graph and skips all range bookkeeping.
            if (NoDataDisplayed())
            {
                ClearGraph(false);
                return;
            }

            // this is to allow the 'zoomToX' function to work
            if(!m_displaySettings[PlotAxis.Left].autoZoom)
            {
                // With auto zoom off, an inverted stored range (min > max) is collapsed to -1..-1
                // and the caller's rescale flag is kept. A valid range turns rescaling off, so the
                // stored zoom is reapplied below.
                if(m_displaySettings[PlotAxis.Left].zoomRange.min > m_displaySettings[PlotAxis.Left].zoomRange.max)
                {
                    m_displaySettings[PlotAxis.Left].zoomRange.min = (float)-1.0;
                    m_displaySettings[PlotAxis.Left].zoomRange.max = (float)-1.0;
                }
                else
                    bRescaleY = false;
            }
            else
            {
                // With auto zoom on, the axis is rescaled only when the caller asks and the graph
                // reports the primary Y axis as zoomable.
                bRescaleY &= m_graph.get_Zoomable_Y(LinePlot.VerticalAxis.Primary);
            }
            if(!m_displaySettings[PlotAxis.Right].autoZoom)
            {
                // Same rules as the left axis, applied to the right axis.
                if(m_displaySettings[PlotAxis.Right].zoomRange.min > m_displaySettings[PlotAxis.Right].zoomRange.max)
                {
                    m_displaySettings[PlotAxis.Right].zoomRange.min = (float)-1.0;
                    m_displaySettings[PlotAxis.Right].zoomRange.max = (float)-1.0;
                }
                else
                    bRescaleY2 = false;
            }
            else
            {
                bRescaleY2 &= m_graph.get_Zoomable_Y(LinePlot.VerticalAxis.Secondary);
            }
            // Stored ranges are reapplied only when the bottom range is not empty or inverted. A
            // bottom zoom of 400..1000 enters this block, while 0..0 skips it. The negated >= also
            // lets a NaN bound through.
            if(!(m_displaySettings[PlotAxis.Bottom].zoomRange.min >= m_displaySettings[PlotAxis.Bottom].zoomRange.max))
            {
                // An empty, inverted or infinite right range cannot be reapplied, so the secondary
                // axis is rescaled instead.
                if(m_displaySettings[PlotAxis.Right].zoomRange.min >= m_displaySettings[PlotAxis.Right].zoomRange.max)
                    bRescaleY2 = true;
                else if(double.IsInfinity(m_displaySettings[PlotAxis.Right].zoomRange.min) || double.IsInfinity(m_displaySettings[PlotAxis.Right].zoomRange.max))
                    bRescaleY2 = true;
                // Each axis that is not being rescaled gets its stored zoom range back.
                if (!bRescaleX)
                    m_graph.SetBottomAxis(
                        m_displaySettings[PlotAxis.Bottom].zoomRange.min,
                        m_displaySettings[PlotAxis.Bottom].zoomRange.max,
                        false);
                if (!bRescaleY)
                    m_graph.SetLeftAxis(m_displaySettings[PlotAxis.Left].zoomRange.min,
                        m_displaySettings[PlotAxis.Left].zoomRange.max,
                        false);
                if (!bRescaleY2)
                    m_graph.SetRightAxis(m_displaySettings[PlotAxis.Right].zoomRange.min,
                        m_displaySettings[PlotAxis.Right].zoomRange.max,
                        false);
            }
            // From here on, the graph's actual ranges overwrite the values used above, so the next
            // call compares against what is displayed.
            UpdateXAxisUnit();

			UpdateLineMarkerValues();

            // update the display range and full range of the horizontal axis
            // The user will be in control of zoomto within this range
            m_displaySettings[PlotAxis.Bottom].zoomRange.min = m_graph.MinX();
            m_displaySettings[PlotAxis.Bottom].zoomRange.max = m_graph.MaxX();
            m_displaySettings[PlotAxis.Bottom].fullRange.min = m_graph.FullPlotMinX;
            m_displaySettings[PlotAxis.Bottom].fullRange.max = m_graph.FullPlotMaxX;

            // update the display range of the left and right vertical axis
            m_displaySettings[PlotAxis.Left].zoomRange.min = m_graph.MinY((uint)VerticalAxis.Primary);
            m_displaySettings[PlotAxis.Left].zoomRange.max = m_graph.MaxY((uint)VerticalAxis.Primary);
            m_displaySettings[PlotAxis.Right].zoomRange.min = m_graph.MinY((uint)VerticalAxis.Secondary);
            m_displaySettings[PlotAxis.Right].zoomRange.max = m_graph.MaxY((uint)VerticalAxis.Secondary);

            // update the full range for left and right vertical axis
            m_displaySettings[PlotAxis.Left].fullRange.min = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Primary);
            m_displaySettings[PlotAxis.Left].fullRange.max = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Primary);
            m_displaySettings[PlotAxis.Right].fullRange.min = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Secondary);
            m_displaySettings[PlotAxis.Right].fullRange.max = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Secondary);

            // Sliders and vertical axes are refreshed last, once the settings hold the new ranges.
            UpdateXSlider();
            UpdateYAxis();
        }

        public override void UpdateDisplay(bool bRescaleX, bool bRescaleY)
        {
            // One flag drives both vertical axes.
            this.UpdateDisplay(bRescaleX, bRescaleY, bRescaleY);
        }

        public void RegisterWorkSet(WorkSet workSet)
        {
            this.Graph().RegisterWorkSet(workSet);

            // Invalidate makes the graph repaint with the new work set.
            this.Graph().Invalidate();
        }

		/// <summary>
		/// The flag lives in the graph; this control stores nothing itself.
		/// </summary>
		public bool ShowOriginalData
		{
			get
			{
				return Graph().ShowOriginalData;
			}
			set
			{
				Graph().ShowOriginalData = value;
			}
		}

		public bool ShowDerivative
		{
			get
			{
				return Graph().ShowDerivative;
			}
			set
			{
				Graph().ShowDerivative = value;
			}
		}

		protected override void CreateUIComponents()
		{
			// Creating a CalibrationGraph here is what makes the cast in Graph() valid. Its
			// colours match the ones the constructor sets on the control.
			m_graph = new CalibrationGraph();
            m_graph.BackgroundColor = Color.White;
            m_graph.GridColor = Color.Gray;
            // Horizontal axes pair GraphAxesControl(1) with a horizontal slider, and vertical axes
            // pair GraphAxesControl(0) with a vertical slider.
            bottomAxis.display = new GraphAxesControl(1);
            bottomAxis.slider = new DynaSlider.DynaHorizontalSliderControl();
            secondaryXAxis.display = new GraphAxesControl(1);
            secondaryXAxis.slider = new DynaSlider.DynaHorizontalSliderControl();
            
            secondaryXAxis.display = new GraphAxesControl(1);
            secondaryXAxis.slider = new DynaSlider.DynaHorizontalSliderControl();
            leftAxis.display = new GraphAxesControl(0);
            leftAxis.slider = new DynaSlider.DynaVerticalSliderControl();
            
            rightAxis.display = new GraphAxesControl(0);
            rightAxis.slider = new DynaSlider.DynaVerticalSliderControl();
		}	
			

		private void DisposeComponents()
		{
			if (components != null) 
				components.Dispose();
		}

		/// <summary>
		/// Zero points in the registered work set counts as no data, and UpdateDisplay then clears
		/// the graph.
		/// </summary>
		protected override bool NoDataDisplayed()
		{
			return Graph().m_workSet.PointNum == 0 ? true : false;
		}

		/// <summary>
		/// Left empty, so UpdateDisplay does not change the X axis unit.
		/// </summary>
		protected override void UpdateXAxisUnit()
		{

		}

		protected override void Setup()
		{
			base.Setup();
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
		{
            // The finally block runs the base disposal even if disposing the components throws.
            // When disposing is false, only the base is disposed.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
	}
}
