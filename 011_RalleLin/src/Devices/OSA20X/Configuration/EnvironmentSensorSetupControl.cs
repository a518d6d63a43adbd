/*
 * A WinForms control for one environment sensor setting: a title, two radio buttons choosing
 * between reading the value from the instrument and using a manual value, a numeric field and a
 * unit label. The unit travels in the unit label's Tag. The Value setter writes it and the Value
 * and AllowedRange getters read it back, so Value should be set before those getters are used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.Devices.Configuration;
using RalleLin.UserInterface;


namespace RalleLin.Devices.OSA20X.Configuration
{
    public class EnvironmentSensorSetupControl : UserControl, IEnvironmentSensorSetupControl
    {
        public EnvironmentSensorSetupControl(string title)
        {
            InitializeComponent();
            // Replaces the resource text that InitializeComponent puts on the title label.
            this.lbl_Temp.Text = title;
        }

        public bool EnableReadFromInstrument {
            get => this.rb_ReadFromInstrument_Temp.Checked;

            // Passing false disables the read option and checks the manual button, whose
            // CheckedChanged handler enables the numeric field if the check changes. Passing true
            // only re-enables the read button.
            set
            { 
                this.rb_ReadFromInstrument_Temp.Enabled = value;
                
                if (value == false)
                {
                    this.rb_ManuallySet_Temp.Checked = true;
                }
            }
        }
        public PhysicalValue Value
        {
            get
            {
                var currentValue = (double)this.nud_Temperature.Value;
                var currentUnit = (Unit)this.lbl_degreesCelsius.Tag;
                return new PhysicalValue(currentValue, currentUnit);
            }
            set
            {
                // Number and unit are stored separately: the label text shows the unit's name and
                // its Tag keeps the Unit object.
                WinFormUtil.SetValueOfNud(this.nud_Temperature, (decimal)value.value);
                this.lbl_degreesCelsius.Text = value.unit.ToString();
                this.lbl_degreesCelsius.Tag = value.unit;
            }
        }

        public XAxisRange AllowedRange
        {
            get
            {
                Unit unit = (Unit)this.lbl_degreesCelsius.Tag;
                return new XAxisRange((double)this.nud_Temperature.Minimum, (double)this.nud_Temperature.Maximum, unit);
            }
            set
            {
                this.nud_Temperature.Minimum = (decimal)value.Low;
                this.nud_Temperature.Maximum = (decimal)value.High;
            }
        }

        public bool ReadFromInstrument
        {
            get => this.rb_ReadFromInstrument_Temp.Checked;
            // Sets both buttons explicitly and sets the numeric field's enabled state directly,
            // without relying on the CheckedChanged handler.
            set
            {
                this.rb_ManuallySet_Temp.Checked = !value;
                this.rb_ReadFromInstrument_Temp.Checked = value;
                this.nud_Temperature.Enabled = !value;
            }
        }

        private void rb_ManuallySet_Temp_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the numeric field editable only while the manual button is checked.
            this.nud_Temperature.Enabled = rb_ManuallySet_Temp.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a two-row, four-column table. The title and read button sit on the first row; the
        /// manual button, numeric field with one decimal place and unit label sit on the second.
        /// </summary>
        private void InitializeComponent()
        {
            this.layout_Temp = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_Temp = new System.Windows.Forms.Label();
            this.rb_ManuallySet_Temp = new System.Windows.Forms.RadioButton();
            this.rb_ReadFromInstrument_Temp = new System.Windows.Forms.RadioButton();
            this.nud_Temperature = new System.Windows.Forms.NumericUpDown();
            this.lbl_degreesCelsius = new System.Windows.Forms.Label();
            this.layout_Temp.SuspendLayout();
            this.nud_Temperature.BeginInit();
            this.SuspendLayout();
            // 
            // layout_Temp
            // 
            this.layout_Temp.ColumnCount = 4;
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 41.247F));
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 39.3741F));
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 19.3789F));
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 59F));
            this.layout_Temp.Controls.Add(this.lbl_Temp, 0, 0);
            this.layout_Temp.Controls.Add(this.rb_ManuallySet_Temp, 1, 1);
            this.layout_Temp.Controls.Add(this.rb_ReadFromInstrument_Temp, 1, 0);
            this.layout_Temp.Controls.Add(this.nud_Temperature, 2, 1);
            this.layout_Temp.Controls.Add(this.lbl_degreesCelsius, 3, 1);
            this.layout_Temp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layout_Temp.Location = new System.Drawing.Point(0, 0);
            this.layout_Temp.Name = "layout_Temp";
            this.layout_Temp.RowCount = 2;
            this.layout_Temp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 42.85713F));
            this.layout_Temp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 57.14286F));
            this.layout_Temp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layout_Temp.Size = new System.Drawing.Size(469, 55);
            this.layout_Temp.TabIndex = 15;
            // 
            // lbl_Temp
            // 
            this.lbl_Temp.AutoSize = true;
            this.lbl_Temp.Dock = System.Windows.Forms.DockStyle.Right;
            this.lbl_Temp.Location = new System.Drawing.Point(99, 0);
            this.lbl_Temp.Name = "lbl_Temp";
            this.lbl_Temp.Size = new System.Drawing.Size(67, 23);
            this.lbl_Temp.TabIndex = 0;
            this.lbl_Temp.Text = global::RalleLin.Resources.TXT_Temperature;
            this.lbl_Temp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // rb_ManuallySet_Temp
            // 
            this.rb_ManuallySet_Temp.AutoSize = true;
            this.rb_ManuallySet_Temp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rb_ManuallySet_Temp.Location = new System.Drawing.Point(172, 26);
            this.rb_ManuallySet_Temp.Name = "rb_ManuallySet_Temp";
            this.rb_ManuallySet_Temp.Size = new System.Drawing.Size(126, 26);
            this.rb_ManuallySet_Temp.TabIndex = 4;
            this.rb_ManuallySet_Temp.TabStop = true;
            this.rb_ManuallySet_Temp.Text = global::RalleLin.Resources.TXT_UseThisValue;
            this.rb_ManuallySet_Temp.UseVisualStyleBackColor = true;
            this.rb_ManuallySet_Temp.CheckedChanged += new System.EventHandler(this.rb_ManuallySet_Temp_CheckedChanged);
            // 
            // rb_ReadFromInstrument_Temp
            // 
            this.rb_ReadFromInstrument_Temp.AutoSize = true;
            this.rb_ReadFromInstrument_Temp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rb_ReadFromInstrument_Temp.Location = new System.Drawing.Point(172, 3);
            this.rb_ReadFromInstrument_Temp.Name = "rb_ReadFromInstrument_Temp";
            this.rb_ReadFromInstrument_Temp.Size = new System.Drawing.Size(126, 17);
            this.rb_ReadFromInstrument_Temp.TabIndex = 1;
            this.rb_ReadFromInstrument_Temp.TabStop = true;
            this.rb_ReadFromInstrument_Temp.Text = global::RalleLin.Resources.TXT_ReadFromInstrument;
            this.rb_ReadFromInstrument_Temp.UseVisualStyleBackColor = true;
            // 
            // nud_Temperature
            // 
            this.nud_Temperature.DecimalPlaces = 1;
            this.nud_Temperature.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nud_Temperature.Location = new System.Drawing.Point(304, 26);
            this.nud_Temperature.Name = "nud_Temperature";
            this.nud_Temperature.Size = new System.Drawing.Size(102, 20);
            this.nud_Temperature.TabIndex = 2;
            // 
            // lbl_degreesCelsius
            // 
            this.lbl_degreesCelsius.AutoSize = true;
            this.lbl_degreesCelsius.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_degreesCelsius.Location = new System.Drawing.Point(412, 23);
            this.lbl_degreesCelsius.Name = "lbl_degreesCelsius";
            this.lbl_degreesCelsius.Size = new System.Drawing.Size(54, 32);
            this.lbl_degreesCelsius.TabIndex = 12;
            this.lbl_degreesCelsius.Text = string.Empty;
            this.lbl_degreesCelsius.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EnvironmentSensorSetupControl
            // 
            this.Controls.Add(this.layout_Temp);
            this.Name = "EnvironmentSensorSetupControl";
            this.Size = new System.Drawing.Size(469, 55);
            this.layout_Temp.ResumeLayout(false);
            this.layout_Temp.PerformLayout();
            this.nud_Temperature.EndInit();
            this.ResumeLayout(false);

        }

        private TableLayoutPanel layout_Temp;
        private System.Windows.Forms.Label lbl_Temp;
        private RadioButton rb_ManuallySet_Temp;
        private RadioButton rb_ReadFromInstrument_Temp;
        private NumericUpDown nud_Temperature;
        /// <summary>
        /// Despite its name, this label shows whatever unit the Value setter supplies.
        /// </summary>
        private Label lbl_degreesCelsius;
        private System.ComponentModel.IContainer components;
    }
}
