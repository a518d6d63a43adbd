/*
 * Windows Forms control that draws one graph axis. It holds three collaborators: an AxesProperties
 * object with the range, grid and layout settings; a DisplayString that turns values into labels
 * and units; and a DisplayRenderer whose orientation IsHorizontal sets. On resize it builds an
 * offscreen bitmap. On paint it clears that bitmap, has the renderer draw into it, and copies it
 * to the screen. No renderer or bitmap exists until IsHorizontal is set, and painting needs both.
 * Callers push the range with UpdateGridPoints and choose labelling with SetAxisUnit or
 * SetAxisUnitToTime; both setters replace the string generator.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
namespace GraphAxes
{
    public class GraphAxesControl : System.Windows.Forms.UserControl, IGraphAxes
    {
        Container components;
        /// <summary>
        /// Offscreen image the size of the control, replaced on each resize that has a renderer.
        /// </summary>
        Bitmap bmpTemplate;
        /// <summary>
        /// Drawing surface over bmpTemplate, replaced and disposed together with it.
        /// </summary>
        Graphics gdBmpTemplate;
        /// <summary>
        /// Replaced as a whole by the unit setters; it is handed to the renderer before each draw.
        /// </summary>
        DisplayString m_stringGenerator;
        AxesProperties m_properties;
        /// <summary>
        /// Stays null until IsHorizontal is first set.
        /// </summary>
        DisplayRenderer m_renderer;
        int _axisID;
        public GraphAxesControl(int axisID)
        {
            try
            {
                // Drawing happens only in Paint and is double buffered, which avoids
                // background-erase flicker.
                SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);
                m_properties = new AxesProperties();
                m_stringGenerator = new DisplayString_General();
                AxisID = axisID;
                InitializeComponent();
            }
            catch
            {
                // A half-built control is disposed before the original exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }
        /*
	         *
	         * Layout Settigns
	         *
	         */
        [Category("Layout")]
        [Description("Is the Axes Horizontal?")]
        public bool IsHorizontal
        {
            get
            {

                DisplayRenderer r = m_renderer;
                // Before any renderer exists the getter reports true, although nothing can yet be
                // drawn.
                if (null == r)
                {
                    return true;
                }
                bool val = r.IsHorizontal();
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                // Builds a new renderer on every set, even for the same value. The resize call
                // then creates the bitmap and compact flag, which it skips while no renderer
                // exists.
                m_renderer = GraphAxesClassFactory.CreateRenderer(m_properties, value);
                OnControlResize(this, EventArgs.Empty);
                GC.KeepAlive(this);
            }
        }
        [Category("Layout")]
        [Description("Is the axes right aligned (only for vertical axes)")]
        public bool IsRightAligned
        {
            get
            {
                bool result = m_properties.IsRightAligned;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_properties.IsRightAligned = value;
                GC.KeepAlive(this);
            }
        }
        [Category("Layout")]
        [Description("Maximum font size")]
        public int MaxFontSize
        {
            get
            {
                uint result = m_properties.MaxFontSize;
                GC.KeepAlive(this);
                return (int)result;
            }
            set
            {

                // Stored unsigned, so a negative value wraps: -1 is stored as 4294967295 and reads
                // back as -1.
                m_properties.MaxFontSize = (uint)value;
                GC.KeepAlive(this);
            }
        }

        /*
	         *
	         * Behavior Settings
	         *
	         */
        public virtual bool DisplayDivisionString
        {
            get
            {
                bool result = m_properties.DisplayDivisionString;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_properties.DisplayDivisionString = value;
                GC.KeepAlive(this);
            }
        }

        public bool IntegerDivision
        {
            get
            {
                // This flag lives on the string generator. Only the five-argument SetAxisUnit
                // copies it to a new generator; the other unit setters start from the new
                // generator's own value.
                bool result = m_stringGenerator.IntegerDivision;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_stringGenerator.IntegerDivision = value;
                GC.KeepAlive(this);
            }
        }

        public bool BooleanDivision
        {
            get
            {
                bool result = m_stringGenerator.BooleanDivision;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_stringGenerator.BooleanDivision = value;
                GC.KeepAlive(this);
            }
        }

        public int AxisID
        {
            get 
            { 
                return _axisID;
            }
            set 
            {
                _axisID = value;
            }
        }
        /*
	         *
	         * Settings
	         *
	         */
        [Category("Layout")]
        [Description("Grid Density")]
        public virtual int GridDivisions
        {
            get
            {
                int result = m_properties.GridDivisions;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_properties.GridDivisions = value;
                GC.KeepAlive(this);
            }
        }


        public virtual double MinValue()
        {

            // Returns the range last stored by UpdateGridPoints.
            double result = m_properties.GraphMin;
            GC.KeepAlive(this);
            return result;
        }
        public virtual double MaxValue()
        {
            double result = m_properties.GraphMax;
            GC.KeepAlive(this);
            return result;
        }

        /*
	         *
	         * Values for Prefix Dialog
	         *
	         */
        public virtual bool DoesUsePrefix()
        {
            DisplayString dp = m_stringGenerator;
            // Without a generator each of these queries returns a neutral default: false, 0 or an
            // empty string.
            if (dp == null)
            {
                return false;
            }
            bool result = dp.DoesUsePrefix();
            GC.KeepAlive(this);
            return result;
        }

        public virtual int GetCurrentPrefixOrder()
        {
            DisplayString dp = m_stringGenerator;
            if (dp == null)
            {
                return 0;
            }
            int result = dp.GetPrefixOrder();
            GC.KeepAlive(this);
            return result;
        }

        public virtual int GetInputPrefixOrder()
        {
            DisplayString dp = m_stringGenerator;
            if (dp == null)
            {
                return 0;
            }
            int result = dp.GetInputPrefixOrder();
            GC.KeepAlive(this);
            return result;
        }

        public virtual string GetUnit()
        {
            DisplayString dp = m_stringGenerator;
            if (dp == null)
            {
                return string.Empty;
            }
            string result = dp.GetUnit();
            GC.KeepAlive(this);
            return result;
        }

        public virtual string GetDisplayedUnitWithPrefix()
        {
            DisplayString dp = m_stringGenerator;
            if (null == dp)
            {
                return string.Empty;
            }
            string result = dp.GetUnitString();
            GC.KeepAlive(this);
            return result;
        }

        public virtual string GetDifferenceUnit()
        {
            DisplayString dp = m_stringGenerator;
            if (dp == null)
            {
                return string.Empty;
            }
            string result = dp.GetDifferentialUnit();
            GC.KeepAlive(this);
            return result;
        }

        public virtual void SetAxisUnitToTime()
        {
            // The new generator gets no range here. It learns one only when a later
            // UpdateGridPoints call changes GraphMin or GraphMax. No repaint is requested here.
            m_stringGenerator = new DisplayString_Time();
        }

        public virtual void SetAxisUnit(string unit, string differenceUnit)
        {

            // Set up through the concrete type. This overload also passes no range to the new
            // generator.
            DisplayString_General gen = new DisplayString_General();
            m_stringGenerator = gen;
            gen.SetUnit(unit);

            m_stringGenerator.SetDifferentialUnit(differenceUnit);
            this.Invalidate();
        }

        public virtual void SetAxisUnit(string unit)
        {
            SetAxisUnit(unit, unit);
        }

        public virtual void SetAxisUnit(string unit, string description, bool usePrefix, int currentPrefixOrder)
        {
            SetAxisUnit(unit, unit, description, usePrefix, currentPrefixOrder);
        }

        public virtual void SetAxisUnit(string unit, string differenceUnit,
                                        string description,
                                        bool usePrefix, int currentPrefixOrder)
        {
            // The old generator is kept so that its division flags can carry over below.
            DisplayString dp = m_stringGenerator;
            if (usePrefix)
            {
                m_stringGenerator = new DisplayString_SI(currentPrefixOrder);
            }
            else
            {
                m_stringGenerator = new DisplayString_General();
            }
            m_stringGenerator.SetDescription(description);

            // The current range is copied in at once, so labels are right without waiting for
            // UpdateGridPoints.
            m_stringGenerator.SetMinMax(m_properties.GraphMin, m_properties.GraphMax);

            m_stringGenerator.SetUnit(unit);

            m_stringGenerator.SetDifferentialUnit(differenceUnit);
            if (null != dp)
            {
                m_stringGenerator.BooleanDivision = dp.BooleanDivision;
                m_stringGenerator.IntegerDivision = dp.IntegerDivision;
            }
            this.Invalidate();
        }

        /*
         * For programmer use
         */
        public virtual void UpdateGridPoints(
                                  double dataMin, double dataMax,
                                  int nGridLinesBetweenTickMarks,
                                  int xAxisUnit, int secXAxisUnit)
        {
            bool forceRepaint = false;
            // The shorter overloads pass 0. For example, UpdateGridPoints(a, b) after a separation
            // of 5 sets it to 0 and repaints.
            if (nGridLinesBetweenTickMarks != m_properties.TickMarkSeparation)
            {
                m_properties.TickMarkSeparation = nGridLinesBetweenTickMarks;
                forceRepaint = true;
            }

            // Exact comparison: any change in either bound updates the generator and the
            // properties together.
            if (dataMin != m_properties.GraphMin || dataMax != m_properties.GraphMax)
            {
                m_stringGenerator.SetMinMax(dataMin, dataMax);
                m_properties.GraphMin = dataMin;
                m_properties.GraphMax = dataMax;
                forceRepaint = true;
            }

            // A value of 0 keeps the current unit. The cast keeps only the low 16 bits, so 70000
            // is stored as 4464.
            if (0 != xAxisUnit && xAxisUnit != m_properties.XAxisUnit)
            {
                m_properties.XAxisUnit = (short)xAxisUnit;
            }


            if (0 != secXAxisUnit && secXAxisUnit != m_properties.SecondaryXAxisUnit)
            {
                m_properties.SecondaryXAxisUnit = (short)secXAxisUnit;
            }

            // Changing only the axis units does not request a repaint.
            if (forceRepaint)
            {
                this.Invalidate();
            }
        }

        /*
         * For programmer use
         */
        public virtual void UpdateGridPoints(
                                  double dataMin, double dataMax,
                                  int nGridLinesBetweenTickMarks)
        {
            UpdateGridPoints(dataMin, dataMax,
                             nGridLinesBetweenTickMarks, 0, 0);
        }

        public virtual void UpdateGridPoints(
                                  double dataMin, double dataMax)
        {
            UpdateGridPoints(dataMin, dataMax, 0);
        }
        /// <summary>
        /// Sets the wavelength of light, in dependence of which resolution or bandwidth axes are scaled.
        /// </summary>
        public void SetExcitationWavelengthForAxis(double excitationWavelength)
        {
            AxesProperties ap = m_properties;
            // Zero or negative wavelengths leave the stored value unchanged.
            if (ap != null && excitationWavelength > 0.0)
            {
                ap.ExcitationWavelengthOnAxis = excitationWavelength;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws straight onto the given surface on a white background, bypassing the offscreen
        /// bitmap. A renderer must already exist.
        /// </summary>
        public void PrintDisplay(Graphics gd, int width, int height)
        {
            gd.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            Color background = Color.White;
            m_renderer.BackgroundColor = background;
            m_renderer.SetDisplayString(m_stringGenerator);
            m_renderer.Draw(gd, width, height, AxisID, true);
            GC.KeepAlive(this);
        }

        void DisposeComponents()
        {
            // Disposes only the designer container.
            Container components = this.components;
            if (components != null)
                components.Dispose();
            GC.KeepAlive(this);
        }

#region Component Designer generated code
	/// <summary>
	/// Sets the default size of 351 by 21 and wires the Paint, Scroll and Resize handlers.
	/// </summary>
	private void InitializeComponent(){
				this.SuspendLayout();
				this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
				this.AutoScaleMode      = System.Windows.Forms.AutoScaleMode.Font;
			    this.BackColor          = System.Drawing.SystemColors.Control;
				this.Name              = "GraphAxesControl";
				this.Size = new System.Drawing.Size(351, 21);
				this.Paint            += new System.Windows.Forms.PaintEventHandler(this.OnControlPaint);
				this.Scroll           += new System.Windows.Forms.ScrollEventHandler(this.OnControlScroll);
				this.Resize           += new System.EventHandler(this.OnControlResize);
				this.ResumeLayout(false);
			}
#endregion

        void OnControlPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The axis ID is read through the sender cast, so the sender must be a
            // GraphAxesControl.
            GraphAxesControl control = sender as GraphAxesControl;
            Color backcolor = this.BackColor;
            // Requires gdBmpTemplate, which exists only after a resize that happened with a
            // renderer set.
            gdBmpTemplate.Clear(backcolor);
            gdBmpTemplate.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            Graphics gmo = gdBmpTemplate;
            this.drawTemplate(gmo, this.Width, this.Height, control.AxisID);

            Point lightAreaPoint = new Point(0, 0);
            Bitmap bmp = bmpTemplate;
            e.Graphics.DrawImage(bmp, lightAreaPoint);
            GC.KeepAlive(this);
        }

        void OnControlResize(object sender, System.EventArgs e)
        {
            // With zero size or no renderer the old bitmap, if any, is kept.
            if (this.Width != 0 && this.Height != 0 && m_renderer != null)
            {
                Bitmap tempbmpTemplate = bmpTemplate;
                Graphics tempgdBmpTemplate = gdBmpTemplate;
                // The new bitmap and surface are assigned before the old ones are disposed, so the
                // fields never hold disposed objects.
                Bitmap bitmap = new Bitmap(this.Width, this.Height);
                bmpTemplate = bitmap;
                gdBmpTemplate = Graphics.FromImage(bitmap);
                if (null != tempbmpTemplate)
                    tempbmpTemplate.Dispose();
                if (null != tempgdBmpTemplate)
                    tempgdBmpTemplate.Dispose();

                // Compact when the main dimension is under 200 pixels: a horizontal axis 150 wide
                // is compact, a vertical one 300 high is not.
                m_properties.CompactLayout = ((IsHorizontal && this.Width < 200) || (!IsHorizontal && this.Height < 200));
                // true also invalidates child controls.
                this.Invalidate(true);
            }
        }

        void OnControlScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
        }

        void drawTemplate(Graphics bmp, int plotWidth, int plotHeight, int axidID)
        {
            // Zero width or height skips drawing entirely.
            if (plotWidth != 0 && plotHeight != 0)
            {
                Color tempBackcolor = this.BackColor;
                m_renderer.BackgroundColor = tempBackcolor;
                m_renderer.SetDisplayString(m_stringGenerator);
                m_renderer.Draw(bmp, plotWidth, plotHeight, axidID);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block ensures base.Dispose runs even if disposing the components throws.
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
