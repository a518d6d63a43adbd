/*
 * Runs the script editing window: a toolbar above a split pane, whose upper half starts as a page
 * for creating a C# or Python script, opening a file or picking a recent one, and whose lower half
 * is an output list. Every editor, file, save and run operation goes to
 * ScriptSetupDialogController. The form only shows file dialogs, turns exceptions into message
 * boxes and keeps the toolbar in step with the controller. Toolbar actions and the controller's
 * started, stopped and active-script events all end in UpdateButtons or OnScriptStatusChanged,
 * which read IsScriptRunning, CurrentScriptIsEmpty and CurrentScriptHasFileName. A script is
 * always saved to a file before it is run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using System.IO;

using FTSUserInterface.Scripting;
using FTSUserInterface;
using FTSGUIController;
using RalleLin.FileIO;

namespace FTSGUI
{
    /// <summary>
    /// The form shows the toolbar and start page, and passes the user's commands to the controller.
    /// </summary>
    class ScriptSetupDialog : System.Windows.Forms.Form
    {

        /// <summary>
        /// Holds the open script, the editor and the runner. It is created in the constructor, and
        /// every handler reads its state from here.
        /// </summary>
        private FTSGUIController.ScriptSetupDialogController m_controller;
        /// <summary>
        /// A reference to the UserInterface Class, to be passed to the user script.
        /// </summary>
        public RalleLin.IUserInterface m_gui;       

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbRun;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListBox lb_Output;
        private System.Windows.Forms.ToolStripButton tsbSave;
        private System.Windows.Forms.SaveFileDialog m_saveScriptDialog;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel linkLabel_OpenScript;
        private System.Windows.Forms.LinkLabel linkLabel_CreateCSharpScript;
        private System.Windows.Forms.ToolStripDropDownButton tsbNew;
        private System.Windows.Forms.ToolStripMenuItem tsbNewCSharpScript;
        private System.Windows.Forms.ToolStripMenuItem tsbNewPythonScript;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_Deprecated;
        private System.Windows.Forms.Label label_Deprecated2;
        private System.Windows.Forms.LinkLabel linkLabel_CreatePythonScript;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsb_ZoomIn;
        private System.Windows.Forms.ToolStripButton tsb_ZoomOut;
        private System.Windows.Forms.ToolStripButton tsb_Manual;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripDropDownButton tsb_Function;
        private System.Windows.Forms.ToolStripMenuItem getOSAToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton tsbStopButton;
        private System.Windows.Forms.Label lbl_Recent;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.ToolStripSplitButton tsbOpen;
        private OpenFileDialog m_openScriptDialog;
        /// <summary>
        /// tsbRun's Text is both its label and its state marker: OnScriptStatusChanged compares it
        /// with str_Run and str_Stop to decide whether to swap the image.
        /// </summary>
        private const string str_Run = "Run";
        /// <summary>
        /// LoadRecentFiles fills this with one link per recent script and hides it when the list is
        /// empty.
        /// </summary>
        private FlowLayoutPanel panel_LastScripts;
        private System.Windows.Forms.ToolStripButton tsb_Find;
        private const string str_Stop = "Stop";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must come first, because LoadRecentFiles adds controls to
        /// panel_LastScripts and tsbOpen. The recent list is built only here, so files opened or
        /// saved later show up the next time the dialog is constructed.
        /// </summary>
        public ScriptSetupDialog()
        {
            //
            // Windows Form Designer support
            //
            InitializeComponent();
            LoadRecentFiles();

            // The controller is created after the recent files are loaded, so nothing in
            // LoadRecentFiles may touch m_controller.
            m_controller = new ScriptSetupDialogController(false);

            // Hands the start-page panel and the output list to the controller; this must happen
            // before any script is created or opened.
            m_controller.RegisterEditorPanel(this.splitContainer.Panel1);
            m_controller.RegisterOutputBox(this.lb_Output);

            // ScriptController Event Handlers
            m_controller.OnScriptStarted += new System.EventHandler(this.OnScriptStatusChanged);
            m_controller.OnScriptStopped += new System.EventHandler(this.OnScriptStatusChanged);
            m_controller.OnActiveScriptChanged += new System.EventHandler(this.OnScriptStatusChange);

            // The buttons have AutoSize off, so these sizes hold. tsbNew is 53x53 in
            // InitializeComponent and gets its DPI-based size only here. tsb_Function keeps the
            // wide size set there.
            this.tsbNew.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbOpen.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSave.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSaveAs.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbRun.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_ZoomIn.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_ZoomOut.Size= FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_Find.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // GC.KeepAlive(this) only keeps the form reachable up to this call. The same call
            // closes many methods below.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components tracks only m_toolTip. The other controls are disposed through the
            // control tree by base.Dispose.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            GC.KeepAlive(this);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptSetupDialog));
            this.m_openScriptDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel_LastScripts = new System.Windows.Forms.FlowLayoutPanel();
            this.lbl_Recent = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label_Deprecated = new System.Windows.Forms.Label();
            this.label_Deprecated2 = new System.Windows.Forms.Label();
            this.linkLabel_CreatePythonScript = new System.Windows.Forms.LinkLabel();
            this.linkLabel_OpenScript = new System.Windows.Forms.LinkLabel();
            this.linkLabel_CreateCSharpScript = new System.Windows.Forms.LinkLabel();
            this.lb_Output = new System.Windows.Forms.ListBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbNew = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbNewCSharpScript = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbNewPythonScript = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbOpen = new System.Windows.Forms.ToolStripSplitButton();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbRun = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsb_ZoomIn = new System.Windows.Forms.ToolStripButton();
            this.tsb_ZoomOut = new System.Windows.Forms.ToolStripButton();
            this.tsb_Find = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsb_Manual = new System.Windows.Forms.ToolStripButton();
            this.tsb_Function = new System.Windows.Forms.ToolStripDropDownButton();
            this.getOSAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbStopButton = new System.Windows.Forms.ToolStripButton();
            this.m_saveScriptDialog = new System.Windows.Forms.SaveFileDialog();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel_LastScripts.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_openScriptDialog
            // 
            this.m_openScriptDialog.Filter = "C#/Python files|*.cs;*.py|All files|*.*";
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(801, 499);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(801, 555);
            this.toolStripContainer1.TabIndex = 4;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer1.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.lb_Output);
            this.splitContainer.Size = new System.Drawing.Size(801, 499);
            this.splitContainer.SplitterDistance = 389;
            this.splitContainer.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Controls.Add(this.panel_LastScripts);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label_Deprecated);
            this.panel1.Controls.Add(this.label_Deprecated2);
            this.panel1.Controls.Add(this.linkLabel_CreatePythonScript);
            this.panel1.Controls.Add(this.linkLabel_OpenScript);
            this.panel1.Controls.Add(this.linkLabel_CreateCSharpScript);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(801, 389);
            this.panel1.TabIndex = 0;
            // 
            // panel_LastScripts
            // 
            this.panel_LastScripts.Controls.Add(this.lbl_Recent);
            this.panel_LastScripts.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panel_LastScripts.Location = new System.Drawing.Point(281, 205);
            this.panel_LastScripts.Name = "panel_LastScripts";
            this.panel_LastScripts.Size = new System.Drawing.Size(224, 125);
            this.panel_LastScripts.TabIndex = 5;
            this.panel_LastScripts.WrapContents = false;
            // 
            // lbl_Recent
            // 
            this.lbl_Recent.AutoSize = true;
            this.lbl_Recent.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lbl_Recent.Location = new System.Drawing.Point(3, 0);
            this.lbl_Recent.Name = "lbl_Recent";
            this.lbl_Recent.Size = new System.Drawing.Size(51, 16);
            this.lbl_Recent.TabIndex = 0;
            this.lbl_Recent.Text = "Recent";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(358, 109);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(12, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "/";
            // 
            // label_Deprecated
            // 
            this.label_Deprecated.AutoSize = true;
            this.label_Deprecated.Font = new System.Drawing.Font("Microsoft Sans Serif", 19.75F);
            this.label_Deprecated.Location = new System.Drawing.Point(260, 20);
            this.label_Deprecated.Name = "Deprecated";
            this.label_Deprecated.Size = new System.Drawing.Size(12, 13);
            this.label_Deprecated.TabIndex = 3;
            this.label_Deprecated.Text = "Deprecation warning!";
            this.label_Deprecated.ForeColor = System.Drawing.Color.Red;
            // 
            // label_Deprecated2
            // 
            this.label_Deprecated2.AutoSize = false;
            this.label_Deprecated2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label_Deprecated2.Location = new System.Drawing.Point(200, 50);
            this.label_Deprecated2.Name = "Deprecated2";
            this.label_Deprecated2.Size = new System.Drawing.Size(400, 60);
            this.label_Deprecated2.TabIndex = 3;
            this.label_Deprecated2.Text = "This scripting functionality will be deprecated in a future release.\n" +
                "Please switch to the Python SDK for similar functionality.\n"+
                "Please check the product webpage for links to Python examples.";
            this.label_Deprecated2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // linkLabel_CreatePythonScript
            // 
            this.linkLabel_CreatePythonScript.AutoSize = true;
            this.linkLabel_CreatePythonScript.Location = new System.Drawing.Point(376, 109);
            this.linkLabel_CreatePythonScript.Name = "linkLabel_CreatePythonScript";
            this.linkLabel_CreatePythonScript.Size = new System.Drawing.Size(139, 13);
            this.linkLabel_CreatePythonScript.TabIndex = 2;
            this.linkLabel_CreatePythonScript.TabStop = true;
            this.linkLabel_CreatePythonScript.Text = "Create A New Python Script";
            this.linkLabel_CreatePythonScript.Click += new System.EventHandler(this.tsbNewPythonScript_Click);
            // 
            // linkLabel_OpenScript
            // 
            this.linkLabel_OpenScript.AutoSize = true;
            this.linkLabel_OpenScript.Location = new System.Drawing.Point(321, 165);
            this.linkLabel_OpenScript.Name = "linkLabel_OpenScript";
            this.linkLabel_OpenScript.Size = new System.Drawing.Size(117, 13);
            this.linkLabel_OpenScript.TabIndex = 1;
            this.linkLabel_OpenScript.TabStop = true;
            this.linkLabel_OpenScript.Text = "Open an Existing Script";
            this.m_toolTip.SetToolTip(this.linkLabel_OpenScript, "Select an existing script file to open");
            this.linkLabel_OpenScript.Click += new System.EventHandler(this.tsbOpen_Click);
            // 
            // linkLabel_CreateCSharpScript
            // 
            this.linkLabel_CreateCSharpScript.AutoSize = true;
            this.linkLabel_CreateCSharpScript.Location = new System.Drawing.Point(232, 109);
            this.linkLabel_CreateCSharpScript.Name = "linkLabel_CreateCSharpScript";
            this.linkLabel_CreateCSharpScript.Size = new System.Drawing.Size(120, 13);
            this.linkLabel_CreateCSharpScript.TabIndex = 0;
            this.linkLabel_CreateCSharpScript.TabStop = true;
            this.linkLabel_CreateCSharpScript.Text = "Create A New C# Script";
            this.linkLabel_CreateCSharpScript.Click += new System.EventHandler(this.tsbNewCSharpScript_Click);
            // 
            // lb_Output
            // 
            this.lb_Output.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_Output.FormattingEnabled = true;
            this.lb_Output.Location = new System.Drawing.Point(0, 0);
            this.lb_Output.Name = "lb_Output";
            this.lb_Output.Size = new System.Drawing.Size(801, 106);
            this.lb_Output.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbNew,
            this.tsbOpen,
            this.tsbSave,
            this.tsbSaveAs,
            this.toolStripSeparator1,
            this.tsbRun,
            this.toolStripSeparator2,
            this.tsb_ZoomIn,
            this.tsb_ZoomOut,
            this.tsb_Find,
            this.toolStripSeparator3,
            this.tsb_Manual,
            this.tsb_Function,
            this.tsbStopButton});
            this.toolStrip.Location = new System.Drawing.Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(612, 56);
            this.toolStrip.TabIndex = 0;
            // 
            // tsbNew
            // 
            this.tsbNew.AutoSize = false;
            this.tsbNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbNewCSharpScript,
            this.tsbNewPythonScript});
            this.tsbNew.Image = ((System.Drawing.Image)(resources.GetObject("tsbNew.Image")));
            this.tsbNew.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbNew.Name = "tsbNew";
            this.tsbNew.Size = new System.Drawing.Size(53, 53);
            this.tsbNew.Text = "New";
            this.tsbNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsbNewCSharpScript
            // 
            this.tsbNewCSharpScript.Name = "tsbNewCSharpScript";
            this.tsbNewCSharpScript.Size = new System.Drawing.Size(145, 22);
            this.tsbNewCSharpScript.Text = "C# Script";
            this.tsbNewCSharpScript.Click += new System.EventHandler(this.tsbNewCSharpScript_Click);
            // 
            // tsbNewPythonScript
            // 
            this.tsbNewPythonScript.Name = "tsbNewPythonScript";
            this.tsbNewPythonScript.Size = new System.Drawing.Size(145, 22);
            this.tsbNewPythonScript.Text = "Python Script";
            this.tsbNewPythonScript.Click += new System.EventHandler(this.tsbNewPythonScript_Click);
            // 
            // tsbOpen
            // 
            this.tsbOpen.AutoSize = false;
            this.tsbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpen.Image")));
            this.tsbOpen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbOpen.Text = "Open";
            this.tsbOpen.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbOpen.ToolTipText = "Open a Script";
            this.tsbOpen.Click += new System.EventHandler(this.tsbOpen_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.AutoSize = false;
            this.tsbSave.Enabled = false;
            this.tsbSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
            this.tsbSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSave.Text = "Save";
            this.tsbSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbSave.ToolTipText = "Save the Current Script";
            this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
            // 
            // tsbSaveAs
            // 
            this.tsbSaveAs.AutoSize = false;
            this.tsbSaveAs.Enabled = false;
            this.tsbSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveAs.Image")));
            this.tsbSaveAs.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSaveAs.Name = "tsbSaveAs";
            this.tsbSaveAs.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSaveAs.Text = "Save As";
            this.tsbSaveAs.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbSaveAs.ToolTipText = "Save the Current Script With a New Name";
            this.tsbSaveAs.Click += new System.EventHandler(this.tsbSaveAs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 56);
            // 
            // tsbRun
            // 
            this.tsbRun.AutoSize = false;
            this.tsbRun.Enabled = false;
            this.tsbRun.Image = ((System.Drawing.Image)(resources.GetObject("tsbRun.Image")));
            this.tsbRun.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbRun.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRun.Name = "tsbRun";
            this.tsbRun.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbRun.Text = ScriptSetupDialog.str_Run;
            this.tsbRun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbRun.ToolTipText = "Run The Current Script";
            this.tsbRun.Click += new System.EventHandler(this.tsbRun_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 56);
            // 
            // tsb_ZoomIn
            // 
            this.tsb_ZoomIn.AutoSize = false;
            this.tsb_ZoomIn.Enabled = false;
            this.tsb_ZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("tsb_ZoomIn.Image")));
            this.tsb_ZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsb_ZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb_ZoomIn.Name = "tsb_ZoomIn";
            this.tsb_ZoomIn.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_ZoomIn.Text = "In";
            this.tsb_ZoomIn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsb_ZoomIn.ToolTipText = "Zoom In (Mouse Wheel Up)";
            this.tsb_ZoomIn.Click += new System.EventHandler(this.tsb_ZoomIn_Click);
            // 
            // tsb_ZoomOut
            // 
            this.tsb_ZoomOut.AutoSize = false;
            this.tsb_ZoomOut.Enabled = false;
            this.tsb_ZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("tsb_ZoomOut.Image")));
            this.tsb_ZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsb_ZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb_ZoomOut.Name = "tsb_ZoomOut";
            this.tsb_ZoomOut.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_ZoomOut.Text = "Out";
            this.tsb_ZoomOut.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsb_ZoomOut.ToolTipText = "Zoom Out (Mouse Wheel Down)";
            this.tsb_ZoomOut.Click += new System.EventHandler(this.tsb_ZoomOut_Click);
            // 
            // tsb_Find
            // 
            this.tsb_Find.AutoSize = false;
            this.tsb_Find.Enabled = false;
            this.tsb_Find.Image = ((System.Drawing.Image)(resources.GetObject("tsb_Find.Image")));
            this.tsb_Find.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsb_Find.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb_Find.Name = "tsb_Find";
            this.tsb_Find.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_Find.Text = "Find";
            this.tsb_Find.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsb_Find.ToolTipText = "Find In File (Ctrl+F)";
            this.tsb_Find.Click += new System.EventHandler(this.tsb_Find_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 56);
            // 
            // tsb_Manual
            // 
            this.tsb_Manual.AutoSize = false;
            this.tsb_Manual.Image = ((System.Drawing.Image)(resources.GetObject("tsb_Manual.Image")));
            this.tsb_Manual.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsb_Manual.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb_Manual.Name = "tsb_Manual";
            this.tsb_Manual.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_Manual.Text = "Manual";
            this.tsb_Manual.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsb_Manual.ToolTipText = "Open Manual";
            this.tsb_Manual.Click += new System.EventHandler(this.tsb_Manual_Click);
            // 
            // tsb_Function
            // 
            this.tsb_Function.AutoSize = false;
            this.tsb_Function.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.getOSAToolStripMenuItem});
            this.tsb_Function.Enabled = false;
            this.tsb_Function.Image = ((System.Drawing.Image)(resources.GetObject("tsb_Function.Image")));
            this.tsb_Function.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsb_Function.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb_Function.Name = "tsb_Function";
            this.tsb_Function.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsb_Function.Text = "Snippet";
            this.tsb_Function.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsb_Function.ToolTipText = "Insert a Short Piece of Standard Code";
            this.tsb_Function.Visible = false;
            this.tsb_Function.DropDownOpening += new System.EventHandler(this.tsb_Function_DropDownOpening);
            // 
            // getOSAToolStripMenuItem
            // 
            this.getOSAToolStripMenuItem.Name = "getOSAToolStripMenuItem";
            this.getOSAToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.getOSAToolStripMenuItem.Text = "Get OSA";
            // 
            // tsbStopButton
            // 
            this.tsbStopButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbStopButton.Image = ((System.Drawing.Image)(resources.GetObject("tsbStopButton.Image")));
            this.tsbStopButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbStopButton.Name = "tsbStopButton";
            this.tsbStopButton.Size = new System.Drawing.Size(23, 53);
            this.tsbStopButton.Text = ScriptSetupDialog.str_Stop;
            this.tsbStopButton.Visible = false;
            // 
            // m_saveScriptDialog
            // 
            this.m_saveScriptDialog.Filter = "C# files|*.cs|Python files|*.py|All files|*.*";
            // 
            // ScriptSetupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 555);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScriptSetupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Script";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScriptSetupDialog_FormClosing);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_LastScripts.ResumeLayout(false);
            this.panel_LastScripts.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        #region Event Handlers

        /// <summary>
        /// tsbOpen is a split button: clicking its face opens the file dialog, and its drop-down
        /// holds the recent files. The start page's Open link uses this handler too.
        /// </summary>
        private void tsbOpen_Click(object sender, System.EventArgs e)
        {
            DialogResult result;
            result = this.m_openScriptDialog.ShowDialog();

            // On Cancel the controller is left untouched, so the current script stays open.
            if (DialogResult.OK != result)
            {
                GC.KeepAlive(this);
                return;
            }

            OpenFile(this.m_openScriptDialog.FileName);
            GC.KeepAlive(this);
         }

        private void OnScriptStatusChange(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// The Run button doubles as Stop. While a script runs, its text is str_Stop and a press
        /// cancels instead of starting a second run.
        /// </summary>
        private void tsbRun_Click(object sender, System.EventArgs e)
        {
            bool running = false;

            running = this.m_controller.IsScriptRunning;

            if (true == running)
            {
                CancelScript();
            }
            else
            {
                RunScript();
            }
        }

 
        private void ScriptSetupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {

        }


        private void tsbSaveAs_Click(object sender, System.EventArgs e)
        {
            SaveAs();
            UpdateButtons();
        }

        /// <summary>
        /// With no file behind the script, Save turns into Save As. A save error is shown in a
        /// message box instead of being thrown, so the dialog stays usable.
        /// </summary>
        private void tsbSave_Click(object sender, System.EventArgs e)
        {
            if (false == this.m_controller.CurrentScriptHasFileName())
            {
                GC.KeepAlive(this);
                //we don't assoicate a file with this script, ask!!!
                tsbSaveAs_Click(sender, e);
                return;
            }

            try
            {
                this.m_controller.SaveCurrentScript();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to save file: " + ex.Message, "Failed to save file.");
            }
        }

        /// <summary>
        /// The start page's Python link uses this handler too. UpdateButtons then sets the editor
        /// buttons from the new script's state.
        /// </summary>
        private void tsbNewPythonScript_Click(object sender, System.EventArgs e)
        {
            this.m_controller.CreateNewScript(ScriptType.Python);
            UpdateButtons();
        }

        /// <summary>
        /// The C# counterpart of the handler above, also used by the start page's C# link.
        /// </summary>
        private void tsbNewCSharpScript_Click(object sender, System.EventArgs e)
        {
           this.m_controller.CreateNewScript(ScriptType.CSharp);
           UpdateButtons();
        }



        private void tsb_ZoomIn_Click(object sender, EventArgs e)
        {
            this.m_controller.ZoomIn();
            GC.KeepAlive(this);
        }

        private void tsb_ZoomOut_Click(object sender, EventArgs e)
        {
            this.m_controller.ZoomOut();
            GC.KeepAlive(this);
        }

        private void tsb_Find_Click(object sender, EventArgs e)
        {
            this.m_controller.Find();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Process.Start with a bare file name looks for the file relative to the working directory
        /// and opens it with the shell's associated viewer. A missing file or viewer ends in the
        /// message box.
        /// </summary>
        private void tsb_Manual_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("Scripting DortaLia.chm");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(String.Format("Failed to open the Manual. Error Message retrieved was {0:S}", ex.Message), "Sorry!", MessageBoxButtons.OK);
            }

            GC.KeepAlive(this);
        }

        private void tsb_Function_DropDownOpening(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// sender is either a start-page LinkLabel or a menu item in tsbOpen's drop-down.
        /// LoadRecentFiles puts the full path in the Tag of both.
        /// </summary>
        private void OnRecentFileClicked(object sender, EventArgs e)
        {
            string fileName = Module1.GetTagStringFromObject(sender);
            // A null result means no path came from the sender, so nothing is opened.
            if (null == fileName)
            {
                GC.KeepAlive(this);
                return;
            }

            OpenFile(fileName);
        }

        /// <summary>
        /// Called when a script starts and when it stops. While running, New, Open, Save and Save
        /// As are disabled, but Run stays enabled for a non-empty script so it can act as Stop.
        /// Once stopped, Save is enabled again whether or not the script has a file name, unlike in
        /// UpdateButtons.
        /// </summary>
        private void OnScriptStatusChanged(object sender, EventArgs e)
        {
            this.tsbNew.Enabled = !m_controller.IsScriptRunning;
            this.tsbOpen.Enabled = !m_controller.IsScriptRunning;
            this.tsbSave.Enabled = !m_controller.IsScriptRunning;
            this.tsbSaveAs.Enabled = !m_controller.IsScriptRunning;
            this.tsbRun.Enabled = !m_controller.CurrentScriptIsEmpty();

            if (true == m_controller.IsScriptRunning)
            {
                // The text check makes the swap happen once: a second started event finds "Stop"
                // already set and skips reloading the image. For example, on start "Run" becomes
                // "Stop" with the stop icon, and on stop it goes back.
                if (tsbRun.Text.Equals(str_Run))
                {
                    tsbRun.Text = str_Stop;
                    tsbRun.ToolTipText = "Cancel The Running Script";

                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.ScriptSetupDialog));
                    // The stop icon is borrowed from the resources of the hidden tsbStopButton.
                    this.tsbRun.Image = ((System.Drawing.Image)(resources.GetObject("tsbStopButton.Image")));
                }
            }
            else
            {
                if (tsbRun.Text.Equals(str_Stop))
                {
                    tsbRun.Text = str_Run;
                    tsbRun.ToolTipText = "Run The Current Script";

                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.ScriptSetupDialog));
                    this.tsbRun.Image = ((System.Drawing.Image)(resources.GetObject("tsbRun.Image")));
                }

            }

            GC.KeepAlive(this);
        }


        #endregion Event Handlers

        /// <summary>
        /// Opens the file and attempts to determine the type of file it is.
        /// </summary>
        private void OpenFile(string fileNameIncludingPath)
        {
            // The path goes into the recent history only if the controller's OpenFile did not
            // throw. A failure leaves the history untouched and is shown to the user.
            try
            {
                //we need to find out what type of file we are opening, CSharp or Python
                m_controller.OpenFile(fileNameIncludingPath);

                UpdateButtons();
                GlobalData.ApplicationHistory().RecentScriptFiles.Add(fileNameIncludingPath);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Failed to open file: " + ex.Message, "Failed to open file.");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Save the file to disc with a new file name.
        /// </summary>
        /// <returns>True if saved, False otherwise.</returns>
        private bool SaveAs()
        {
			// FilterIndex counts from 1 within m_saveScriptDialog.Filter: "C# files" is 1 and
			// "Python files" is 2. Any other type keeps the index from the previous use.
			ScriptType scriptType = this.m_controller.CurrentScriptType();
            if (ScriptType.CSharp == scriptType)
                m_saveScriptDialog.FilterIndex = 1;	//C# has a filter index of 1
            else if (ScriptType.Python == scriptType)
                m_saveScriptDialog.FilterIndex = 2;	//python has a filter index of 2

			
            // If the user cancels then return false.
            if (DialogResult.OK != this.m_saveScriptDialog.ShowDialog())
            {
                GC.KeepAlive(this);
                return false;        
            }

            try
            {
                this.m_controller.SaveCurrentScript(m_saveScriptDialog.FileName);
                // This runs only after the save succeeded, so a failed write never enters the
                // history.
                GlobalData.ApplicationHistory().RecentScriptFiles.Add(m_saveScriptDialog.FileName);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to save file: " + e.Message, "Failed to save file.");
            }
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Helper to enable/disable the toolbar buttons dependent on the script information.
        /// </summary>
        private void UpdateButtons()
        {
           // Save also needs a file name, because it writes to the existing path. The other
           // buttons only need a non-empty script.
           this.tsbRun.Enabled = !this.m_controller.CurrentScriptIsEmpty();
           this.tsbSave.Enabled = this.m_controller.CurrentScriptHasFileName();
           this.tsbSaveAs.Enabled = !this.m_controller.CurrentScriptIsEmpty();
           this.tsb_ZoomIn.Enabled = !this.m_controller.CurrentScriptIsEmpty();
           this.tsb_ZoomOut.Enabled = !this.m_controller.CurrentScriptIsEmpty();
           this.tsb_Find.Enabled = !this.m_controller.CurrentScriptIsEmpty();
           this.tsb_Function.Enabled = !this.m_controller.CurrentScriptIsEmpty();

           GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds two views of the same list: links on the start page, and menu items in tsbOpen's
        /// drop-down. Each shows only the file name and keeps the full path in Tag, and the links
        /// also show the full path as a tooltip.
        /// </summary>
        private void LoadRecentFiles()
        {
            IList<string> recentFiles=GlobalData.ApplicationHistory().RecentScriptFiles.List;
            
            // An empty list hides the panel and leaves the Open drop-down as the designer built
            // it.
            if(recentFiles.Count==0)
            {
                this.panel_LastScripts.Visible=false;
                GC.KeepAlive(this);
                return;
            }
            else
            {
                this.panel_LastScripts.Visible=true;
            }
            
            foreach(string fileName in recentFiles)
            {
                LinkLabel link = new LinkLabel();
                link.AutoSize = true;
                link.Name = "linkLabel_CreatePythonScript";
                link.Size = new System.Drawing.Size(139, 13);
                link.TabIndex = 2;
                link.TabStop = true;
                link.Text = FileSystem.GetFileName(fileName);
                link.Tag=fileName;
                link.Padding = new Padding(3, 3, 3, 3);
                link.Click+=new EventHandler(OnRecentFileClicked);
                this.m_toolTip.SetToolTip(link,fileName);
                
                this.panel_LastScripts.Controls.Add(link);
            }

            // Clearing first means a second call would not duplicate the menu entries.
            tsbOpen.DropDownItems.Clear();

            // The array is sized to Count and filled by the count index, so the list must not
            // change between the two loops.
            ToolStripMenuItem[] items = new ToolStripMenuItem[recentFiles.Count];
            int count=0;
            foreach(string fileName in recentFiles)
            {
                ToolStripMenuItem setItem = new ToolStripMenuItem();
                setItem.Name = "tsbLoadSpectrumSettings_QuickSetItem" + count;
                setItem.Text = FileSystem.GetFileName(fileName);
                setItem.Click += new EventHandler(OnRecentFileClicked);
                setItem.Tag=fileName;
                items[count] = setItem;
                ++count;
            }

            this.tsbOpen.DropDownItems.AddRange(items);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancels the current running script.
        /// </summary>
        private void CancelScript()
        {
            // Only requests cancellation. The Run button goes back to Run when
            // OnScriptStatusChanged next sees the script stopped.
            this.m_controller.CancelCurrentScript();
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Runs the current script.
        /// </summary>
        private void RunScript()
        {
            // The script is saved before every run. An unsaved new script opens Save As, and
            // cancelling it means nothing runs. A script with a file is overwritten in place, and
            // a save error stops the run.
            if (false == m_controller.CurrentScriptHasFileName())
            {
                if (false == SaveAs())
                {
                    return;
                }
            }
            else
            {
                try
                {
                    this.m_controller.SaveCurrentScript();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to save file: " + ex.Message, "Failed to save file.");
                    return;
                }
            }

            try
            {
                // Errors raised while starting the script end in a message box instead of escaping
                // the click handler.
                this.m_controller.RunCurrentScript(m_gui);
            }
            catch (Exception e)
            {
                MessageBox.Show("Script failed: " + e.Message, "Failed");
            }

            GC.KeepAlive(this);
        }
    }
}
