/*
 * Edits the range, grid density, lock and tick-mark choice of one axis through an
 * AxisOptionDialog_Logic that must be assigned before the form loads. Load hands the controls to
 * the logic to fill, with m_fUpdatingNud set so that the resulting ValueChanged events are
 * ignored. Afterwards each edit goes to the logic. The minimum, maximum and grid density handler
 * also records the edited control in m_curModifiedNud. OK reads that record to choose between the
 * min/max pair and the center/span pair, then writes back the remaining settings. Cancel only
 * notifies the logic.
 */
using System;
using System.Windows.Forms;

namespace DataPlot
{
    /// <summary>
    /// Dialog for the range, grid density, tick marks and lock of one axis. The values and their
    /// conversions live in AxisOptionDialog_Logic; the range is given either as minimum and
    /// maximum or as center and span, whichever pair was edited last.
    /// </summary>
    public class AxisOptionDialog : Form
    {
        /// <summary>Logic that holds the axis values; set before the dialog is shown.</summary>
        public AxisOptionDialog_Logic m_logic;

        // Set while the controls are filled, so their change events do not count as user edits.
        private bool m_fUpdatingNud;

        private Label lbl_Min;
        private Label lbl_Max;
        private Label lbl_Division;
        private Label lbl_Center;
        private Label lbl_Span;
        private Label lbl_GridDensity;
        private Label lbl_MinUnit;
        private Label lbl_MaxUnit;
        private Label lbl_DivisionUnit;
        private Label lbl_CenterUnit;
        private Label lbl_SpanUnit;
        private NumericUpDown nud_Min;
        private NumericUpDown nud_Max;
        private NumericUpDown nud_Division;
        private NumericUpDown nud_Center;
        private NumericUpDown nud_Span;
        private NumericUpDown nud_GridDensity;
        private CheckBox cb_LockedAxis;
        private RadioButton rb_ShowMinMax;
        private RadioButton rb_ShowTickMarks;
        private Button btn_OK;
        private Button btn_Cancel;

        private System.ComponentModel.Container components;

        public AxisOptionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The finally block lets base.Dispose run even if disposing the components throws.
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
            lbl_Min = new System.Windows.Forms.Label();
            lbl_Max = new System.Windows.Forms.Label();
            lbl_Division = new System.Windows.Forms.Label();
            lbl_Center = new System.Windows.Forms.Label();
            lbl_Span = new System.Windows.Forms.Label();
            lbl_GridDensity = new System.Windows.Forms.Label();
            lbl_MinUnit = new System.Windows.Forms.Label();
            lbl_MaxUnit = new System.Windows.Forms.Label();
            lbl_DivisionUnit = new System.Windows.Forms.Label();
            lbl_CenterUnit = new System.Windows.Forms.Label();
            lbl_SpanUnit = new System.Windows.Forms.Label();
            nud_Min = new CultureInvariantNumericUpDown();
            nud_Max = new CultureInvariantNumericUpDown();
            nud_Division = new CultureInvariantNumericUpDown();
            nud_Center = new CultureInvariantNumericUpDown();
            nud_Span = new CultureInvariantNumericUpDown();
            nud_GridDensity = new CultureInvariantNumericUpDown();
            cb_LockedAxis = new System.Windows.Forms.CheckBox();
            rb_ShowMinMax = new System.Windows.Forms.RadioButton();
            rb_ShowTickMarks = new System.Windows.Forms.RadioButton();
            btn_OK = new System.Windows.Forms.Button();
            btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(nud_Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Division)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Center)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Span)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nud_GridDensity)).BeginInit();
            SuspendLayout();
            // 
            // lbl_Min
            // 
            lbl_Min.AutoSize = true;
            lbl_Min.Location = new System.Drawing.Point(12, 16);
            lbl_Min.Name = "lbl_Min";
            lbl_Min.Text = "Minimum";
            // 
            // nud_Min
            // 
            nud_Min.DecimalPlaces = 4;
            nud_Min.Location = new System.Drawing.Point(100, 12);
            nud_Min.Name = "nud_Min";
            nud_Min.Size = new System.Drawing.Size(120, 20);
            nud_Min.TabIndex = 0;
            nud_Min.ValueChanged += new System.EventHandler(nud_MinMax_ValueChanged);
            // 
            // lbl_MinUnit
            // 
            lbl_MinUnit.AutoSize = true;
            lbl_MinUnit.Location = new System.Drawing.Point(226, 16);
            lbl_MinUnit.Name = "lbl_MinUnit";
            // 
            // lbl_Max
            // 
            lbl_Max.AutoSize = true;
            lbl_Max.Location = new System.Drawing.Point(12, 42);
            lbl_Max.Name = "lbl_Max";
            lbl_Max.Text = "Maximum";
            // 
            // nud_Max
            // 
            nud_Max.DecimalPlaces = 4;
            nud_Max.Location = new System.Drawing.Point(100, 38);
            nud_Max.Name = "nud_Max";
            nud_Max.Size = new System.Drawing.Size(120, 20);
            nud_Max.TabIndex = 1;
            nud_Max.ValueChanged += new System.EventHandler(nud_MinMax_ValueChanged);
            // 
            // lbl_MaxUnit
            // 
            lbl_MaxUnit.AutoSize = true;
            lbl_MaxUnit.Location = new System.Drawing.Point(226, 42);
            lbl_MaxUnit.Name = "lbl_MaxUnit";
            // 
            // lbl_Division
            // 
            lbl_Division.AutoSize = true;
            lbl_Division.Location = new System.Drawing.Point(12, 68);
            lbl_Division.Name = "lbl_Division";
            lbl_Division.Text = "Division";
            // 
            // nud_Division
            // 
            nud_Division.DecimalPlaces = 4;
            nud_Division.Enabled = false;
            nud_Division.Location = new System.Drawing.Point(100, 64);
            nud_Division.Name = "nud_Division";
            nud_Division.Size = new System.Drawing.Size(120, 20);
            nud_Division.TabIndex = 2;
            // 
            // lbl_DivisionUnit
            // 
            lbl_DivisionUnit.AutoSize = true;
            lbl_DivisionUnit.Location = new System.Drawing.Point(226, 68);
            lbl_DivisionUnit.Name = "lbl_DivisionUnit";
            // 
            // lbl_Center
            // 
            lbl_Center.AutoSize = true;
            lbl_Center.Location = new System.Drawing.Point(12, 104);
            lbl_Center.Name = "lbl_Center";
            lbl_Center.Text = "Center";
            // 
            // nud_Center
            // 
            nud_Center.DecimalPlaces = 4;
            nud_Center.Location = new System.Drawing.Point(100, 100);
            nud_Center.Name = "nud_Center";
            nud_Center.Size = new System.Drawing.Size(120, 20);
            nud_Center.TabIndex = 3;
            nud_Center.ValueChanged += new System.EventHandler(nud_Center_ValueChanged);
            // 
            // lbl_CenterUnit
            // 
            lbl_CenterUnit.AutoSize = true;
            lbl_CenterUnit.Location = new System.Drawing.Point(226, 104);
            lbl_CenterUnit.Name = "lbl_CenterUnit";
            // 
            // lbl_Span
            // 
            lbl_Span.AutoSize = true;
            lbl_Span.Location = new System.Drawing.Point(12, 130);
            lbl_Span.Name = "lbl_Span";
            lbl_Span.Text = "Span";
            // 
            // nud_Span
            // 
            nud_Span.DecimalPlaces = 4;
            nud_Span.Location = new System.Drawing.Point(100, 126);
            nud_Span.Name = "nud_Span";
            nud_Span.Size = new System.Drawing.Size(120, 20);
            nud_Span.TabIndex = 4;
            nud_Span.ValueChanged += new System.EventHandler(nud_Span_ValueChanged);
            // 
            // lbl_SpanUnit
            // 
            lbl_SpanUnit.AutoSize = true;
            lbl_SpanUnit.Location = new System.Drawing.Point(226, 130);
            lbl_SpanUnit.Name = "lbl_SpanUnit";
            // 
            // lbl_GridDensity
            // 
            lbl_GridDensity.AutoSize = true;
            lbl_GridDensity.Location = new System.Drawing.Point(12, 166);
            lbl_GridDensity.Name = "lbl_GridDensity";
            lbl_GridDensity.Text = "Grid Density";
            // 
            // nud_GridDensity
            // 
            nud_GridDensity.Location = new System.Drawing.Point(100, 162);
            nud_GridDensity.Name = "nud_GridDensity";
            nud_GridDensity.Size = new System.Drawing.Size(120, 20);
            nud_GridDensity.TabIndex = 5;
            nud_GridDensity.ValueChanged += new System.EventHandler(nud_MinMax_ValueChanged);
            // 
            // rb_ShowMinMax
            // 
            rb_ShowMinMax.AutoSize = true;
            rb_ShowMinMax.Location = new System.Drawing.Point(15, 196);
            rb_ShowMinMax.Name = "rb_ShowMinMax";
            rb_ShowMinMax.TabIndex = 6;
            rb_ShowMinMax.Text = "Show Min/Max";
            // 
            // rb_ShowTickMarks
            // 
            rb_ShowTickMarks.AutoSize = true;
            rb_ShowTickMarks.Location = new System.Drawing.Point(140, 196);
            rb_ShowTickMarks.Name = "rb_ShowTickMarks";
            rb_ShowTickMarks.TabIndex = 7;
            rb_ShowTickMarks.Text = "Show Tick Marks";
            // 
            // cb_LockedAxis
            // 
            cb_LockedAxis.AutoSize = true;
            cb_LockedAxis.Location = new System.Drawing.Point(15, 224);
            cb_LockedAxis.Name = "cb_LockedAxis";
            cb_LockedAxis.TabIndex = 8;
            cb_LockedAxis.Text = "Lock Axis";
            // 
            // btn_OK
            // 
            btn_OK.Location = new System.Drawing.Point(100, 256);
            btn_OK.Name = "btn_OK";
            btn_OK.Size = new System.Drawing.Size(75, 23);
            btn_OK.TabIndex = 9;
            btn_OK.Text = "OK";
            btn_OK.Click += new System.EventHandler(btn_OK_Click);
            // 
            // btn_Cancel
            // 
            btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btn_Cancel.Location = new System.Drawing.Point(185, 256);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new System.Drawing.Size(75, 23);
            btn_Cancel.TabIndex = 10;
            btn_Cancel.Text = "Cancel";
            btn_Cancel.Click += new System.EventHandler(btn_Cancel_Click);
            // 
            // AxisOptionDialog
            // 
            AcceptButton = btn_OK;
            CancelButton = btn_Cancel;
            ClientSize = new System.Drawing.Size(300, 292);
            Controls.Add(lbl_Min);
            Controls.Add(nud_Min);
            Controls.Add(lbl_MinUnit);
            Controls.Add(lbl_Max);
            Controls.Add(nud_Max);
            Controls.Add(lbl_MaxUnit);
            Controls.Add(lbl_Division);
            Controls.Add(nud_Division);
            Controls.Add(lbl_DivisionUnit);
            Controls.Add(lbl_Center);
            Controls.Add(nud_Center);
            Controls.Add(lbl_CenterUnit);
            Controls.Add(lbl_Span);
            Controls.Add(nud_Span);
            Controls.Add(lbl_SpanUnit);
            Controls.Add(lbl_GridDensity);
            Controls.Add(nud_GridDensity);
            Controls.Add(rb_ShowMinMax);
            Controls.Add(rb_ShowTickMarks);
            Controls.Add(cb_LockedAxis);
            Controls.Add(btn_OK);
            Controls.Add(btn_Cancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AxisOptionDialog";
            ShowInTaskbar = false;
            Load += new System.EventHandler(AxisOptionDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(nud_Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Division)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Center)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_Span)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nud_GridDensity)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        /// <summary>
        /// Fills the controls from the logic; the grid density goes first, because the division
        /// size is computed from it.
        /// </summary>
        private void AxisOptionDialog_Load(object sender, EventArgs e)
        {
            // Registering the controls writes their values and raises ValueChanged. The flag,
            // cleared at the end of Load, makes the handlers drop those events.
            m_fUpdatingNud = true;
            m_logic.RegisterGridDensitySelector(nud_GridDensity);
            m_logic.RegisterMinMaxSelectors(nud_Min, nud_Max, nud_Division);
            m_logic.RegisterCenterSpanSelectors(nud_Center, nud_Span);
            m_logic.InitControl_LockedAxis(cb_LockedAxis);
            m_logic.InitControl_ShowMinMax(rb_ShowMinMax);
            m_logic.InitControl_ShowTickMarks(rb_ShowTickMarks);

            // Minimum, maximum, center and span share one unit. The division has its own unit.
            string unit = m_logic.GetUnitString();
            lbl_MinUnit.Text = unit;
            lbl_MaxUnit.Text = unit;
            lbl_CenterUnit.Text = unit;
            lbl_SpanUnit.Text = unit;
            lbl_DivisionUnit.Text = m_logic.GetDivisionUnitString();
            m_fUpdatingNud = false;
        }

        private void nud_MinMax_ValueChanged(object sender, EventArgs e)
        {
            if (m_fUpdatingNud || null == m_logic)
            {
                return;
            }
            // The grid density control is also wired to this handler. After a grid density edit,
            // OK therefore takes the range from minimum and maximum.
            m_logic.m_curModifiedNud = (NumericUpDown)sender;
            // The division control is passed in so the logic can refresh the derived division size
            // after the edit.
            m_logic.UpdateMinMaxControls(nud_Min, nud_Max, nud_GridDensity, nud_Division);
        }

        private void nud_Center_ValueChanged(object sender, EventArgs e)
        {
            if (m_fUpdatingNud || null == m_logic)
            {
                return;
            }
            m_logic.OnUserChangeCenterValue(nud_Center, nud_Span);
        }

        private void nud_Span_ValueChanged(object sender, EventArgs e)
        {
            if (m_fUpdatingNud || null == m_logic)
            {
                return;
            }
            m_logic.OnUserChangeSpanValue(nud_Center, nud_Span);
        }

        /// <summary>
        /// Hands the values back to the logic. A range last edited through center or span is
        /// taken from those, any other from minimum and maximum.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            // If the user last touched span, for example, OK takes the range from center and span.
            // If the last edited control was minimum, maximum or grid density, it takes the range
            // from minimum and maximum.
            if (m_logic.m_curModifiedNud == nud_Center || m_logic.m_curModifiedNud == nud_Span)
            {
                m_logic.SetDisplayRange_CenterSpan(nud_Center.Value, nud_Span.Value);
            }
            else
            {
                m_logic.SetDisplayRange_MinMax((double)nud_Min.Value, (double)nud_Max.Value, (int)nud_GridDensity.Value);
            }
            // The grid density is written after the range on both paths.
            m_logic.SetGridDensity(nud_GridDensity.Value);
            m_logic.SetLockedAxis(cb_LockedAxis.Checked);
            m_logic.SetShowTickMarks(rb_ShowTickMarks.Checked);
            // btn_OK has no DialogResult of its own, unlike btn_Cancel, so the result is set here.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Escape reaches this handler through CancelButton. Closing from the title bar does
            // not, so OnCancel is not called in that case.
            m_logic.OnCancel();
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
