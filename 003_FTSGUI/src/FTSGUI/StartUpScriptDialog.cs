using System;
using System.Windows.Forms;

namespace FTSGUI
{
    /// <summary>
    /// Modal dialog that runs one start-up script and shows its output; it has no control box, so
    /// the OK button is the only way to close it.
    /// </summary>
    public class StartUpScriptDialog : System.Windows.Forms.Form
    {
        #region Constructor
        public StartUpScriptDialog(string scriptToRun, RalleLin.IUserInterface gui)
        {
            try
            {
                InitializeComponent();
                m_scriptToRun = scriptToRun;
                m_gui = gui;

                // Handlers are attached after the panel and output box are registered, so the
                // controller already has its output target when events fire.
                m_controller = new FTSGUIController.ScriptSetupDialogController(true);
                m_controller.RegisterEditorPanel(this.panel1);
                m_controller.RegisterOutputBox(this.listBox1);


                m_controller.OnScriptStarted += new System.EventHandler(this.OnScriptStarted);
                m_controller.OnScriptStopped += new System.EventHandler(this.OnScriptStopped);
                m_controller.OnCompilationError += new System.EventHandler(this.OnCompilationError);
                m_controller.OnRuntimeError += new System.EventHandler(this.OnRuntimeError);

                // The script is opened here, so that a missing file fails before the dialog is
                // shown; it runs once the dialog is shown (OnShown).
                m_controller.OpenFile(m_scriptToRun);
            }
            catch
            {
                // Releases the partly built form before rethrowing, since the caller never gets a
                // reference to dispose.
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region public functions
        /// <summary>
        /// Add Info to file information display.
        /// </summary>
        public void AddInfo(string text)
        {
            // Lines are appended without limit; the list grows for as long as the script writes
            // output.
            listBox1.Items.Add(text);

            GC.KeepAlive(this);
        }
        #endregion

        #region private member
        private RalleLin.IUserInterface m_gui;
        private FTSGUIController.ScriptSetupDialogController m_controller = null;
        private ListBox listBox1;
        private string m_scriptToRun = "";

        #endregion

        #region Form stuff
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // On finalization only the base is released, because the components may already have
            // been collected.
            if( disposing )
            {
               try
               {

                  if( components != null )
                     components.Dispose();
               }
               finally
               {
                  // Runs in finally so the base form is released even when disposing a component
                  // throws.
                  base.Dispose( disposing );
               }
            }
            else
            {
               base.Dispose( disposing );
            }
        }

        // Form event called when a script is started, but which GUI can do NOTHING with.
        // We only care about this  called when a script has finished (stopped in TLS world)
        // to reenable the OK button
        private void OnScriptStarted(object sender, EventArgs e)
        {
        }

        // form event called when we get the on script stopped event. At this point, we know the
        // script has fisnihed being run, and we
        // reenable the ok button at this point (so user can exit on final button press).
        private void OnScriptStopped(object sender, EventArgs e)
        {
            // OK starts disabled in InitializeComponent and is enabled only by stop, compilation
            // error or runtime error, so the user cannot close the dialog while the script is
            // running.
            btnOk.Enabled = true;

            GC.KeepAlive(this);
        }

        // form event called when we get the compilation error event.  We enable the OK button
        // so the user can continue, and can't do anything else with it (other than allow the
        // script runner to continue).
        private void OnCompilationError(object sender, EventArgs e)
        {
            // A script that fails to compile never raises the stopped event, so without this the
            // dialog could not be closed.
            btnOk.Enabled = true;
            GC.KeepAlive(this);
        }

        // form event called when we get the runtime error event.  Same things apply as for the 
        // compilation error comments above (re-implement OK).
        private void OnRuntimeError(object sender, EventArgs e)
        {
            btnOk.Enabled = true;

            GC.KeepAlive(this);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs the script.  This runs the script for the client (as we are creating a run
        /// once command sequence with only data entry, and no other GUI interaction).
        /// </summary>
        private void RunScript()
        {
            // RunCurrentScript acts on the file the constructor opened.
            m_controller.RunCurrentScript(m_gui);

            GC.KeepAlive(this);
        }

        #endregion

        #region Initialization
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panel1;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartUpScriptDialog));
            this.btnOk = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(237, 256);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(3, 3);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(517, 225);
            this.listBox1.TabIndex = 1;
            this.panel1.Controls.Add(this.listBox1);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(523, 238);
            this.panel1.TabIndex = 2;
            // 
            // StartUpScriptDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(547, 294);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StartUpScriptDialog";
            this.Text = "Start up script dialog";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Window event handlers

        /// <summary>
        /// The script starts once the dialog is shown, so that the output box can take its first
        /// lines.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            RunScript();
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }


        #endregion
    }
}
