/*
 * A Windows Forms control for one environment reading: a title label, two radio buttons that
 * choose between reading from the instrument and manual entry, and a numeric box with a unit
 * label. The unit is held only in the unit label's Tag. The Value setter writes it there, and both
 * the Value and AllowedRange getters read it back. The manual radio's CheckedChanged handler and
 * the ReadFromInstrument setter both keep the numeric box enabled only for manual entry.
 */
using System;
using System.Windows.Forms;
using RalleLin.Devices.Configuration;
using RalleLin.Formatting;
using RalleLin.UserInterface;
using System.ComponentModel;

namespace RalleLin.Devices.OSA30X.Configuration
{
    public class EnvironmentSensorSetupControl : UserControl, IEnvironmentSensorSetupControl
    {
        #region private components

        private System.Windows.Forms.TableLayoutPanel layout_Temp;
        private System.Windows.Forms.Label lbl_Temp;
        private System.Windows.Forms.RadioButton rb_ManuallySet_Temp;
        private System.Windows.Forms.RadioButton rb_ReadFromInstrument_Temp;
        private System.Windows.Forms.NumericUpDown nud_Temperature;
        private System.Windows.Forms.Label lbl_degreesCelsius;
        /// <summary>
        /// Holds designer-created components, if any, for disposal.
        /// </summary>
        private IContainer components;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates the label that receives the title.
        /// </summary>
        public EnvironmentSensorSetupControl(string title)
        {
            InitializeComponent();
            lbl_Temp.Text = title;
        }

        public bool EnableReadFromInstrument
        {
            get { return rb_ReadFromInstrument_Temp.Checked; }
            // Disabling the instrument radio also forces the manual radio on, so the selection
            // never rests on a choice that can't be clicked; enabling changes only availability,
            // not the selection.
            set
            {
                rb_ReadFromInstrument_Temp.Enabled = value;
                if (!value)
                {
                    rb_ManuallySet_Temp.Checked = true;
                }
            }
        }

        public PhysicalValue Value
        {
            get { return new PhysicalValue((double) nud_Temperature.Value, (Unit) lbl_degreesCelsius.Tag); }
            set
            {
                // The double is cast to decimal, which throws OverflowException for values outside
                // the decimal range.
                WinFormUtil.SetValueOfNud(nud_Temperature, (decimal)value.value);
                lbl_degreesCelsius.Text = NumberFormat.FormatUnit(value.unit);
                lbl_degreesCelsius.Tag = value.unit;
            }
        }

        public XAxisRange AllowedRange
        {
            get { return new XAxisRange((double) nud_Temperature.Minimum, (double) nud_Temperature.Maximum, (Unit) lbl_degreesCelsius.Tag); }
            // Only Low and High are applied; the range's unit is not stored, and the getter
            // reports the unit already held in the Tag.
            set
            {
                nud_Temperature.Minimum = (decimal)value.Low;
                nud_Temperature.Maximum = (decimal)value.High;
            }
        }

		public bool ReadFromInstrument {
			get {
				return rb_ReadFromInstrument_Temp.Checked;
			}
			// All three controls are set directly, because assigning a radio the state it already
			// has raises no CheckedChanged to update the box.
			set {
				rb_ManuallySet_Temp.Checked = !value;
				rb_ReadFromInstrument_Temp.Checked = value;
				nud_Temperature.Enabled = !value;
			}
		}

		/// <summary>
		/// Fires on both checking and unchecking, so the box follows the manual radio either way.
		/// </summary>
		private void rb_ManuallySet_Temp_CheckedChanged(object sender, EventArgs e) {
			nud_Temperature.Enabled = rb_ManuallySet_Temp.Checked;
		}

        #region "    Initialize Component "

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposal of components happens only on an explicit Dispose, when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            ((System.ComponentModel.ISupportInitialize)(this.nud_Temperature)).BeginInit();
            this.SuspendLayout();
            // 
            // layout_Temp
            // 
            this.layout_Temp.ColumnCount = 4;
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 41.247F));
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 32.3741F));
            this.layout_Temp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26.3789F));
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
            this.lbl_Temp.Text = "Temperature";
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
            this.rb_ManuallySet_Temp.Text = Resources.TXT_UseThisValue;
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
            this.rb_ReadFromInstrument_Temp.Text = Resources.TXT_ReadFromInstrument;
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
            this.lbl_degreesCelsius.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EnvironmentSensorSetupControl
            // 
            this.Controls.Add(this.layout_Temp);
			this.Name = "EnvironmentSensorSetupControl";
			this.Size = new System.Drawing.Size(469, 55);
            this.layout_Temp.ResumeLayout(false);
            this.layout_Temp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Temperature)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
