/*
 * Collects the settings for a long-term tracking run: an x-axis range, a threshold, a minimum
 * strength, an array size, an average count, a list of positions and a set of parameters to
 * enable. Callers show or hide each option panel through the Query flags, then call UpdateDisplay
 * so that only the shown panels are placed in the flow layout. Range and threshold input go to two
 * controller objects built in the constructor. The threshold controller reads and writes this
 * panel's threshold through delegates, so both sides share one value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using FTSGUIController;
using FTSGUIController.LongTermTracking;
using RalleLin.Formatting;
using RalleLin.LongTermTracking.Parameters;

namespace FTSGUI
{
    internal class LongTermParameterSetupPanel : UserControl, ILongTermParameterQuery
    {
        #region Inner data members
        protected RalleLin.IDisplay m_display;
        protected TraceXRangeControllerWithDisplayButtons m_rangeInputController;
        protected ThresholdSelectorController m_thresholdInputController;
        #endregion

        #region Construction
        public LongTermParameterSetupPanel(RalleLin.ITraceCollection traces)
        {
            // Required for Windows Forms designer support
            InitializeComponent();

            // Disable all parameter-inputs that are not needed for the selected Operation Mode
            QueryArraySize = false;
            // Each flag hides a panel through its Visible property; a caller turns on the ones it
            // needs and then calls UpdateDisplay, which is what places them in the layout.
            QueryAverageNum = false;
            QueryThreshold = false;
            QueryMinStrength = false;
            QueryXAxisRange = false;
            QueryPositions = false;

            //Setup x-axis range input functionality
            m_rangeInputController = new TraceXRangeControllerWithDisplayButtons(nud_LowX, nud_HighX, combo_XAxisUnit, btn_GetXAxisRangeFromDisplay, btn_GetXAxisRangeFromMarkers, traces);

            //Setup threshold input functionality
            m_thresholdInputController = new ThresholdSelectorController(delegate() { return CurrentThreshold; });
            m_thresholdInputController.RegisterThresholdSelector(nud_Threshold);
            m_thresholdInputController.RegisterThresholdUnitLabel(lbl_YAxisUnit);
            // The change callback writes into CurrentThreshold and the getter passed above reads
            // from it, so the controller and this panel share the value held in m_threshold.
            m_thresholdInputController.OnThresholdChanged += new ThresholdChangedNotification(delegate(RalleLin.PhysicalValue newThreshold) { CurrentThreshold = newThreshold; });
        }

        /// <summary>
        /// Stores the display and passes the same instance to both the threshold controller and the
        /// range controller.
        /// </summary>
        public virtual void RegisterDisplay(RalleLin.IDisplay display)
        {
            m_display = display;
            m_thresholdInputController.RegisterDisplay(display);
            m_rangeInputController.RegisterDisplay(display);
        }
        #endregion

        #region Methods for the use by external program entites like dialogs
        /// <summary>
        /// Each Query flag is the Visible state of its panel, with no separate field; changing one
        /// does not rearrange the layout until UpdateDisplay runs.
        /// </summary>
        public virtual bool QueryXAxisRange { get { return panel_QueryXAxisRange.Visible; } set { panel_QueryXAxisRange.Visible = value; } }
        public virtual bool QueryThreshold { get { return panel_QueryThreshold.Visible; } set { panel_QueryThreshold.Visible = value; } }
        public virtual bool QueryMinStrength { get { return panel_QueryStrength.Visible; } set { panel_QueryStrength.Visible = value; } }
        public virtual bool QueryArraySize { get { return panel_QueryArraySize.Visible; } set { panel_QueryArraySize.Visible = value; } }
        public virtual bool QueryAverageNum { get { return panel_QueryAverageNum.Visible; } set { panel_QueryAverageNum.Visible = value; } }
        public virtual bool QueryPositions { get { return panel_QueryPositions.Visible; } set { panel_QueryPositions.Visible = value; } }

        /// <summary>
        /// Gets the X Axis-Range selected for this analysis
        /// </summary>
        public virtual RalleLin.XAxisRange GetSelectedXAxisRange()
        {
            return m_rangeInputController.GetSelectedRange();
        }

        /// <summary>
        /// Sets the given X Axis-Range for this analysis
        /// </summary>
        public virtual void SetupXAxisRange(RalleLin.XAxisRange availableRange, RalleLin.XAxisRange selectedRange)
        {
            // The view defaults to interferogram and becomes spectrum only when the available
            // range's unit is a legal spectrum x-axis unit; the selected range's unit is not
            // checked here.
            RalleLin.DisplayView view = RalleLin.DisplayView.Interferogram;
            if (RalleLin.UnitProperties.IsLegalSpectrumXaxisUnit(availableRange.Unit))
            {
                view = RalleLin.DisplayView.Spectrum;
            }
            m_rangeInputController.SetRange(availableRange, selectedRange);
            m_rangeInputController.InitUnitSelector(selectedRange.Unit, view);
        }

        public virtual RalleLin.PhysicalValue SelectedThreshold
        {
            get { return m_thresholdInputController.CurrentThreshold; }
            // Stores the value in the field that the controller's getter delegate reads, then asks
            // the controller to refresh the shown threshold.
            set { CurrentThreshold = value; m_thresholdInputController.UpdateDisplayedThreshold(); }
        }

        public virtual double SelectedMinStrength_dB
        {
            get { return (double)nud_MinStrength.Value; }
            // The value must lie within the control's range: Minimum keeps its default of 0 and
            // Maximum is set in the designer, and NumericUpDown throws ArgumentOutOfRangeException
            // outside that range.
            set { nud_MinStrength.Value = (decimal)value; }
        }
        public virtual uint SelectedArraySize
        {
            // The control shows no decimal places, so the cast from decimal yields the whole
            // number shown.
            get { return (uint)nud_ArraySize.Value; }
            set { nud_ArraySize.Value = (decimal)value; }
        }

        public virtual uint SelectedAverageNum
        {
            get { return (uint)nud_Averages.Value; }
            set { nud_Averages.Value = (decimal)value; }
        }

        public virtual List<double> SelectedPositions
        {
            get

            {
                // Copies the values into a new list on each call, so edits to the returned list do
                // not reach the grid; the setter must have run first, since it creates the binding
                // list.
                List<double> positionlist = new List<double>();
                foreach (InputPosition position in m_positionBindingList)
                {

                    positionlist.Add(position.Position);
                }
                return positionlist;
            }

            set
            {
                // Builds one text column bound by name to InputPosition.Position; with
                // AutoGenerateColumns off, this is the only column the grid shows.
                DataGridViewTextBoxColumn positioncolumn = new DataGridViewTextBoxColumn();
                positioncolumn.DataPropertyName = "Position";
                positioncolumn.HeaderText = "Position";
                GridView_Positions.AutoGenerateColumns = false;
                GridView_Positions.Columns.Clear();
                GridView_Positions.Columns.Add(positioncolumn);
                // A fresh binding list replaces any earlier one, so positions entered before are
                // dropped; for input {1.5, 2.0} the grid shows two rows in that order.
                this.m_positionBindingList = new BindingList<InputPosition>();
                foreach (double position in value)
                {
                        m_positionBindingList.Add(new InputPosition(position));
                }
                // Binding to a BindingList lets the later Add and RemoveAt calls from the buttons
                // update the grid rows without rebinding.
                GridView_Positions.DataSource = m_positionBindingList;


            }
        }


        /// <summary>
        /// Sets and Gets the parameters
        /// </summary>
        /// <remarks>All parameters from the given collection are enabled in the result of get</remarks>
        public virtual LinkedList<ParameterIdentifyer> Parameters
        {
            get
            {
                LinkedList<ParameterIdentifyer> retVal = new LinkedList<ParameterIdentifyer>();
                int index = 0;
                // The setter fills Items and checkBoxes in step, so index i of one matches index i
                // of the other.
                if (0 < checkedListBox_Parameters.Items.Count)
                {
                    do
                    {
                        ParameterIdentifyer param = (checkedListBox_Parameters.Items[index] as ParameterIdentifyer);
                        // The enabled state comes from the overlaid check box, not from the
                        // CheckedListBox's own check state. It is written into the stored
                        // parameter object itself, so the returned list holds the same objects
                        // that were set.
                        param.Enabled = checkBoxes[index].Checked;
                        retVal.AddLast(param);
                        index++;
                    }
                    while (index < checkedListBox_Parameters.Items.Count);
                }
                return retVal;
            }
            set
            {
                // Removes the check boxes overlaid by the previous call along with the items,
                // before both are rebuilt.
                this.checkedListBox_Parameters.Controls.Clear();
                this.checkedListBox_Parameters.Items.Clear();
                this.checkBoxes = new CheckBox[value.Count];
                int index = 0;
                bool allSelected = true;
                bool noneSelected = true;
                foreach (ParameterIdentifyer param in value)
                {
                    checkBoxes[index] = new System.Windows.Forms.CheckBox();
                    checkBoxes[index].Text = string.Empty;
                    checkBoxes[index].Checked = param.Enabled;
                    checkBoxes[index].Height = checkedListBox_Parameters.ItemHeight;
                    checkBoxes[index].Width = 15;
                    // Each box is one item high and sits at the left edge of its row; with an
                    // ItemHeight of 15, the item at index 2 gets its box at y = 30.
                    System.Drawing.Point location = new System.Drawing.Point(0, checkedListBox_Parameters.ItemHeight * index);
                    checkBoxes[index].Location = location;

                    System.Windows.Forms.CheckBox checkbox = checkBoxes[index];
                    checkedListBox_Parameters.Controls.Add(checkbox);
                    checkedListBox_Parameters.Items.Add(param);
                    // Tracks whether every parameter is enabled and whether none is, for setting
                    // the select-all box below.
                    allSelected = allSelected && param.Enabled;
                    noneSelected = noneSelected && (!param.Enabled);
                    ++index;
                }
                // A mixed set leaves the select-all box as it was. For an empty collection both
                // flags stay true, so the box is set true and then false. A change fires
                // check_CheckAll_CheckedChanged, which sets every box to that state; in the all or
                // none case the boxes already match.
                if (allSelected)
                {
                    check_CheckAll.Checked = true;
                }
                if (noneSelected)
                {
                    check_CheckAll.Checked = false;
                }
            }
        }

        public virtual RalleLin.Unit PositionsUnit
        {
            set
            {
                m_selectedPositionsUnit = value;
                // A null unit is stored as given, but the label shows the formatting of a NoUnit
                // instead.
                if (null != value)
                {
                    label_xAxisUnit.Text = RalleLin.Formatting.NumberFormat.FormatUnit(value);
                }
                else
                {
                    label_xAxisUnit.Text = RalleLin.Formatting.NumberFormat.FormatUnit(new RalleLin.NoUnit());
                }
            }
            get
            {
                return m_selectedPositionsUnit;
            }

        }

        public virtual string MinStrengthName
        {
            set { this.lbl_MinStrength.Text = value; }
            get { return lbl_MinStrength.Text; }
        }

        public virtual string ArraySizeName
        {
            set { this.lbl_ArraySize.Text = value; }
            get { return lbl_ArraySize.Text; }
        }
        #endregion

        public virtual void UpdateDisplay()
        {
            // Clears the flow layout and adds back only the panels whose Visible flag is set. The
            // order of the adds below is the order the panels flow in, which differs from the
            // designer order.
            optionsLayoutPanel.Controls.Clear();
            int visibleCount = 0;
            if (panel_QueryXAxisRange.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryXAxisRange);
                ++visibleCount;
            }
            if (panel_QueryThreshold.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryThreshold);
                ++visibleCount;
            }
            if (panel_QueryStrength.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryStrength);
                ++visibleCount;
            }
            if (panel_QueryAverageNum.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryAverageNum);
                ++visibleCount;
            }
            if (panel_QueryPositions.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryPositions);
                ++visibleCount;
            }
            if (panel_QueryArraySize.Visible)
            {
                optionsLayoutPanel.Controls.Add(panel_QueryArraySize);
                ++visibleCount;
            }

            // With no visible panel, the No Options label is moved into the flow layout, where it
            // stays until the next Clear; otherwise it is hidden.
            if (0 == visibleCount)
            {
                lbl_NoOptions.Visible = true;
                optionsLayoutPanel.Controls.Add(lbl_NoOptions);
            }
            else
            {
                lbl_NoOptions.Visible = false;
            }
        }

        #region Inner classes
        /// <summary>
        /// Wraps each position in an object with a Position property, because the grid column binds
        /// to a property by name rather than to raw doubles.
        /// </summary>
        protected class InputPosition
        {
            private double m_position;
            public InputPosition(double value)
            {
                m_position = value;
            }
            public double Position
            {
                get { return m_position; }
                set { m_position = value; }
            }

        }
        #endregion

        #region Small shared utility functions
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that owns components such as the tooltip, then disposes the
            // base control in finally, so that step runs even if the first one throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }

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



        #region Members

        /// <summary>
        /// Holds the current threshold defined by the given getter & setters of the constructor and the setter.
        /// </summary>
        private RalleLin.PhysicalValue CurrentThreshold
        {
            get { return m_threshold; }
            set { m_threshold = value; }
        }
        #endregion

        #region Events

        private void check_CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            // Sets every overlaid box to the select-all state. The handler is attached after the
            // designer sets Checked, so it does not run during construction, but checkBoxes exists
            // only once Parameters has been set.
            foreach (CheckBox checkbox in checkBoxes)
            {
                checkbox.Checked = check_CheckAll.Checked;
            }

        }

        private void btn_AddPosition_Click(object sender, EventArgs e)
        {
            // Appends the value in nud_position to the binding list, which adds a grid row, and
            // enables deletion because the list now holds at least one entry; SelectedPositions
            // must have been set first.
            double newPosition = (double)nud_position.Value;
            m_positionBindingList.Add(new InputPosition(newPosition));
            btn_deletePosition.Enabled = true;

        }

        private void btn_deletePosition_Click(object sender, EventArgs e)
        {
            if (GridView_Positions.SelectedRows.Count > 0)
            {
                // The grid row index equals the binding list index, because the grid is bound to
                // that list and users cannot add rows.
                int idx = GridView_Positions.SelectedRows[0].Index;
                m_positionBindingList.RemoveAt(idx);
                int newRowCount = GridView_Positions.Rows.Count;
                // When the last row was removed and rows remain, the new last row is selected;
                // with three rows, deleting index 2 leaves two rows and selects row 1. Deleting
                // the only row leaves nothing to select and disables the button.
                if (idx == newRowCount && idx > 0)
                {
                    GridView_Positions.Rows[newRowCount - 1].Selected = true;
                }
                btn_deletePosition.Enabled=(m_positionBindingList.Count > 0);
                
            }
           
            

        }

        private void GridView_Positions_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        #endregion

        #region Designer stuff
        /// <summary>
        /// Threshold value read and written by the threshold controller through the delegates given
        /// in the constructor.
        /// </summary>
        private RalleLin.PhysicalValue m_threshold;
        private System.Windows.Forms.GroupBox gb_Options;
        private System.Windows.Forms.GroupBox gb_Parameters;
        /// <summary>
        /// One box per parameter, parallel to checkedListBox_Parameters.Items; null until
        /// Parameters is set.
        /// </summary>
        private CheckBox[] checkBoxes;
        private NumericUpDown nud_Threshold;
        private NumericUpDown nud_HighX;
        private NumericUpDown nud_LowX;
        private Label lbl_NoOptions;
        private Label lbl_YAxisUnit;
        private Label lbl_threshold;
        private Label lbl_ArraySize;
        private NumericUpDown nud_ArraySize;
        private Label lbl_To;
        private Label lbl_From;
        private Panel panel_QueryThreshold;
        private Panel panel_QueryArraySize;
        private Panel panel_QueryXAxisRange;
        private RalleLin.Unit thresholdUnit;
        private ComboBox combo_XAxisUnit;
        private CheckBox check_CheckAll;
        private Panel panel_QueryAverageNum;
        private NumericUpDown nud_Averages;
        private Label lbl_averages;
        private Panel panel_QueryPositions;
        private Label label1;
        private Label label_xAxisUnit;
        private RalleLin.Unit m_selectedPositionsUnit;
        /// <summary>
        /// Backs the positions grid; null until SelectedPositions is set, so that property must be
        /// set before positions are read or added.
        /// </summary>
        private BindingList<InputPosition> m_positionBindingList;
        private DataGridView GridView_Positions;
        private FlowLayoutPanel optionsLayoutPanel;
        private NumericUpDown nud_position;
        private Button btn_deletePosition;
        private Button btn_AddPosition;
        private Panel panel_QueryStrength;
        private Label lbl_dB;
        private NumericUpDown nud_MinStrength;
        private Label lbl_MinStrength;
        private Button btn_GetXAxisRangeFromMarkers;
        private Button btn_GetXAxisRangeFromDisplay;
        private ToolTip m_toolTip;
        private CheckedListBox checkedListBox_Parameters;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LongTermParameterSetupPanel));
            this.gb_Options = new System.Windows.Forms.GroupBox();
            this.optionsLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel_QueryXAxisRange = new System.Windows.Forms.Panel();
            this.btn_GetXAxisRangeFromMarkers = new System.Windows.Forms.Button();
            this.btn_GetXAxisRangeFromDisplay = new System.Windows.Forms.Button();
            this.combo_XAxisUnit = new System.Windows.Forms.ComboBox();
            this.lbl_From = new System.Windows.Forms.Label();
            this.lbl_To = new System.Windows.Forms.Label();
            this.nud_HighX = new System.Windows.Forms.NumericUpDown();
            this.nud_LowX = new System.Windows.Forms.NumericUpDown();
            this.panel_QueryStrength = new System.Windows.Forms.Panel();
            this.lbl_dB = new System.Windows.Forms.Label();
            this.nud_MinStrength = new System.Windows.Forms.NumericUpDown();
            this.lbl_MinStrength = new System.Windows.Forms.Label();
            this.panel_QueryThreshold = new System.Windows.Forms.Panel();
            this.lbl_threshold = new System.Windows.Forms.Label();
            this.lbl_YAxisUnit = new System.Windows.Forms.Label();
            this.nud_Threshold = new System.Windows.Forms.NumericUpDown();
            this.panel_QueryArraySize = new System.Windows.Forms.Panel();
            this.lbl_ArraySize = new System.Windows.Forms.Label();
            this.nud_ArraySize = new System.Windows.Forms.NumericUpDown();
            this.panel_QueryAverageNum = new System.Windows.Forms.Panel();
            this.nud_Averages = new System.Windows.Forms.NumericUpDown();
            this.lbl_averages = new System.Windows.Forms.Label();
            this.panel_QueryPositions = new System.Windows.Forms.Panel();
            this.nud_position = new System.Windows.Forms.NumericUpDown();
            this.btn_deletePosition = new System.Windows.Forms.Button();
            this.btn_AddPosition = new System.Windows.Forms.Button();
            this.label_xAxisUnit = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.GridView_Positions = new System.Windows.Forms.DataGridView();
            this.lbl_NoOptions = new System.Windows.Forms.Label();
            this.gb_Parameters = new System.Windows.Forms.GroupBox();
            this.checkedListBox_Parameters = new System.Windows.Forms.CheckedListBox();
            this.check_CheckAll = new System.Windows.Forms.CheckBox();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.gb_Options.SuspendLayout();
            this.optionsLayoutPanel.SuspendLayout();
            this.panel_QueryXAxisRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_HighX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LowX)).BeginInit();
            this.panel_QueryStrength.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MinStrength)).BeginInit();
            this.panel_QueryThreshold.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Threshold)).BeginInit();
            this.panel_QueryArraySize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ArraySize)).BeginInit();
            this.panel_QueryAverageNum.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Averages)).BeginInit();
            this.panel_QueryPositions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_position)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridView_Positions)).BeginInit();
            this.gb_Parameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_Options
            // 
            this.gb_Options.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Options.Controls.Add(this.optionsLayoutPanel);
            this.gb_Options.Controls.Add(this.lbl_NoOptions);
            this.gb_Options.Location = new System.Drawing.Point(4, 4);
            this.gb_Options.Name = "gb_Options";
            this.gb_Options.Size = new System.Drawing.Size(606, 182);
            this.gb_Options.TabIndex = 0;
            this.gb_Options.TabStop = false;
            this.gb_Options.Text = "Options";
            // 
            // optionsLayoutPanel
            // 
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryXAxisRange);
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryStrength);
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryThreshold);
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryArraySize);
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryAverageNum);
            this.optionsLayoutPanel.Controls.Add(this.panel_QueryPositions);
            this.optionsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optionsLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.optionsLayoutPanel.Name = "optionsLayoutPanel";
            this.optionsLayoutPanel.Size = new System.Drawing.Size(600, 163);
            this.optionsLayoutPanel.TabIndex = 12;
            // 
            // panel_QueryXAxisRange
            // 
            this.panel_QueryXAxisRange.Controls.Add(this.btn_GetXAxisRangeFromMarkers);
            this.panel_QueryXAxisRange.Controls.Add(this.btn_GetXAxisRangeFromDisplay);
            this.panel_QueryXAxisRange.Controls.Add(this.combo_XAxisUnit);
            this.panel_QueryXAxisRange.Controls.Add(this.lbl_From);
            this.panel_QueryXAxisRange.Controls.Add(this.lbl_To);
            this.panel_QueryXAxisRange.Controls.Add(this.nud_HighX);
            this.panel_QueryXAxisRange.Controls.Add(this.nud_LowX);
            this.panel_QueryXAxisRange.Location = new System.Drawing.Point(3, 3);
            this.panel_QueryXAxisRange.Name = "panel_QueryXAxisRange";
            this.panel_QueryXAxisRange.Size = new System.Drawing.Size(593, 42);
            this.panel_QueryXAxisRange.TabIndex = 9;
            // 
            // btn_GetXAxisRangeFromMarkers
            // 
            this.btn_GetXAxisRangeFromMarkers.Image = ((System.Drawing.Image)(resources.GetObject("btn_GetXAxisRangeFromMarkers.Image")));
            this.btn_GetXAxisRangeFromMarkers.Location = new System.Drawing.Point(435, 6);
            this.btn_GetXAxisRangeFromMarkers.Name = "btn_GetXAxisRangeFromMarkers";
            this.btn_GetXAxisRangeFromMarkers.Size = new System.Drawing.Size(28, 28);
            this.btn_GetXAxisRangeFromMarkers.TabIndex = 10;
            this.m_toolTip.SetToolTip(this.btn_GetXAxisRangeFromMarkers, "Get the range from the range between the two line markers in the graph");
            this.btn_GetXAxisRangeFromMarkers.UseVisualStyleBackColor = true;
            // 
            // btn_GetXAxisRangeFromDisplay
            // 
            this.btn_GetXAxisRangeFromDisplay.Image = ((System.Drawing.Image)(resources.GetObject("btn_GetXAxisRangeFromDisplay.Image")));
            this.btn_GetXAxisRangeFromDisplay.Location = new System.Drawing.Point(401, 6);
            this.btn_GetXAxisRangeFromDisplay.Name = "btn_GetXAxisRangeFromDisplay";
            this.btn_GetXAxisRangeFromDisplay.Size = new System.Drawing.Size(28, 28);
            this.btn_GetXAxisRangeFromDisplay.TabIndex = 9;
            this.m_toolTip.SetToolTip(this.btn_GetXAxisRangeFromDisplay, "Get the range from the currently displayed x-axis range");
            this.btn_GetXAxisRangeFromDisplay.UseVisualStyleBackColor = true;
            // 
            // combo_XAxisUnit
            // 
            this.combo_XAxisUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_XAxisUnit.FormattingEnabled = true;
            this.combo_XAxisUnit.Location = new System.Drawing.Point(296, 10);
            this.combo_XAxisUnit.Name = "combo_XAxisUnit";
            this.combo_XAxisUnit.Size = new System.Drawing.Size(99, 21);
            this.combo_XAxisUnit.TabIndex = 8;
            // 
            // lbl_From
            // 
            this.lbl_From.AutoSize = true;
            this.lbl_From.Location = new System.Drawing.Point(3, 14);
            this.lbl_From.Name = "lbl_From";
            this.lbl_From.Size = new System.Drawing.Size(30, 13);
            this.lbl_From.TabIndex = 0;
            this.lbl_From.Text = "From";
            // 
            // lbl_To
            // 
            this.lbl_To.AutoSize = true;
            this.lbl_To.Location = new System.Drawing.Point(155, 14);
            this.lbl_To.Name = "lbl_To";
            this.lbl_To.Size = new System.Drawing.Size(20, 13);
            this.lbl_To.TabIndex = 1;
            this.lbl_To.Text = "To";
            // 
            // nud_HighX
            // 
            this.nud_HighX.DecimalPlaces = 3;
            this.nud_HighX.Location = new System.Drawing.Point(180, 10);
            this.nud_HighX.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_HighX.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.nud_HighX.Name = "nud_HighX";
            this.nud_HighX.Size = new System.Drawing.Size(110, 20);
            this.nud_HighX.TabIndex = 7;
            // 
            // nud_LowX
            // 
            this.nud_LowX.DecimalPlaces = 3;
            this.nud_LowX.Location = new System.Drawing.Point(40, 10);
            this.nud_LowX.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_LowX.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.nud_LowX.Name = "nud_LowX";
            this.nud_LowX.Size = new System.Drawing.Size(110, 20);
            this.nud_LowX.TabIndex = 6;
            // 
            // panel_QueryStrength
            // 
            this.panel_QueryStrength.Controls.Add(this.lbl_dB);
            this.panel_QueryStrength.Controls.Add(this.nud_MinStrength);
            this.panel_QueryStrength.Controls.Add(this.lbl_MinStrength);
            this.panel_QueryStrength.Location = new System.Drawing.Point(3, 51);
            this.panel_QueryStrength.Name = "panel_QueryStrength";
            this.panel_QueryStrength.Size = new System.Drawing.Size(593, 38);
            this.panel_QueryStrength.TabIndex = 13;
            // 
            // lbl_dB
            // 
            this.lbl_dB.AutoSize = true;
            this.lbl_dB.Location = new System.Drawing.Point(221, 11);
            this.lbl_dB.Name = "lbl_dB";
            this.lbl_dB.Size = new System.Drawing.Size(26, 13);
            this.lbl_dB.TabIndex = 9;
            this.lbl_dB.Text = "[dB]";
            // 
            // nud_MinStrength
            // 
            this.nud_MinStrength.DecimalPlaces = 2;
            this.nud_MinStrength.Location = new System.Drawing.Point(97, 9);
            this.nud_MinStrength.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_MinStrength.Name = "nud_MinStrength";
            this.nud_MinStrength.Size = new System.Drawing.Size(118, 20);
            this.nud_MinStrength.TabIndex = 9;
            // 
            // lbl_MinStrength
            // 
            this.lbl_MinStrength.AutoSize = true;
            this.lbl_MinStrength.Location = new System.Drawing.Point(7, 11);
            this.lbl_MinStrength.Name = "lbl_MinStrength";
            this.lbl_MinStrength.Size = new System.Drawing.Size(64, 13);
            this.lbl_MinStrength.TabIndex = 9;
            this.lbl_MinStrength.Text = "MinStrength";
            // 
            // panel_QueryThreshold
            // 
            this.panel_QueryThreshold.Controls.Add(this.lbl_threshold);
            this.panel_QueryThreshold.Controls.Add(this.lbl_YAxisUnit);
            this.panel_QueryThreshold.Controls.Add(this.nud_Threshold);
            this.panel_QueryThreshold.Location = new System.Drawing.Point(3, 95);
            this.panel_QueryThreshold.Name = "panel_QueryThreshold";
            this.panel_QueryThreshold.Size = new System.Drawing.Size(593, 33);
            this.panel_QueryThreshold.TabIndex = 10;
            // 
            // lbl_threshold
            // 
            this.lbl_threshold.AutoSize = true;
            this.lbl_threshold.Location = new System.Drawing.Point(3, 9);
            this.lbl_threshold.Name = "lbl_threshold";
            this.lbl_threshold.Size = new System.Drawing.Size(54, 13);
            this.lbl_threshold.TabIndex = 3;
            this.lbl_threshold.Text = "Threshold";
            // 
            // lbl_YAxisUnit
            // 
            this.lbl_YAxisUnit.AutoSize = true;
            this.lbl_YAxisUnit.Location = new System.Drawing.Point(189, 9);
            this.lbl_YAxisUnit.Name = "lbl_YAxisUnit";
            this.lbl_YAxisUnit.Size = new System.Drawing.Size(58, 13);
            this.lbl_YAxisUnit.TabIndex = 4;
            this.lbl_YAxisUnit.Text = "[YAxisUnit]";
            // 
            // nud_Threshold
            // 
            this.nud_Threshold.DecimalPlaces = 5;
            this.nud_Threshold.Location = new System.Drawing.Point(65, 7);
            this.nud_Threshold.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_Threshold.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.nud_Threshold.Name = "nud_Threshold";
            this.nud_Threshold.Size = new System.Drawing.Size(118, 20);
            this.nud_Threshold.TabIndex = 8;
            // 
            // panel_QueryArraySize
            // 
            this.panel_QueryArraySize.Controls.Add(this.lbl_ArraySize);
            this.panel_QueryArraySize.Controls.Add(this.nud_ArraySize);
            this.panel_QueryArraySize.Location = new System.Drawing.Point(3, 134);
            this.panel_QueryArraySize.Name = "panel_QueryArraySize";
            this.panel_QueryArraySize.Size = new System.Drawing.Size(590, 34);
            this.panel_QueryArraySize.TabIndex = 10;
            // 
            // lbl_ArraySize
            // 
            this.lbl_ArraySize.AutoSize = true;
            this.lbl_ArraySize.Location = new System.Drawing.Point(3, 9);
            this.lbl_ArraySize.Name = "lbl_ArraySize";
            this.lbl_ArraySize.Size = new System.Drawing.Size(54, 13);
            this.lbl_ArraySize.TabIndex = 3;
            this.lbl_ArraySize.Text = "Array Size";
            // 
            // nud_ArraySize
            // 
            this.nud_ArraySize.Location = new System.Drawing.Point(130, 7);
            this.nud_ArraySize.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_ArraySize.Name = "nud_ArraySize";
            this.nud_ArraySize.Size = new System.Drawing.Size(118, 20);
            this.nud_ArraySize.TabIndex = 8;
            // 
            // panel_QueryAverageNum
            // 
            this.panel_QueryAverageNum.Controls.Add(this.nud_Averages);
            this.panel_QueryAverageNum.Controls.Add(this.lbl_averages);
            this.panel_QueryAverageNum.Location = new System.Drawing.Point(3, 174);
            this.panel_QueryAverageNum.Name = "panel_QueryAverageNum";
            this.panel_QueryAverageNum.Size = new System.Drawing.Size(399, 34);
            this.panel_QueryAverageNum.TabIndex = 11;
            // 
            // nud_Averages
            // 
            this.nud_Averages.Location = new System.Drawing.Point(65, 4);
            this.nud_Averages.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_Averages.Name = "nud_Averages";
            this.nud_Averages.Size = new System.Drawing.Size(120, 20);
            this.nud_Averages.TabIndex = 1;
            // 
            // lbl_averages
            // 
            this.lbl_averages.AutoSize = true;
            this.lbl_averages.Location = new System.Drawing.Point(7, 8);
            this.lbl_averages.Name = "lbl_averages";
            this.lbl_averages.Size = new System.Drawing.Size(52, 13);
            this.lbl_averages.TabIndex = 0;
            this.lbl_averages.Text = "Averages";
            // 
            // panel_QueryPositions
            // 
            this.panel_QueryPositions.Controls.Add(this.nud_position);
            this.panel_QueryPositions.Controls.Add(this.btn_deletePosition);
            this.panel_QueryPositions.Controls.Add(this.btn_AddPosition);
            this.panel_QueryPositions.Controls.Add(this.label_xAxisUnit);
            this.panel_QueryPositions.Controls.Add(this.label1);
            this.panel_QueryPositions.Controls.Add(this.GridView_Positions);
            this.panel_QueryPositions.Location = new System.Drawing.Point(3, 214);
            this.panel_QueryPositions.Name = "panel_QueryPositions";
            this.panel_QueryPositions.Size = new System.Drawing.Size(410, 187);
            this.panel_QueryPositions.TabIndex = 12;
            // 
            // nud_position
            // 
            this.nud_position.DecimalPlaces = 9;
            this.nud_position.Location = new System.Drawing.Point(275, 20);
            this.nud_position.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.nud_position.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
            this.nud_position.Name = "nud_position";
            this.nud_position.Size = new System.Drawing.Size(120, 20);
            this.nud_position.TabIndex = 8;
            // 
            // btn_deletePosition
            // 
            this.btn_deletePosition.Enabled = false;
            this.btn_deletePosition.Location = new System.Drawing.Point(276, 75);
            this.btn_deletePosition.Name = "btn_deletePosition";
            this.btn_deletePosition.Size = new System.Drawing.Size(85, 23);
            this.btn_deletePosition.TabIndex = 7;
            this.btn_deletePosition.Text = "Delete Position";
            this.btn_deletePosition.UseVisualStyleBackColor = true;
            this.btn_deletePosition.Click += new System.EventHandler(this.btn_deletePosition_Click);
            // 
            // btn_AddPosition
            // 
            this.btn_AddPosition.Location = new System.Drawing.Point(276, 46);
            this.btn_AddPosition.Name = "btn_AddPosition";
            this.btn_AddPosition.Size = new System.Drawing.Size(85, 23);
            this.btn_AddPosition.TabIndex = 6;
            this.btn_AddPosition.Text = "Add Position";
            this.btn_AddPosition.UseVisualStyleBackColor = true;
            this.btn_AddPosition.Click += new System.EventHandler(this.btn_AddPosition_Click);
            // 
            // label_xAxisUnit
            // 
            this.label_xAxisUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_xAxisUnit.AutoSize = true;
            this.label_xAxisUnit.Location = new System.Drawing.Point(62, 4);
            this.label_xAxisUnit.Name = "label_xAxisUnit";
            this.label_xAxisUnit.Size = new System.Drawing.Size(58, 13);
            this.label_xAxisUnit.TabIndex = 5;
            this.label_xAxisUnit.Text = "[XAxisUnit]";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Positions";
            // 
            // GridView_Positions
            // 
            this.GridView_Positions.AllowUserToAddRows = false;
            this.GridView_Positions.AllowUserToOrderColumns = true;
            this.GridView_Positions.AllowUserToResizeColumns = false;
            this.GridView_Positions.AllowUserToResizeRows = false;
            this.GridView_Positions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GridView_Positions.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.GridView_Positions.BackgroundColor = System.Drawing.SystemColors.Window;
            this.GridView_Positions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridView_Positions.Location = new System.Drawing.Point(10, 20);
            this.GridView_Positions.MultiSelect = false;
            this.GridView_Positions.Name = "GridView_Positions";
            this.GridView_Positions.RowHeadersVisible = false;
            this.GridView_Positions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.GridView_Positions.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridView_Positions.Size = new System.Drawing.Size(237, 85);
            this.GridView_Positions.TabIndex = 0;
            this.GridView_Positions.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridView_Positions_CellClick);
            // 
            // lbl_NoOptions
            // 
            this.lbl_NoOptions.AutoSize = true;
            this.lbl_NoOptions.Location = new System.Drawing.Point(13, 107);
            this.lbl_NoOptions.Name = "lbl_NoOptions";
            this.lbl_NoOptions.Size = new System.Drawing.Size(60, 13);
            this.lbl_NoOptions.TabIndex = 5;
            this.lbl_NoOptions.Text = "No Options";
            // 
            // gb_Parameters
            // 
            this.gb_Parameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Parameters.Controls.Add(this.checkedListBox_Parameters);
            this.gb_Parameters.Controls.Add(this.check_CheckAll);
            this.gb_Parameters.Location = new System.Drawing.Point(4, 192);
            this.gb_Parameters.Name = "gb_Parameters";
            this.gb_Parameters.Padding = new System.Windows.Forms.Padding(7);
            this.gb_Parameters.Size = new System.Drawing.Size(606, 292);
            this.gb_Parameters.TabIndex = 1;
            this.gb_Parameters.TabStop = false;
            this.gb_Parameters.Text = "Parameters";
            // 
            // checkedListBox_Parameters
            // 
            this.checkedListBox_Parameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox_Parameters.CheckOnClick = true;
            this.checkedListBox_Parameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkedListBox_Parameters.FormattingEnabled = true;
            this.checkedListBox_Parameters.Location = new System.Drawing.Point(10, 17);
            this.checkedListBox_Parameters.Name = "checkedListBox_Parameters";
            this.checkedListBox_Parameters.Size = new System.Drawing.Size(586, 228);
            this.checkedListBox_Parameters.TabIndex = 2;
            // 
            // check_CheckAll
            // 
            this.check_CheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.check_CheckAll.AutoSize = true;
            this.check_CheckAll.Checked = true;
            this.check_CheckAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.check_CheckAll.Location = new System.Drawing.Point(16, 265);
            this.check_CheckAll.Name = "check_CheckAll";
            this.check_CheckAll.Size = new System.Drawing.Size(123, 17);
            this.check_CheckAll.TabIndex = 1;
            this.check_CheckAll.Text = "Select / Deselect All";
            this.check_CheckAll.UseVisualStyleBackColor = true;
            this.check_CheckAll.CheckedChanged += new System.EventHandler(this.check_CheckAll_CheckedChanged);
            // 
            // LongTermParameterSetupPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gb_Parameters);
            this.Controls.Add(this.gb_Options);
            this.Name = "LongTermParameterSetupPanel";
            this.Size = new System.Drawing.Size(613, 487);
            this.gb_Options.ResumeLayout(false);
            this.gb_Options.PerformLayout();
            this.optionsLayoutPanel.ResumeLayout(false);
            this.panel_QueryXAxisRange.ResumeLayout(false);
            this.panel_QueryXAxisRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_HighX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LowX)).EndInit();
            this.panel_QueryStrength.ResumeLayout(false);
            this.panel_QueryStrength.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MinStrength)).EndInit();
            this.panel_QueryThreshold.ResumeLayout(false);
            this.panel_QueryThreshold.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Threshold)).EndInit();
            this.panel_QueryArraySize.ResumeLayout(false);
            this.panel_QueryArraySize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ArraySize)).EndInit();
            this.panel_QueryAverageNum.ResumeLayout(false);
            this.panel_QueryAverageNum.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Averages)).EndInit();
            this.panel_QueryPositions.ResumeLayout(false);
            this.panel_QueryPositions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_position)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridView_Positions)).EndInit();
            this.gb_Parameters.ResumeLayout(false);
            this.gb_Parameters.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
