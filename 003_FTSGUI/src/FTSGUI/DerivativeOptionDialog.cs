/*
 * Builds a Windows Forms dialog with input, output, options and preview group boxes, then hands
 * each of them to the registered controller when the form loads. RegisterController must be called
 * before the form is shown, because the Load handler calls the controller without a null check. OK
 * asks the controller to apply the operation and closes with DialogResult.OK only when Apply
 * returns true. Any exception from Apply is shown in a message box and the dialog stays open.
 * Cancel closes with DialogResult.Cancel.
 */
namespace FTSGUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DataPlot;
    using FTSGUIController;
    using SelteTia;
    using RalleLin;
    using RalleLin.Data;
    using RalleLin.TraceMath;


    internal class DerivativeOptionDialog : Form
    {
        protected DerivativeOptionDialogController m_controller;

        private GroupBox groupBox_Source;
        private GroupBox groupBox_output;
        private Label label1;
        private GroupBox groupBox1;
        private ComboBox cbDerivationType;
        private NumericUpDown nudOrder;
        private Label label2;
        private GroupBox gb_Preview;
        private Button btnCancel;
        private Button btnOk;
        private Container components;  

        public DerivativeOptionDialog()
        {
            // If InitializeComponent throws, the partly built form is disposed in the finally
            // block, and the exception still propagates to the caller.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        public void RegisterController(DerivativeOptionDialogController c)
        {
            m_controller = c;
        }

        private void DisposeComponents()
        {
            Container components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
            // Keeps the form reachable until the components have been disposed.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The order spinner allows only values from 1 to 5. Combo index 0 is "Finite Difference"
        /// and index 1 is "Savitsky-Golay", and the controller maps these indexes to a derivative
        /// type.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DerivativeOptionDialog));
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nudOrder = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.cbDerivationType = new System.Windows.Forms.ComboBox();
            this.gb_Preview = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox_output = new System.Windows.Forms.GroupBox();
            this.groupBox_Source = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOrder)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(84, 318);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 15;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Method";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nudOrder);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbDerivationType);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 92);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(229, 121);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // nudOrder
            // 
            this.nudOrder.Location = new System.Drawing.Point(103, 26);
            this.nudOrder.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudOrder.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudOrder.Name = "nudOrder";
            this.nudOrder.Size = new System.Drawing.Size(120, 20);
            this.nudOrder.TabIndex = 5;
            this.nudOrder.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Order";
            // 
            // cbDerivationType
            // 
            this.cbDerivationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDerivationType.FormattingEnabled = true;
            this.cbDerivationType.Items.AddRange(new object[] {
            "Finite Difference",
            "Savitsky-Golay"});
            this.cbDerivationType.Location = new System.Drawing.Point(103, 56);
            this.cbDerivationType.Name = "cbDerivationType";
            this.cbDerivationType.Size = new System.Drawing.Size(121, 21);
            this.cbDerivationType.TabIndex = 3;
            // 
            // gb_Preview
            // 
            this.gb_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Preview.Location = new System.Drawing.Point(247, 12);
            this.gb_Preview.Name = "gb_Preview";
            this.gb_Preview.Size = new System.Drawing.Size(619, 406);
            this.gb_Preview.TabIndex = 17;
            this.gb_Preview.TabStop = false;
            this.gb_Preview.Text = "Preview";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(166, 318);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox_output
            // 
            this.groupBox_output.Location = new System.Drawing.Point(12, 219);
            this.groupBox_output.Name = "groupBox_output";
            this.groupBox_output.Size = new System.Drawing.Size(229, 93);
            this.groupBox_output.TabIndex = 18;
            this.groupBox_output.TabStop = false;
            this.groupBox_output.Text = "Output";
            // 
            // groupBox_Source
            // 
            this.groupBox_Source.Location = new System.Drawing.Point(12, 12);
            this.groupBox_Source.Name = "groupBox_Source";
            this.groupBox_Source.Size = new System.Drawing.Size(229, 74);
            this.groupBox_Source.TabIndex = 19;
            this.groupBox_Source.TabStop = false;
            this.groupBox_Source.Text = "Input";
            // 
            // DerivativeOptionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(880, 430);
            this.Controls.Add(this.groupBox_Source);
            this.Controls.Add(this.groupBox_output);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gb_Preview);
            this.Controls.Add(this.btnCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(623, 391);
            this.Name = "DerivativeOptionDialog";
            this.Text = "Calculate Derivative";
            this.Load += new System.EventHandler(this.DerivativeOptionDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOrder)).EndInit();
            this.ResumeLayout(false);

        }

       
        private void DerivativeOptionDialog_Load(object sender, EventArgs e)
        {
            // The preview and the input selector are set up first, because SetupOptionControls
            // selects a method, and that selection fires the first preview update, which reads
            // both.
            m_controller.SetupPreview(gb_Preview);
            m_controller.SetupInputSelector(groupBox_Source);
            m_controller.SetupOutputSelector(groupBox_output);
            m_controller.SetupOptionControls(nudOrder,cbDerivationType);
            GC.KeepAlive(this);
        }
        

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_controller.Apply())
                {
                    // When Apply returns false, the dialog stays open so the user can change the
                    // options.
                    DialogResult = DialogResult.OK;
                    Close();
                }             
            }
            catch (Exception er)
            {
                MessageBox.Show("Failed to calculate derivative. Error given was: " + er.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            GC.KeepAlive(this);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// With disposing true, the child components are released first, and the finally block
        /// still runs the base disposal if that throws. The finalizer path only disposes the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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
    }
}
