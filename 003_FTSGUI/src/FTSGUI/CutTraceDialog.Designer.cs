using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using FTSGUIController;

namespace FTSGUI
{
	internal class CutTraceDialog : Form
	{
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					DisposeInternal();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		private GroupBox groupBox_Range;
		private TableLayoutPanel tableLayoutPanel_FitRegion;
		private Label label_To;
		private Panel panel1;
		private Button button_GetFromMarkers;
		private Button button_getFromDisplayRange;
		private ComboBox combo_RangeUnit;
		private NumericUpDown nud_From;
		private NumericUpDown nud_To;
		private GroupBox groupBox_Source;
		private GroupBox groupBox_output;

		private Button btnOk;
		private GroupBox gb_Preview;
		private Button btnCancel;
		private Container components;

		protected CutTraceDialogController m_controller = null;

		//========================================================		
		/// <summary>
		/// Constructs a new CutTraceDialog.
		/// </summary>
		public CutTraceDialog()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registers a Controller with the dialog.
		/// </summary>
		/// <param name="c">The Controller to register with the dialog.</param>
		public void RegisterController( CutTraceDialogController c )
		{
			m_controller = c;
		}

		private void DisposeInternal()
		{
			if ( components != null )
			{
				components.Dispose();
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Initializes component values.
		/// </summary>
		private void InitializeComponent()
		{
			Type resType = typeof( CutTraceDialog );
			ComponentResourceManager resources = new ComponentResourceManager( resType );
			groupBox_Range = new GroupBox();
			tableLayoutPanel_FitRegion = new TableLayoutPanel();
			label_To = new Label();
			panel1 = new Panel();
			button_GetFromMarkers = new Button();
			button_getFromDisplayRange = new Button();
			combo_RangeUnit = new ComboBox();
			nud_From = new NumericUpDown();
			nud_To = new NumericUpDown();
			groupBox_Source = new GroupBox();
			groupBox_output = new GroupBox();

			btnOk = new Button();
			gb_Preview = new GroupBox();
			btnCancel = new Button();
			groupBox_Range.SuspendLayout();
			tableLayoutPanel_FitRegion.SuspendLayout();
			panel1.SuspendLayout();
			( (ISupportInitialize)( nud_From ) ).BeginInit();
			( (ISupportInitialize)( nud_To ) ).BeginInit();
			SuspendLayout();

			//
			// groupBox_Range
			//
			groupBox_Range.Controls.Add( tableLayoutPanel_FitRegion );
			groupBox_Range.Location = new System.Drawing.Point( 9, 92 );
			groupBox_Range.Name = "groupBox_Range";
			groupBox_Range.Size = new System.Drawing.Size( 229, 146 );
			groupBox_Range.TabIndex = 26;
			groupBox_Range.TabStop = false;
			groupBox_Range.Text = "Range";
			//
			// tableLayoutPanel_FitRegion
			//
			tableLayoutPanel_FitRegion.ColumnCount = 2;
			tableLayoutPanel_FitRegion.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 75.82417F ) );
			tableLayoutPanel_FitRegion.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 83F ) );
			tableLayoutPanel_FitRegion.Controls.Add( label_To, 1, 0 );
			tableLayoutPanel_FitRegion.Controls.Add( panel1, 0, 2 );
			tableLayoutPanel_FitRegion.Controls.Add( combo_RangeUnit, 1, 1 );
			tableLayoutPanel_FitRegion.Controls.Add( nud_From, 0, 0 );
			tableLayoutPanel_FitRegion.Controls.Add( nud_To, 0, 1 );
			tableLayoutPanel_FitRegion.Dock = DockStyle.Fill;
			tableLayoutPanel_FitRegion.Location = new System.Drawing.Point( 3, 16 );
			tableLayoutPanel_FitRegion.Name = "tableLayoutPanel_FitRegion";
			tableLayoutPanel_FitRegion.Padding = new Padding( 4 );
			tableLayoutPanel_FitRegion.RowCount = 3;
			tableLayoutPanel_FitRegion.RowStyles.Add( new RowStyle( SizeType.Percent, 49.18033F ) );
			tableLayoutPanel_FitRegion.RowStyles.Add( new RowStyle( SizeType.Absolute, 34F ) );
			tableLayoutPanel_FitRegion.RowStyles.Add( new RowStyle( SizeType.Absolute, 49F ) );
			tableLayoutPanel_FitRegion.RowStyles.Add( new RowStyle( SizeType.Percent, 50.81967F ) );
			tableLayoutPanel_FitRegion.Size = new System.Drawing.Size( 223, 127 );
			tableLayoutPanel_FitRegion.TabIndex = 10;
			//
            // label_To
            //
            label_To.AutoSize = true;
			label_To.Location = new System.Drawing.Point( 139, 4 );
			label_To.Name = "label_To";
			label_To.Size = new System.Drawing.Size( 16, 13 );
			label_To.TabIndex = 1;
			label_To.Text = "to";
			//
			// panel1
			//
			panel1.Controls.Add( button_GetFromMarkers );
			panel1.Controls.Add( button_getFromDisplayRange );
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new System.Drawing.Point( 7, 77 );
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size( 126, 43 );
			panel1.TabIndex = 5;
			//
			// button_GetFromMarkers
			//
			button_GetFromMarkers.Enabled = false;
			button_GetFromMarkers.Image = (System.Drawing.Image)( resources.GetObject( "button_GetFromMarkers.Image" ) );
			button_GetFromMarkers.Location = new System.Drawing.Point( 4, 3 );
			button_GetFromMarkers.Name = "button_GetFromMarkers";
			button_GetFromMarkers.Size = new System.Drawing.Size( 28, 28 );
			button_GetFromMarkers.TabIndex = 1;
			button_GetFromMarkers.UseVisualStyleBackColor = true;
			//
			// button_getFromDisplayRange
			//
			button_getFromDisplayRange.Image = (System.Drawing.Image)( resources.GetObject( "button_getFromDisplayRange.Image" ) );
			button_getFromDisplayRange.Location = new System.Drawing.Point( 32, 3 );
			button_getFromDisplayRange.Name = "button_getFromDisplayRange";
			button_getFromDisplayRange.Size = new System.Drawing.Size( 28, 28 );
			button_getFromDisplayRange.TabIndex = 0;
			button_getFromDisplayRange.UseVisualStyleBackColor = true;
			//
			// combo_RangeUnit
			//
			combo_RangeUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			combo_RangeUnit.FormattingEnabled = true;
			combo_RangeUnit.Location = new System.Drawing.Point( 139, 43 );
			combo_RangeUnit.Name = "combo_RangeUnit";
			combo_RangeUnit.Size = new System.Drawing.Size( 77, 21 );
			combo_RangeUnit.TabIndex = 4;
			//
			// nud_From
			//
			nud_From.DecimalPlaces = 4;
			nud_From.Location = new System.Drawing.Point( 7, 7 );
			nud_From.Name = "nud_From";
			nud_From.Size = new System.Drawing.Size( 126, 20 );
			nud_From.TabIndex = 2;
			//
			// nud_To
			//
			nud_To.DecimalPlaces = 4;
			nud_To.Location = new System.Drawing.Point( 7, 43 );
			nud_To.Name = "nud_To";
			nud_To.Size = new System.Drawing.Size( 126, 20 );
			nud_To.TabIndex = 3;
			//
			// groupBox_Source
			//
			groupBox_Source.Location = new System.Drawing.Point( 9, 12 );
			groupBox_Source.Name = "groupBox_Source";
			groupBox_Source.Size = new System.Drawing.Size( 229, 74 );
			groupBox_Source.TabIndex = 31;
			groupBox_Source.TabStop = false;
			groupBox_Source.Text = "Input";
			//
			// groupBox_output
			//
			groupBox_output.Location = new System.Drawing.Point( 9, 244 );
			groupBox_output.Name = "groupBox_output";
			groupBox_output.Size = new System.Drawing.Size( 229, 93 );
			groupBox_output.TabIndex = 30;
			groupBox_output.TabStop = false;
			groupBox_output.Text = "Output";

			//
			// btnOk
			//
			btnOk.Location = new System.Drawing.Point( 82, 343 );
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size( 75, 23 );
			btnOk.TabIndex = 27;
			btnOk.Text = "OK";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += new EventHandler( btnOk_Click );
			//
			// gb_Preview
			//
			gb_Preview.Anchor = ( (AnchorStyles)( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
							| AnchorStyles.Left )
							| AnchorStyles.Right ) ) );
			gb_Preview.Location = new System.Drawing.Point( 241, 12 );
			gb_Preview.Name = "gb_Preview";
			gb_Preview.Size = new System.Drawing.Size( 651, 397 );
			gb_Preview.TabIndex = 29;
			gb_Preview.TabStop = false;
			gb_Preview.Text = "Preview";
			//
			// btnCancel
			//
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point( 163, 343 );
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size( 75, 23 );
			btnCancel.TabIndex = 28;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new EventHandler( btnCancel_Click );

			//
			// CutTraceDialog
			//
			AcceptButton = btnOk;
			AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size( 904, 430 );
			Controls.Add( groupBox_Range );
			Controls.Add( groupBox_Source );
			Controls.Add( groupBox_output );
			Controls.Add( btnOk );
			Controls.Add( gb_Preview );
			Controls.Add( btnCancel );
			Icon = (System.Drawing.Icon)resources.GetObject( "$this.Icon" );
			MinimumSize = new System.Drawing.Size( 670, 420 );
			Name = "CutTraceDialog";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Cut Trace";
			Load += new EventHandler( CutTraceDialog_Load );
			groupBox_Range.ResumeLayout( false );
			tableLayoutPanel_FitRegion.ResumeLayout( false );
			tableLayoutPanel_FitRegion.PerformLayout();
			panel1.ResumeLayout( false );
			( (ISupportInitialize)( nud_From ) ).EndInit();
			( (ISupportInitialize)( nud_To ) ).EndInit();
			ResumeLayout( false );
		}

		private void CutTraceDialog_Load( object sender, EventArgs e )
		{
			m_controller.SetupPreview( gb_Preview );
			m_controller.SetupInputSelector( groupBox_Source );
			m_controller.SetupOutputSelector( groupBox_output );
			m_controller.SetupGetFromMarkersButton( button_GetFromMarkers );
			m_controller.SetupGetFromDisplayRangeButton( button_getFromDisplayRange );
			m_controller.SetupRangeControls( nud_From, nud_To, combo_RangeUnit );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Event handler for ok button.
		/// </summary>
		private void btnOk_Click( object sender, EventArgs e )
		{
			try
			{
				if ( false == m_controller.Apply() )
				{
					return;
				}
				DialogResult = DialogResult.OK;
				Close();
			}
			catch ( Exception er )
			{
				MessageBox.Show( "Failed to save cut trace. Error given was: " + er.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Event handler for cancel button.
		/// </summary>
		private void btnCancel_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
