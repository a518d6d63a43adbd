using System;
using System.Windows.Forms;
using RalleLin;
using FTSGUI;
using FTSUserInterface.Scripting;

namespace FTSGUIController
{
    /// <summary>
    /// Manages either a set of script editor tabs or, in startup mode, only the path of a single
    /// startup script.
    /// </summary>
    internal class ScriptSetupDialogController
    {
        #region Public events

        /// <summary>
        /// Occurs when the script started execution.
        /// </summary>
        public event EventHandler OnScriptStarted;

        /// <summary>
        /// Occurs when the script stopped execution.
        /// </summary>
        public event EventHandler OnScriptStopped;

        /// <summary>
        /// Occurs when a compilation error occurred for the script.
        /// </summary>
        public event EventHandler OnCompilationError;

        /// <summary>
        /// Occurs when a runtime error occurred while the script was executed.
        /// </summary>
        public event EventHandler OnRuntimeError;

        /// <summary>
        /// Occurs when the currently displayed active script changes. This can occur when opening a different script or
        /// when closing all scripts.
        /// </summary>
        public event EventHandler OnActiveScriptChanged;

        #endregion // Public events

        #region Construction / Deconstruction

        public ScriptSetupDialogController(bool isProgramStartUpScript)
        {
            m_inputPanel      = null;
            m_outputList      = null;
            m_tabControl      = null;
            // Fixed for the object's lifetime; startup mode never creates a tab control.
            m_isStartUpScript = isProgramStartUpScript;
        }

        #endregion // Construction / Deconstruction

        #region Public methods

        /// <summary>
        /// Stays false until the first run creates an OSAScript.
        /// </summary>
        public bool IsScriptRunning => m_script?.IsScriptRunning ?? false;

        /// <summary>
        /// Registers the given panel to show script files in.
        /// </summary>
        /// <param name="panel">Panel to display script files in.</param>
        public void RegisterEditorPanel(Panel panel)
        {
            m_inputPanel = panel;

            // The panel's first control is remembered before CreateTabControl clears the panel, so
            // ShowDefaultPanel can restore it after the last tab closes. Register the panel before
            // creating or opening scripts.
            if (panel.Controls.Count > 0)
                m_inputPanelDefaultContents = m_inputPanel.Controls[0];
        }

        /// <summary>
        /// Registers output box for scripts.
        /// </summary>
        /// <param name="outputBox"></param>
        public void RegisterOutputBox(ListBox outputBox)
        {
            m_outputList = outputBox;
        }

        /// <summary>
        /// Creates a new script file. 
        /// </summary>
        /// <param name="type">Type of script file to create.</param>
        public void CreateNewScript(ScriptType type)
        {
            // create tab control if non exists and if we need to display more than one script file
            // at a time
            if (null == m_tabControl && !m_isStartUpScript)
                CreateTabControl();
            ScriptFile newFile = ScriptFile.DefaultScript(type);
            if (!m_isStartUpScript)
                AddScriptFileToTabControl(newFile);
        }

        /// <summary>
        /// Opens the script file at the specified location.
        /// </summary>
        /// <param name="fileNameIncludingPath"></param>
        public void OpenFile(string fileNameIncludingPath)
        {
            // Both checks throw before any panel or tab change, so a bad path leaves the UI
            // untouched.
            if (string.IsNullOrEmpty(fileNameIncludingPath))
                throw new ArgumentException("Invalid script file name.");

            if (!System.IO.File.Exists(fileNameIncludingPath))
                throw new ArgumentException("Cannot find script file.");

            // create tab control if non exists and if we need to display more than one script file
            // at a time
            if (null == m_tabControl && !m_isStartUpScript)
                CreateTabControl();
            ScriptFile scriptFile = new ScriptFile();
            scriptFile.FullFileName = fileNameIncludingPath;
            // In startup mode only the path is kept; no tab page is created.
            if (!m_isStartUpScript)
                AddScriptFileToTabControl(scriptFile);
            else
                m_startUpScript = fileNameIncludingPath;
        }

        public void SaveCurrentScript(string newFileName)
        {
            ScriptEditorTabPage tabPage = m_tabControl.SelectedTab as ScriptEditorTabPage;
            if (null == tabPage)
                throw new Exception("Invalid setup, no script file specified. ");

            tabPage.SaveFile(newFileName);
        }

        public void SaveCurrentScript()
        {
            // Checked first so that an unnamed script gives a specific message instead of failing
            // during the save.
            if (!CurrentScriptHasFileName())
                throw new Exception("Cannot save script file, no file name specified. ");

            this.GetCurrentTab().SaveFile();
        }

        public void  ZoomIn()
        {
            GetCurrentTab().ZoomIn();
        }

        public void ZoomOut()
        {
            GetCurrentTab().ZoomOut();
        }

        public void Find()
        {
            GetCurrentTab().Find();
        }

        /// <summary>
        /// Finds if the currently active script file has a file name.
        /// </summary>
        /// <returns>True if the file has a file name or false if the file does not have a name. </returns>
        public bool CurrentScriptHasFileName()
        {
            ScriptFile file = this.CurrentScriptFile();
            if (null == file)
                return false;
            return !string.IsNullOrEmpty(file.FullFileName);
        }

        /// <summary>
        /// Finds out if the currently active script file  is empty, which means that no script file is
        /// open.
        /// </summary>
        /// <returns>True if the script is empty or false if a script file is open. </returns>
        public bool CurrentScriptIsEmpty()
        {
            return (null == this.CurrentScriptFile());
        }

        /// <summary>
        /// Retrieves the type of the currently open script file.
        /// </summary>
        /// <returns>Type of currently open script file. </returns>
        public ScriptType CurrentScriptType()
        {
            ScriptFile scriptFile = this.CurrentScriptFile();
            if (null == scriptFile)
                return ScriptType.CSharp;
            return scriptFile.ScriptType;
        }

        /// <summary>
        /// Runs the currently opened script file.
        /// </summary>
        /// <param name="gui">GUI interface that is forwarded to the script file. </param>
        /// <remarks>The method throws an exception if no script file is open. </remarks>
	    public void RunCurrentScript(IUserInterface gui)
        {
            string strError;
            ScriptFile file = CurrentScriptFile();
            if (null == file)
            {
                strError = "No script specified.";
                m_outputList.Items.Add(strError);
                throw new Exception(strError);
            }

            // Output is cleared only after a file is found, so the "No script specified" line
            // added above stays visible.
            m_outputList.Items.Clear();

            m_script = new OSAScript(file, gui, GlobalData.DeviceManager());
            m_script.Output = new FTSGUIController.Scripting.ListBoxTextStream(m_outputList);
            // Handlers are attached before Run so the started event cannot be missed. Each run
            // replaces m_script with a new OSAScript.
            m_script.OnScriptStarted += this.ScriptStarted;

            m_script.OnScriptStopped += this.ScriptStopped;
            m_script.OnScriptCompilationError += this.ScriptCompilationError;
            m_script.OnScriptRuntimeError += this.ScriptRuntimeError;

            m_script.Run();
        }

        public void CancelCurrentScript()
        {
            // Does nothing when no script was started or the last one has finished.
            if (null != m_script && m_script.IsScriptRunning)
                m_script.Cancel();
        }

        #endregion // Public methods

        #region Non-public methods

        /// <summary>
        /// Adds a script file to the tab controls.
        /// </summary>
        /// <param name="newScript"></param>
        private void AddScriptFileToTabControl(ScriptFile newScript)
        {
            // A lone page that is not an editor page is cleared before adding. Example: one
            // placeholder page gives a single editor tab afterwards, but one existing editor page
            // is kept, giving two tabs.
            if (NoFileLoaded())
                m_tabControl.TabPages.Clear();
            m_tabControl.TabPages.Add(new ScriptEditorTabPage(newScript));
            // The newly added page is always the last one and becomes the selected tab.
            int index = m_tabControl.TabCount - 1;
            m_tabControl.SelectedIndex = index;
        }

        /// <summary>
        /// Creates the tab controls.
        /// </summary>
        private void CreateTabControl()
        {
            m_inputPanel.Controls.Clear();
            m_tabControl = new ScriptEditorTabControl();
            m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tabControl.OnRequestClose += this.OnCloseTabPage;
            m_inputPanel.Controls.Add(m_tabControl);
        }

        /// <summary>
        /// Checks if a script file is currently loaded.
        /// </summary>
        /// <returns>True if not file is loaded, false otherwise. </returns>
        private bool NoFileLoaded()
        {
            // More than one page always counts as loaded. With zero or one page, it counts as
            // loaded only when page 0 is a ScriptEditorTabPage.
            if (m_tabControl.TabCount > 1)
                return false;
            if (m_tabControl.TabPages.Count > 0 && ((m_tabControl.TabPages[0] as ScriptEditorTabPage) != null))
                return false;
            return true;
        }

        /// <summary>
        /// Retrieves the script file that is currently active. 
        /// </summary>
        /// <returns>Script file of currently active tab control page</returns>
        private ScriptFile CurrentScriptFile()
        {
            // In startup mode a new ScriptFile is built from the stored path on every call and is
            // never null. CurrentScriptIsEmpty is therefore false in that mode even before a path
            // is set.
            if (this.m_isStartUpScript)
            {
                ScriptFile scriptFile = new ScriptFile();
                scriptFile.FullFileName = this.m_startUpScript;
                return scriptFile;
            }
            ScriptEditorTabControl tabControl = m_tabControl;
            if (null == tabControl)
                return null;
            ScriptEditorTabPage tabPage = tabControl.SelectedTab as ScriptEditorTabPage;
            if (null == tabPage)
                return null;
            return tabPage.Script;
        }

        /// <summary>
        /// Called by the script editor tab page when the tab is supposed to be closed, for example
        /// because the user pressed the close button or used a keyboard shortcut. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseTabPage(object sender, EventArgs e)
        {
            ScriptEditorTabPage tabPage = sender as ScriptEditorTabPage;
            if (tabPage.HasUnsavedContents)
            {
                string message = "Save changes to " + tabPage.Script.NameOfFile + " before closing?";
                
                DialogResult dialogResult = MessageBox.Show(message, "Save Changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                // Cancel keeps the tab open. Yes saves and then closes. No closes without saving.
                if (DialogResult.Cancel == dialogResult)
                    return;
                else if (DialogResult.Yes == dialogResult)
                {
                    // A named file is saved in place. An unnamed one needs a path from the user
                    // first.
                    if (!String.IsNullOrEmpty(tabPage.Script.FullFileName))
                    {
                        tabPage.SaveFile();
                        CloseTabPage(tabPage);
                    }
                    else
                    {
                        // need to ask for a file name
                        SaveFileDialog dialog = new SaveFileDialog();
                        dialog.Filter = "C# files|*.cs|All files|*.*";
                        dialog.OverwritePrompt = true;

                        // If the save dialog is cancelled, the tab stays open with its unsaved
                        // contents.
                        if (DialogResult.OK != dialog.ShowDialog())
                            return; // user cancelled
                        
                        tabPage.SaveFile(dialog.FileName);
                        CloseTabPage(tabPage);
                    }
                }
                else if (DialogResult.No == dialogResult)
                {
                    CloseTabPage(tabPage);
                }
            }
            else // we can close it right away
            {
                CloseTabPage(tabPage);
            }
        }

        /// <summary>
        /// Closes a tab page.
        /// </summary>
        private void CloseTabPage(ScriptEditorTabPage pageToBeClosed)
        {
            // Closing the last page removes and disposes the tab control and sets it to null. The
            // next CreateNewScript or OpenFile then builds a new one.
            m_tabControl.TabPages.Remove(pageToBeClosed);
            if (m_tabControl.TabCount == 0)
            {
                m_inputPanel.Controls.Remove(m_tabControl);
                m_tabControl.Dispose();
                m_tabControl = null;
                ShowDefaultPanel();
            }
            EventArgs arg = EventArgs.Empty;
            // Raised after every close, including the last one, so listeners can refresh for the
            // newly selected tab or for no script.
            OnActiveScriptChanged?.Invoke(this, arg);
        }

        /// <summary>
        /// Shows the default panel. 
        /// </summary>
        private void ShowDefaultPanel()
        {
            m_inputPanel.Controls.Clear();
            if ( m_inputPanelDefaultContents != null)
                m_inputPanel.Controls.Add(m_inputPanelDefaultContents);
        }

        /// <summary>
        /// Finds the editor tab page that is currently on top or throws an exception if there
        /// are none available. 
        /// </summary>
        /// <returns>the currently active tab page</returns>
        private ScriptEditorTabPage GetCurrentTab()
        {
            // Zoom, find and save rely on this and throw when the selected tab is not an editor
            // page.
            ScriptEditorTabPage tabPage = m_tabControl.SelectedTab as ScriptEditorTabPage;
            if (null == tabPage)
                throw new Exception("Invalid setup, no script file specified. ");
            return tabPage;
        }


        private void ScriptStarted(Object sender, EventArgs e)
        {
            // Forwarded with the controller as sender and null event arguments, not with the
            // OSAScript.
            OnScriptStarted?.Invoke(this, null);
        }

        private void ScriptStopped(Object sender, EventArgs e)
        {
            OnScriptStopped?.Invoke(this, null);
        }

        private void ScriptCompilationError(Object sender, EventArgs e)
        {
            OnCompilationError?.Invoke(this, null);
        }

        private void ScriptRuntimeError(Object sender, EventArgs e)
        {
            OnRuntimeError?.Invoke(this, null);
        }

        #endregion // Non-public methods

        #region Non-public members

        private Panel                   m_inputPanel;

        private ScriptEditorTabControl   m_tabControl;

        private ListBox                 m_outputList;

        // control shown in the input panel when no script is open
        private Control                 m_inputPanelDefaultContents;

        /// <summary>
        /// If this script controller is for the script to be executed during program startup, for all the other scripts the
        /// script will be executed via the script file menu only.
        /// </summary>
        private bool                    m_isStartUpScript;

        /// <summary>
        /// Set only in startup mode by OpenFile.
        /// </summary>
        private string                  m_startUpScript;

        private OSAScript               m_script;

        #endregion // Non-public members
    }
}
