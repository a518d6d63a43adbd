#region Using directives

using GraphAxes;
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleLin;

#endregion Using directives

namespace DataPlot
{
    /// <summary>
    /// Dialog for setting the position of Line and Level Markers numerically
    /// </summary>
    public class CursorDialog : Form
    {
        private Label lbl_XUnit2;
        private NumericUpDown nud_RelativePosition;
        private Label lbl_RelativePosition;
        private NumericUpDown nud_RelativeSecondary;
        private NumericUpDown nud_RelativePrimary;
        private Label lbl_RelativeLevel;
        private Label label1;
        private Panel panel_LevelMarkers;
        private Panel panel_LineMarkers;

        /// <summary>
        /// Level Marker or Line Marker Mode
        /// </summary>
        public enum Mode
        {
            LEVEL_MARKER_MODE = 0,
            LINE_MARKER_MODE = 1,
        }

        /// <summary>Logic for handling Level Marker or Line Marker operations </summary>
        public CursorDialog_Logic m_logic;

        /// <summary>The mode: Level Marker or Line Marker</summary>
        public Mode m_mode;

        /// <summary>The result of the dialog: OK when "Set" was pressed, Cancel otherwise</summary>
        public DialogResult result;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mode">Level Marker or Line Marker Mode</param>
        public CursorDialog(Mode mode)
        {
            // Exactly one logic object is created per mode. An enum value outside the two defined
            // modes would leave m_logic null, and every setter below would then throw.
            try
            {
                InitializeComponent();
                m_mode = mode;

                if (mode == Mode.LEVEL_MARKER_MODE)
                {
                    m_logic = new CursorDialog_Logic_LevelMarkerMode();
                }
                if (mode == Mode.LINE_MARKER_MODE)
                {
                    m_logic = new CursorDialog_Logic_LineMarkerMode();
                }

                // The flag is cleared after the logic object exists. The Load handler raises it
                // again during control initialization.
                m_fUpdatingNud = false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Specify the X and Y axis units of the Graph Considered
        /// </summary>
        /// <param name="XAxisUnit">The X (Abscissa) axis Unit</param>
        /// <param name="Y1AxisUnit">The Primary Y (Ordinate) Axis Unit</param>
        /// <param name="Y2AxisUnit">The Secondary Y Axis Unit</param>
        public void SetUnits(Unit XAxisUnit, Unit Y1AxisUnit, Unit Y2AxisUnit)
        {
            m_logic.XAxisUnit = XAxisUnit;
            m_logic.Y1AxisUnit = Y1AxisUnit;
            m_logic.Y2AxisUnit = Y2AxisUnit;
        }

        /// <summary>
        /// Sets the current fully zoomed out bounds for both axes for the Line Marker / Level Marker control "Y1Axis ONLY"
        /// </summary>
        /// <param name="FullDisplayArea1">The rectangle defining the full bounds of the chart for the primary axis.</param>
        /// <param name="FullDisplayArea2">The rectangle defining the full bounds of the chart for the secondary axis.</param>
        public void SetFullDisplayArea(System.Drawing.RectangleF FullDisplayArea1, System.Drawing.RectangleF FullDisplayArea2)
        {
            m_logic.FullDisplayArea1 = FullDisplayArea1;
            m_logic.FullDisplayArea2 = FullDisplayArea2;
        }

        /// <summary>
        /// Sets the zoomed bounds for both axes for the Line Marker / Level Marker control "Y1Axis ONLY"
        /// </summary>
        /// <param name="ZoomDisplayArea1">The rectangle defining the zoomed bounds of the chart.</param>
        /// <param name="ZoomDisplayArea2">The rectangle defining the zoomed bounds of the chart.</param>
        public void SetZoomDisplayArea(System.Drawing.RectangleF ZoomDisplayArea1, System.Drawing.RectangleF ZoomDisplayArea2)
        {
            m_logic.ZoomDisplayArea1 = ZoomDisplayArea1;
            m_logic.ZoomDisplayArea2 = ZoomDisplayArea2;
        }

        /// <summary>
        /// Sets the whether is show the secondary Y axis 
        /// </summary>
        /// <param name="show">If True secondary Y axis is shown</param>
        public void SetShowSecondaryY(bool show)
        {
            // This must be set before the form loads, because the Load handler reads it when it
            // initializes the secondary controls.
            m_logic.m_fShowY2 = show;
        }

        /// <summary>The position of the marker to be created, modified or deleted</summary>
        public double MarkerPosition
        {
            set { m_logic.m_markerPosition = value; }
            get { return m_logic.m_markerPosition; }
        }

        /// <summary>The index of the marker to be created, modified or deleted</summary>
        public uint MarkerIndex
        {
            set { m_logic.m_markerIndex = value; }
            get { return m_logic.m_markerIndex; }
        }

        /// <summary>Register the other marker for Absolute Position along the X axis
        /// in Line Marker Mode </summary>
        /// <param name="otherMarkerValue"> The X axis position for the the other marker, if there is one,
        /// and the dialog box should be used for positions relative to that marker </param>
        /// <param name="otherMarkerValue2"> The Y axis position for the the other marker </param>
        public void RegisterOtherMarker(double otherMarkerValue, double otherMarkerValue2)
        {
            m_logic.m_otherMarkerPosition = otherMarkerValue;
            m_logic.m_otherMarkerPosition2 = otherMarkerValue2;
            // Registering a marker switches on the relative fields. Without a call to this method,
            // m_otherMarkerEnabled keeps its previous value.
            m_logic.m_otherMarkerEnabled = true;
        }

        /// <summary>Register the other marker for Absolute Level along the Y axis
        /// in Level Marker Mode</summary>
        /// <param name="otherMarkerValue"> The Y axis value for the the other marker</param>
        public void RegisterOtherMarker(double otherMarkerValue)
        {
            m_logic.m_otherMarkerPosition = otherMarkerValue;
            m_logic.m_otherMarkerEnabled = true;
        }

        private Button btn_Set;
        private Button btn_Cancel;
        private Label lbl_Y2Unit;
        private Label lbl_Y1Unit;
        private Label lbl_XUnit;
        private Label lbl_PrimaryAxis;
        private NumericUpDown nudPrimary;
        private NumericUpDown nudSecondary;
        private Label lbl_SecondaryAxis;
        private NumericUpDown nud_Position;
        private Label lbl_AbsolutePosition;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CursorDialog));
            lbl_PrimaryAxis = new System.Windows.Forms.Label();
            nudPrimary = new System.Windows.Forms.NumericUpDown();
            nudSecondary = new System.Windows.Forms.NumericUpDown();
            lbl_SecondaryAxis = new System.Windows.Forms.Label();
            btn_Set = new System.Windows.Forms.Button();
            nud_RelativeSecondary = new System.Windows.Forms.NumericUpDown();
            nud_RelativePrimary = new System.Windows.Forms.NumericUpDown();
            lbl_RelativeLevel = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            lbl_Y2Unit = new System.Windows.Forms.Label();
            lbl_Y1Unit = new System.Windows.Forms.Label();
            lbl_XUnit2 = new System.Windows.Forms.Label();
            nud_RelativePosition = new System.Windows.Forms.NumericUpDown();
            lbl_RelativePosition = new System.Windows.Forms.Label();
            lbl_XUnit = new System.Windows.Forms.Label();
            nud_Position = new System.Windows.Forms.NumericUpDown();
            lbl_AbsolutePosition = new System.Windows.Forms.Label();
            btn_Cancel = new System.Windows.Forms.Button();
            panel_LevelMarkers = new System.Windows.Forms.Panel();
            panel_LineMarkers = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(nudPrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nudSecondary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativeSecondary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativePrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativePosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Position)).BeginInit();
            panel_LevelMarkers.SuspendLayout();
            panel_LineMarkers.SuspendLayout();
            SuspendLayout();
            // 
            // lbl_PrimaryAxis
            // 
            lbl_PrimaryAxis.AutoSize = true;
            lbl_PrimaryAxis.Location = new System.Drawing.Point(151, 13);
            lbl_PrimaryAxis.Name = "lbl_PrimaryAxis";
            lbl_PrimaryAxis.Size = new System.Drawing.Size(63, 13);
            lbl_PrimaryAxis.TabIndex = 0;
            lbl_PrimaryAxis.Text = "Primary Axis";
            // 
            // nudPrimary
            // 
            nudPrimary.DecimalPlaces = 5;
            nudPrimary.Location = new System.Drawing.Point(153, 39);
            nudPrimary.Name = "nudPrimary";
            nudPrimary.Size = new System.Drawing.Size(97, 20);
            nudPrimary.TabIndex = 0;
            nudPrimary.ValueChanged += nudPrimary_ValueChanged;
            nudPrimary.Enter += nudEntered;
            // 
            // nudSecondary
            // 
            nudSecondary.DecimalPlaces = 5;
            nudSecondary.Location = new System.Drawing.Point(286, 39);
            nudSecondary.Name = "nudSecondary";
            nudSecondary.Size = new System.Drawing.Size(97, 20);
            nudSecondary.TabIndex = 1;
            nudSecondary.Visible = false;
            nudSecondary.ValueChanged += nudSecondary_ValueChanged;
            nudSecondary.Enter += nudEntered;
            // 
            // lbl_SecondaryAxis
            // 
            lbl_SecondaryAxis.AutoSize = true;
            lbl_SecondaryAxis.Location = new System.Drawing.Point(283, 13);
            lbl_SecondaryAxis.Name = "lbl_SecondaryAxis";
            lbl_SecondaryAxis.Size = new System.Drawing.Size(80, 13);
            lbl_SecondaryAxis.TabIndex = 3;
            lbl_SecondaryAxis.Text = "Secondary Axis";
            lbl_SecondaryAxis.Visible = false;
            // 
            // btn_Set
            // 
            btn_Set.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btn_Set.Location = new System.Drawing.Point(273, 269);
            btn_Set.Name = "btn_Set";
            btn_Set.Size = new System.Drawing.Size(75, 23);
            btn_Set.TabIndex = 0;
            btn_Set.Text = "Set";
            btn_Set.UseVisualStyleBackColor = true;
            btn_Set.Click += btn_Set_Click;
            // 
            // nud_RelativeSecondary
            // 
            nud_RelativeSecondary.DecimalPlaces = 5;
            nud_RelativeSecondary.Location = new System.Drawing.Point(286, 76);
            nud_RelativeSecondary.Name = "nud_RelativeSecondary";
            nud_RelativeSecondary.Size = new System.Drawing.Size(97, 20);
            nud_RelativeSecondary.TabIndex = 3;
            nud_RelativeSecondary.Visible = false;
            nud_RelativeSecondary.ValueChanged += nud_RelativeSecondary_ValueChanged;
            nud_RelativeSecondary.Enter += nudEntered;
            // 
            // nud_RelativePrimary
            // 
            nud_RelativePrimary.DecimalPlaces = 5;
            nud_RelativePrimary.Location = new System.Drawing.Point(153, 76);
            nud_RelativePrimary.Name = "nud_RelativePrimary";
            nud_RelativePrimary.Size = new System.Drawing.Size(97, 20);
            nud_RelativePrimary.TabIndex = 2;
            nud_RelativePrimary.ValueChanged += nud_RelativePrimary_ValueChanged;
            nud_RelativePrimary.Enter += nudEntered;
            // 
            // lbl_RelativeLevel
            // 
            lbl_RelativeLevel.AutoSize = true;
            lbl_RelativeLevel.Location = new System.Drawing.Point(26, 80);
            lbl_RelativeLevel.Name = "lbl_RelativeLevel";
            lbl_RelativeLevel.Size = new System.Drawing.Size(121, 13);
            lbl_RelativeLevel.TabIndex = 6;
            lbl_RelativeLevel.Text = "Level Relative Marker #";
            lbl_RelativeLevel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(70, 43);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(77, 13);
            label1.TabIndex = 6;
            label1.Text = "Absolute Level";
            label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbl_Y2Unit
            // 
            lbl_Y2Unit.AutoSize = true;
            lbl_Y2Unit.Location = new System.Drawing.Point(369, 13);
            lbl_Y2Unit.Name = "lbl_Y2Unit";
            lbl_Y2Unit.Size = new System.Drawing.Size(39, 13);
            lbl_Y2Unit.TabIndex = 5;
            lbl_Y2Unit.Text = "Y2Unit";
            lbl_Y2Unit.Visible = false;
            // 
            // lbl_Y1Unit
            // 
            lbl_Y1Unit.AutoSize = true;
            lbl_Y1Unit.Location = new System.Drawing.Point(220, 13);
            lbl_Y1Unit.Name = "lbl_Y1Unit";
            lbl_Y1Unit.Size = new System.Drawing.Size(39, 13);
            lbl_Y1Unit.TabIndex = 4;
            lbl_Y1Unit.Text = "Y1Unit";
            //
            // lbl_XUnit2
            // 
            lbl_XUnit2.AutoSize = true;
            lbl_XUnit2.Location = new System.Drawing.Point(310, 56);
            lbl_XUnit2.Name = "lbl_XUnit2";
            lbl_XUnit2.Size = new System.Drawing.Size(31, 13);
            lbl_XUnit2.TabIndex = 5;
            lbl_XUnit2.Text = "Xunit";
            // 
            // nud_RelativePosition
            // 
            nud_RelativePosition.DecimalPlaces = 5;
            nud_RelativePosition.Location = new System.Drawing.Point(199, 52);
            nud_RelativePosition.Name = "nud_RelativePosition";
            nud_RelativePosition.Size = new System.Drawing.Size(105, 20);
            nud_RelativePosition.TabIndex = 1;
            nud_RelativePosition.ValueChanged += nud_RelativePosition_ValueChanged;
            nud_RelativePosition.Enter += nudEntered;
            // 
            // lbl_RelativePosition
            // 
            lbl_RelativePosition.AutoSize = true;
            lbl_RelativePosition.Location = new System.Drawing.Point(61, 56);
            lbl_RelativePosition.Name = "lbl_RelativePosition";
            lbl_RelativePosition.Size = new System.Drawing.Size(132, 13);
            lbl_RelativePosition.TabIndex = 3;
            lbl_RelativePosition.Text = "Position Relative Marker #";
            lbl_RelativePosition.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbl_XUnit
            // 
            lbl_XUnit.AutoSize = true;
            lbl_XUnit.Location = new System.Drawing.Point(310, 21);
            lbl_XUnit.Name = "lbl_XUnit";
            lbl_XUnit.Size = new System.Drawing.Size(31, 13);
            lbl_XUnit.TabIndex = 2;
            lbl_XUnit.Text = "Xunit";
            // 
            // nud_Position
            // 
            nud_Position.DecimalPlaces = 5;
            nud_Position.Location = new System.Drawing.Point(199, 17);
            nud_Position.Name = "nud_Position";
            nud_Position.Size = new System.Drawing.Size(105, 20);
            nud_Position.TabIndex = 0;
            nud_Position.ValueChanged += nud_Position_ValueChanged;
            nud_Position.Enter += nudEntered;
            // 
            // lbl_AbsolutePosition
            // 
            lbl_AbsolutePosition.AutoSize = true;
            lbl_AbsolutePosition.Location = new System.Drawing.Point(105, 21);
            lbl_AbsolutePosition.Name = "lbl_AbsolutePosition";
            lbl_AbsolutePosition.Size = new System.Drawing.Size(88, 13);
            lbl_AbsolutePosition.TabIndex = 0;
            lbl_AbsolutePosition.Text = "Absolute Position";
            lbl_AbsolutePosition.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btn_Cancel
            // 
            btn_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btn_Cancel.DialogResult = DialogResult.Cancel;
            btn_Cancel.Location = new System.Drawing.Point(358, 269);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new System.Drawing.Size(75, 23);
            btn_Cancel.TabIndex = 1;
            btn_Cancel.Text = "Cancel";
            btn_Cancel.UseVisualStyleBackColor = true;
            btn_Cancel.Click += btn_Cancel_Click;
            // 
            // panel_LevelMarkers
            // 
            panel_LevelMarkers.Controls.Add(nud_RelativeSecondary);
            panel_LevelMarkers.Controls.Add(nudPrimary);
            panel_LevelMarkers.Controls.Add(nud_RelativePrimary);
            panel_LevelMarkers.Controls.Add(lbl_PrimaryAxis);
            panel_LevelMarkers.Controls.Add(lbl_RelativeLevel);
            panel_LevelMarkers.Controls.Add(nudSecondary);
            panel_LevelMarkers.Controls.Add(label1);
            panel_LevelMarkers.Controls.Add(lbl_SecondaryAxis);
            panel_LevelMarkers.Controls.Add(lbl_Y2Unit);
            panel_LevelMarkers.Controls.Add(lbl_Y1Unit);
            panel_LevelMarkers.Location = new System.Drawing.Point(12, 12);
            panel_LevelMarkers.Name = "panel_LevelMarkers";
            panel_LevelMarkers.Size = new System.Drawing.Size(414, 133);
            panel_LevelMarkers.TabIndex = 7;
            // 
            // panel_LineMarkers
            // 
            panel_LineMarkers.Controls.Add(lbl_XUnit2);
            panel_LineMarkers.Controls.Add(nud_Position);
            panel_LineMarkers.Controls.Add(nud_RelativePosition);
            panel_LineMarkers.Controls.Add(lbl_AbsolutePosition);
            panel_LineMarkers.Controls.Add(lbl_RelativePosition);
            panel_LineMarkers.Controls.Add(lbl_XUnit);
            panel_LineMarkers.Location = new System.Drawing.Point(16, 161);
            panel_LineMarkers.Name = "panel_LineMarkers";
            panel_LineMarkers.Size = new System.Drawing.Size(410, 94);
            panel_LineMarkers.TabIndex = 8;
            // 
            // CursorDialog
            // 
            AcceptButton = btn_Set;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btn_Cancel;
            ClientSize = new System.Drawing.Size(441, 299);
            Controls.Add(panel_LineMarkers);
            Controls.Add(panel_LevelMarkers);
            Controls.Add(btn_Cancel);
            Controls.Add(btn_Set);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CursorDialog";
            Text = "Set cursor position";
            Activated += CursorDialog_Activated;
            Load += CursorDialog_Load;
            ((System.ComponentModel.ISupportInitialize)(nudPrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nudSecondary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativeSecondary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativePrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_RelativePosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Position)).EndInit();
            panel_LevelMarkers.ResumeLayout(false);
            panel_LevelMarkers.PerformLayout();
            panel_LineMarkers.ResumeLayout(false);
            panel_LineMarkers.PerformLayout();
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code

        /// <summary>flag recording whether the NumericUpDown controls are busy updating </summary>
        private bool m_fUpdatingNud;

        /// <summary>
        /// Event Handler for the loading of this form: use logic classes to initialize controls
        /// </summary>
        private void CursorDialog_Load(object sender, EventArgs e)
        {
            // The logic object receives the full, unshrunk size, since the form is only resized
            // further down.
            m_logic.SetWindowSize(this.Size.Width, this.Size.Height);
            m_logic.InitControl_LineMarkersGroupBox(panel_LineMarkers);             // initialize line markers
            m_logic.InitControl_LevelMarkersGroupBox(panel_LevelMarkers);           // initialize level markers

            // Raise the flag before the Init calls. Setting Value during initialization raises
            // ValueChanged, and the handlers would then read half-initialized ranges and write
            // into the other fields.
            m_fUpdatingNud = true;          // ignore events while initializing controls, as that could cause loops
            m_logic.InitControls_PrimaryAxis(nudPrimary, lbl_Y1Unit, lbl_PrimaryAxis);
            m_logic.InitControls_SecondaryAxis(nudSecondary, lbl_Y2Unit, lbl_SecondaryAxis);
            // The secondary field is filled from the primary field, so the primary must be
            // initialized before this call.
            m_logic.InitSecondaryValue(nudPrimary, nudSecondary);
            m_logic.InitControls_RelativeLevel(nud_RelativePrimary, nud_RelativeSecondary, lbl_RelativeLevel);
            m_logic.InitControls_AbsolutePosition(nud_Position, lbl_XUnit);
            m_logic.InitControls_RelativePosition(nud_RelativePosition, lbl_RelativePosition, lbl_XUnit2);

            m_fUpdatingNud = false;         // handle events again now that the controls are initialized

            // Size this accordingly to size of panel.
            if (m_mode == Mode.LEVEL_MARKER_MODE)
            {
                // Each mode shows only one panel, so the form shrinks by the height of the panel
                // that is not used. The panels' Visible state is set by the logic's Init calls
                // above.
                this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - panel_LineMarkers.Size.Height);
            }
            else
            {
                // In line mode the line panel moves up into the level panel's place before the
                // form is shortened, so it is not cut off.
                panel_LineMarkers.Location = panel_LevelMarkers.Location; // use same location as the level markers panel
                this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - panel_LevelMarkers.Size.Height);
            }
        }

        /// <summary>
        /// invoked when the "Set" button is pressed: 
        /// </summary>
        private void btn_Set_Click(object sender, EventArgs e)
        {
            // Focus moves off the NUD first so that text the user typed but has not yet confirmed
            // is parsed into Value before it is read.
            btn_Set.Focus();        // move focus away from the NUD controls so their typed text is committed first
            if (m_mode == Mode.LEVEL_MARKER_MODE)
            {
                // Only the absolute field is passed. The relative fields affect the result only
                // through their sync into that field.
                m_logic.UpdateMarkerPosition(nudPrimary);
            }
            else
            {
                m_logic.UpdateMarkerPosition(nud_Position);
            }
            // The caller reads this field rather than DialogResult. Closing with Escape or the
            // title-bar close button leaves it unchanged.
            result = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// invoked when the "Cancel" button is pressed
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            result = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// invoked when the value in the primary NUD control changes
        /// </summary>
        private void nudPrimary_ValueChanged(object sender, EventArgs e)
        {
            // Every handler sets this flag before it writes to another field and clears it
            // afterwards. The handler of the field being written then returns at once, so the
            // linked fields never set each other off in a loop.
            if (!m_fUpdatingNud)
            {
                m_fUpdatingNud = true;
                {
                    // Maps the primary value onto a 0..1 fraction of its range so the other fields
                    // can be set to the same fraction of their own ranges. Example: Minimum -10,
                    // Maximum 10, Value 5 gives (5 - -10) / 20 = 0.75. If Minimum equals Maximum
                    // the division throws a DivideByZeroException.
                    decimal newPrimaryVal =     // convert primary value into fraction [0,1]
                                (nudPrimary.Value - nudPrimary.Minimum) / (nudPrimary.Maximum - nudPrimary.Minimum);

                    if (m_logic.m_fShowY2)      // if secondary is enabled, keep it in sync
                    {
                        m_logic.InitSecondaryValue(nudPrimary, nudSecondary);
                    }

                    if (nud_RelativePrimary.Enabled)        // if the relative level is enabled, update its value too
                    {
                        decimal newRelativePrimaryVal = nud_RelativePrimary.Minimum + // convert to relative primary value
                                                        newPrimaryVal * (nud_RelativePrimary.Maximum - nud_RelativePrimary.Minimum);
                        // Setting Value outside Minimum..Maximum throws
                        // ArgumentOutOfRangeException. The fraction keeps the result in range only
                        // while the primary value lies inside its own range.
                        nud_RelativePrimary.Value = newRelativePrimaryVal;

                        if (m_logic.m_fShowY2)              // if secondary is enabled, keep it in sync too
                        {
                            m_logic.InitSecondaryValue(nud_RelativePrimary, nud_RelativeSecondary);
                        }
                    }
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>
        /// invoked when the value in the secondary NUD control changes
        /// </summary>
        private void nudSecondary_ValueChanged(object sender, EventArgs e)
        {
            if (!m_fUpdatingNud)
            {
                m_fUpdatingNud = true;
                {
                    // The secondary value becomes a 0..1 fraction of its range, and that same
                    // fraction is applied to the primary, relative primary and relative secondary
                    // ranges. Example: secondary range 0..100 with Value 25 gives 0.25, so primary
                    // range -40..0 becomes -30.
                    decimal newSecondaryVal =     // convert secondary value into fraction [0,1]
                                (nudSecondary.Value - nudSecondary.Minimum) / (nudSecondary.Maximum - nudSecondary.Minimum);
                    decimal newPrimaryVal = nudPrimary.Minimum +     // convert fraction into primary value
                                newSecondaryVal * (nudPrimary.Maximum - nudPrimary.Minimum);
                    nudPrimary.Value = newPrimaryVal;

                    if (nud_RelativePrimary.Enabled)    // if the relative level control is enabled, update its value too
                    {
                        decimal newRelativePrimaryVal = nud_RelativePrimary.Minimum + // convert to relative primary value
                                                        newSecondaryVal * (nud_RelativePrimary.Maximum - nud_RelativePrimary.Minimum);
                        nud_RelativePrimary.Value = newRelativePrimaryVal;

                        decimal newRelativeSecondaryVal = nud_RelativeSecondary.Minimum + // convert to relative Secondary value
                                                        newSecondaryVal * (nud_RelativeSecondary.Maximum - nud_RelativeSecondary.Minimum);
                        nud_RelativeSecondary.Value = newRelativeSecondaryVal;
                    }
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>Invoked when a key is pressed
        /// Closes the dialog when the Escape key is pressed </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the dialog without setting result, so result keeps its default value.
            if (keyData.Equals(Keys.Escape))
            {
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Invoked when the value in the Absolute Position NUD control changes
        /// </summary>
        private void nud_Position_ValueChanged(object sender, EventArgs e)
        {
            // The relative field is only updated while it is enabled. A disabled relative field
            // still holds the offset from its last update.
            if (!m_fUpdatingNud && nud_RelativePosition.Enabled)
            {
                m_fUpdatingNud = true;
                {
                    // Relative position = absolute position minus the other marker's position.
                    // Example: absolute 1550.2, other marker 1549.7, relative 0.5. The arithmetic
                    // goes through double and back to decimal, so five-place values can pick up
                    // rounding error.
                    decimal relative_value = (decimal)((double)nud_Position.Value - m_logic.m_otherMarkerPosition);
                    m_logic.SetNudValue(nud_RelativePosition, relative_value);
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>
        /// Invoked when the value in the Relative Position NUD control changes
        /// </summary>
        private void nud_RelativePosition_ValueChanged(object sender, EventArgs e)
        {
            if (!m_fUpdatingNud)
            {
                m_fUpdatingNud = true;
                {
                    // Absolute position = relative offset plus the other marker's position. This
                    // handler has no Enabled check, unlike the absolute-position handler.
                    decimal absolute_value = (decimal)((double)nud_RelativePosition.Value + m_logic.m_otherMarkerPosition);
                    m_logic.SetNudValue(nud_Position, absolute_value);
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>
        /// Invoked when the value in the relative primary NUD control changes
        /// </summary>
        private void nud_RelativePrimary_ValueChanged(object sender, EventArgs e)
        {
            if (!m_fUpdatingNud)
            {
                m_fUpdatingNud = true;
                {
                    // Relative primary and relative secondary are kept in step with the absolute
                    // fields through the same 0..1 fraction of each field's range, not by adding
                    // an offset.
                    decimal newRelativePrimaryVal =     // convert primary value into fraction [0,1]
                                (nud_RelativePrimary.Value - nud_RelativePrimary.Minimum) / (nud_RelativePrimary.Maximum - nud_RelativePrimary.Minimum);

                    decimal newPrimaryVal = nudPrimary.Minimum +     // convert to absolute primary value
                                                    newRelativePrimaryVal * (nudPrimary.Maximum - nudPrimary.Minimum);
                    nudPrimary.Value = newPrimaryVal;

                    if (m_logic.m_fShowY2)      // if secondary is enabled, keep it in sync
                    {
                        decimal newRelativeSecondaryVal = nud_RelativeSecondary.Minimum +     // convert to Secondary value
                                                        newRelativePrimaryVal * (nud_RelativeSecondary.Maximum - nud_RelativeSecondary.Minimum);
                        nud_RelativeSecondary.Value = newRelativeSecondaryVal;

                        decimal newSecondaryVal = nudSecondary.Minimum +     // convert to absolute Secondary value
                                                        newRelativePrimaryVal * (nudSecondary.Maximum - nudSecondary.Minimum);
                        nudSecondary.Value = newSecondaryVal;
                    }
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>
        /// Invoked when the value in the relative secondary NUD control changes
        /// </summary>
        private void nud_RelativeSecondary_ValueChanged(object sender, EventArgs e)
        {
            if (!m_fUpdatingNud)
            {
                m_fUpdatingNud = true;
                {
                    // This fraction drives all three other level fields. If the relative secondary
                    // range is empty, the division throws.
                    decimal newRelativeSecondaryVal =     // convert secondary value into fraction [0,1]
                                (nud_RelativeSecondary.Value - nud_RelativeSecondary.Minimum) / (nud_RelativeSecondary.Maximum - nud_RelativeSecondary.Minimum);

                    decimal newRelativePrimaryVal = nud_RelativePrimary.Minimum +     // convert to relative primary value
                                                    newRelativeSecondaryVal * (nud_RelativePrimary.Maximum - nud_RelativePrimary.Minimum);
                    nud_RelativePrimary.Value = newRelativePrimaryVal;

                    decimal newPrimaryVal = nudPrimary.Minimum +     // convert to absolute primary value
                                                    newRelativeSecondaryVal * (nudPrimary.Maximum - nudPrimary.Minimum);
                    nudPrimary.Value = newPrimaryVal;

                    decimal newSecondaryVal = nudSecondary.Minimum +     // convert to absolute Secondary value
                                                    newRelativeSecondaryVal * (nudSecondary.Maximum - nudSecondary.Minimum);
                    nudSecondary.Value = newSecondaryVal;
                }
                m_fUpdatingNud = false;
            }
        }

        /// <summary>Invoked when the user enters the NUD control
        /// selects all the text in the NUD control </summary>
        private void nudEntered(object sender, EventArgs e)
        {
            NumericUpDown parent = sender as NumericUpDown;
            if (null != parent)
            {
                // Selecting all the text lets a typed value replace the old one instead of being
                // inserted into it.
                parent.Select(0, parent.Text.Length);
            }
        }

        /// <summary>Invoked when this dialog is activated
        /// Ensures that the appropriate NUD control gets focus so that "Enter" key works for counts as "Set" button press. </summary>
        private void CursorDialog_Activated(object sender, EventArgs e)
        {
            // Focus goes to the absolute field of the panel that is showing, so Enter applies that
            // field through AcceptButton.
            if (panel_LineMarkers.Visible)
                nud_Position.Select();
            else
                nudPrimary.Select();
        }
    }
}
