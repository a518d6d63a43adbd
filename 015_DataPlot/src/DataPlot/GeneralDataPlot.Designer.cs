namespace DataPlot
{
    public abstract partial class GeneralDataPlot
    {
        #region Component Designer generated code
        /// <summary>
        /// Creates the graph, the axis displays and the sliders through CreateUIComponents, lays
        /// them out around the graph and registers the event handlers. The layout matches the
        /// sizes that ShowSecondaryXAxis and ShowSecondaryYAxis work with: 76 pixels for a vertical
        /// axis display, 21 for a slider, 30 for a horizontal axis display and a margin of 10.
        /// The secondary axes start hidden.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CreateUIComponents();
            this.SuspendLayout();
            this.Name = "GeneralDataPlot";
            this.Size = new System.Drawing.Size(640, 400);
            // 
            // leftAxis.display
            // 
            this.leftAxis.display.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.leftAxis.display.IsHorizontal = false;
            this.leftAxis.display.Location = new System.Drawing.Point(10, 0);
            this.leftAxis.display.Name = "leftAxisDisplay";
            this.leftAxis.display.Size = new System.Drawing.Size(76, 346);
            this.leftAxis.display.DoubleClick += new System.EventHandler(this.ShowY1AxisOptionDialog);
            // 
            // leftAxis.slider
            // 
            this.leftAxis.slider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.leftAxis.slider.Location = new System.Drawing.Point(86, 0);
            this.leftAxis.slider.Name = "leftAxisSlider";
            this.leftAxis.slider.RangeHigh = SliderResolution;
            this.leftAxis.slider.Size = new System.Drawing.Size(21, 346);
            this.leftAxis.slider.PositionChanged += new DynaSlider.PositionChangedHandlerSL(this.dscY1AxisChanged);
            // 
            // m_graph
            // 
            this.m_graph.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_graph.Location = new System.Drawing.Point(107, 0);
            this.m_graph.Name = "m_graph";
            this.m_graph.Size = new System.Drawing.Size(523, 346);
            this.m_graph.HorizontalDrag += new HorizontalDragHandler(this.lpGraph_HorizontalDrag);
            this.m_graph.VerticalChanged += new VerticalChangedHandler(this.lpGraph_VerticalChanged);
            this.m_graph.VerticalBarChanged += new BarDragHandler(this.lpGraph_VBarChanged);
            this.m_graph.HorizontalBarChanged += new BarDragHandler(this.lpGraph_HBarChanged);
            // 
            // rightAxis.slider
            // 
            this.rightAxis.slider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rightAxis.slider.Location = new System.Drawing.Point(533, 0);
            this.rightAxis.slider.Name = "rightAxisSlider";
            this.rightAxis.slider.RangeHigh = SliderResolution;
            this.rightAxis.slider.Size = new System.Drawing.Size(21, 346);
            this.rightAxis.slider.PositionChanged += new DynaSlider.PositionChangedHandlerSL(this.dscY2AxisChanged);
            // 
            // rightAxis.display
            // 
            this.rightAxis.display.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rightAxis.display.IsHorizontal = false;
            this.rightAxis.display.IsRightAligned = false;
            this.rightAxis.display.Location = new System.Drawing.Point(554, 0);
            this.rightAxis.display.Name = "rightAxisDisplay";
            this.rightAxis.display.Size = new System.Drawing.Size(76, 346);
            this.rightAxis.display.DoubleClick += new System.EventHandler(this.ShowY2AxisOptionDialog);
            // 
            // bottomAxis.display
            // 
            this.bottomAxis.display.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomAxis.display.IsHorizontal = true;
            this.bottomAxis.display.Location = new System.Drawing.Point(107, 346);
            this.bottomAxis.display.Name = "bottomAxisDisplay";
            this.bottomAxis.display.Size = new System.Drawing.Size(523, 30);
            this.bottomAxis.display.DoubleClick += new System.EventHandler(this.ShowXAxisOptionDialog);
            // 
            // bottomAxis.slider
            // 
            this.bottomAxis.slider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomAxis.slider.Location = new System.Drawing.Point(107, 376);
            this.bottomAxis.slider.Name = "bottomAxisSlider";
            this.bottomAxis.slider.RangeHigh = SliderResolution;
            this.bottomAxis.slider.Size = new System.Drawing.Size(523, 21);
            this.bottomAxis.slider.PositionChanged += new DynaSlider.PositionChangedHandlerSL(this.dscXAxisChanged);
            // 
            // secondaryXAxis.display
            // 
            this.secondaryXAxis.display.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.secondaryXAxis.display.IsHorizontal = true;
            this.secondaryXAxis.display.Location = new System.Drawing.Point(107, 370);
            this.secondaryXAxis.display.Name = "secondaryXAxisDisplay";
            this.secondaryXAxis.display.Size = new System.Drawing.Size(523, 30);
            // 
            // GeneralDataPlot
            // 
            this.Controls.Add(this.leftAxis.display);
            this.Controls.Add(this.leftAxis.slider);
            this.Controls.Add(this.m_graph);
            this.Controls.Add(this.rightAxis.slider);
            this.Controls.Add(this.rightAxis.display);
            this.Controls.Add(this.bottomAxis.display);
            this.Controls.Add(this.bottomAxis.slider);
            this.Controls.Add(this.secondaryXAxis.display);
            if (null != this.secondaryXAxis.slider)
            {
                this.Controls.Add(this.secondaryXAxis.slider);
            }
            this.ResumeLayout(false);

            this.m_lineMarker = this.CreateNewLineMarkerCollection();
            this.m_levelMarker = this.CreateNewLevelMarkerCollection();
            this.rightAxis.show = false;
            this.secondaryXAxis.show = false;
        }
        #endregion
    }
}
