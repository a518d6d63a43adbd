using System.Windows.Forms;

using RalleLin;


namespace FTSGUI
{
    public class FTSGUIDialog : Form
    {
        public FTSGUIDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void rc()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Size = new System.Drawing.Size(300,300);
            this.Text = "FTSGUIDialog";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        }
        #endregion

        #region Base class overrides
        /// <summary>
        /// Escape closes the form here, before any control can consume it, so derived dialogs close
        /// on Escape without a cancel button.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // If the ESC key gets to here then close the dialog by mimicking
                // the cancel button being pressed.
                Close();
                // Returning true marks the key as handled so it is not passed on further.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal; the finally block still
            // runs base disposal if that throws.
            if (disposing)
            {
                try
                {
                    rc();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);

        }
        #endregion

        /// <summary>
        /// The container for controls.
        /// </summary>
        private System.ComponentModel.Container components;
    }
}
