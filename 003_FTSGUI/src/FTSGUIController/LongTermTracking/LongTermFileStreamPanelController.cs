/*
 * Drives the file streaming options of the long-term panel. These are a checkbox that turns
 * streaming on, a browse button with a label showing the chosen folder, and combo boxes for line
 * ending and column separator. GetPanel creates the panel, hands its controls to the Register
 * methods and then calls SetupUIComponents. SetupUIComponents must run after every control is
 * registered, because it subscribes handlers and sets enabled states on all of them.
 * SelectedNewLine and SelectedColumnSeparator translate combo indices to and from separator
 * strings, which the Load and Save methods copy between the panel and a TimeSeriesSetupController.
 */
using System;
using System.Windows.Forms;
using FTSGUI;
using RalleLin.FileIO;

namespace FTSGUIController.LongTermTracking
{
    class LongTermFileStreamPanelController
    {
        private UserControl m_panel;
        private CheckBox m_enableStreamCheck;
        private Button m_browseButton;
        private Label m_directoryLabel;
        private ComboBox m_newLineCombo;
        private ComboBox m_columnSeparatorCombo;
        private Label m_newLinLabel;
        private Label m_columnSeparatorLabel;

        public LongTermFileStreamPanelController()
        {

        }

        public void RegisterEnableFileStreamCheckBox(CheckBox check)
        {
            m_enableStreamCheck = check;
        }

        public void RegisterBrowseButton(Button button, Label directoryLabel)
        {
            m_browseButton = button;
            m_directoryLabel = directoryLabel;
            // Starts empty, so until a folder is browsed or loaded, OutputDirectory returns an
            // empty string.
            m_directoryLabel.Text = string.Empty;
        }

        public void RegisterNewLineSelector(ComboBox selector, Label selectorLabel)
        {
            m_newLineCombo = selector;
            m_newLinLabel = selectorLabel;
            // Clearing first leaves exactly these two items. Their order must match the indices
            // used by SelectedNewLine: 0 for Windows, 1 for Unix.
            selector.Items.Clear();
            m_newLineCombo.Items.AddRange(new object[] { "Windows (CR+LF)", "Unix (LF)" });
            m_newLineCombo.SelectedIndex = 0;
        }

        public void RegisterColumnSeparatorSelector(ComboBox selector, Label selectorLabel)
        {
            m_columnSeparatorCombo = selector;
            m_columnSeparatorLabel = selectorLabel;
            selector.Items.Clear();
            // The order must match SelectedColumnSeparator: index 0 semicolon, 1 comma, 2 tab.
            m_columnSeparatorCombo.Items.AddRange(new object[] { "Semicolon" , "Comma" , "Tab"});
            m_columnSeparatorCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Every control field is used here, so all four controls must be registered first. Calling
        /// UpdateStatusOfControls once applies the enabled states without waiting for a checkbox
        /// change.
        /// </summary>
        public void SetupUIComponents()
        {
            m_browseButton.Click += button_Output_Click;
            m_enableStreamCheck.CheckedChanged += checkBox_StreamToFile_CheckedChanged;
            UpdateStatusOfControls();
        }

        public UserControl GetPanel()
        {
            var Panel = new FTSGUI.LongTermFileStreamPanel();
            m_enableStreamCheck = Panel.checkBox_StreamToFile;
            RegisterBrowseButton(Panel.button_Output, Panel.label_outputDirectory);
            RegisterColumnSeparatorSelector(Panel.comboBox_ColumnSeparator,
                Panel.label_ColumnSeparator);
            RegisterNewLineSelector(Panel.comboBox_NewLine, Panel.label_NewLine);
            SetupUIComponents();
            return Panel;
        }


        /// <summary>
        /// Setting Checked can raise CheckedChanged, which refreshes the enabled states. Separators
        /// and directory are copied only when streaming is enabled. Otherwise the combos keep their
        /// current selection and the label keeps its current text.
        /// </summary>
        public void LoadSettingsFromController(TimeSeriesSetupController controller)
        {
            bool isEnabled = controller.IsStreamingEnabled;
            m_enableStreamCheck.Checked = isEnabled;
            if (controller.IsStreamingEnabled)
            {
                SelectedNewLine = controller.FileStream_newLineSeparator;
                SelectedColumnSeparator = controller.FileStream_columnSeparator;
                string directory = controller.FileStreamDirectory;
                this.m_directoryLabel.Text = directory;
            }
        }

        /// <summary>
        /// The directory is the label text as it stands, which is empty if no folder was chosen or
        /// loaded.
        /// </summary>
        public void SaveSettingsToController(TimeSeriesSetupController controller)
        {
            bool enableStream = m_enableStreamCheck.Checked;
            controller.EnableFileStream(enableStream, OutputDirectory,
                SelectedColumnSeparator, SelectedNewLine);
        }

        public string SelectedNewLine
        {
            set
            {
                // Any value other than the Unix/OSX newline, including null, selects index 0
                // (Windows).
                if (RalleLin.FileIO.FileSystem.NewLineUnixAndOSX == value)
                {
                    m_newLineCombo.SelectedIndex = 1;
                }
                else
                {
                    m_newLineCombo.SelectedIndex = 0;
                }
            }
            get
            {
                // Any index other than 1, including -1 for no selection, reads as the Windows
                // newline.
                if (m_newLineCombo.SelectedIndex == 1)
                {
                    return FileSystem.NewLineUnixAndOSX;
                }
                return FileSystem.NewLineWindows;
            }
        }

        public string SelectedColumnSeparator
        {
            set
            {
                // Example: "\t" selects index 2 and "," selects index 1. Anything else, such as
                // ";" or "|", falls back to index 0, semicolon.
                if (value.Equals("\t"))
                {
                    m_columnSeparatorCombo.SelectedIndex = 2;
                }
                else
                    if(value.Equals(","))
                    {
                        m_columnSeparatorCombo.SelectedIndex = 1;
                    }
                    else
                    {
                        m_columnSeparatorCombo.SelectedIndex = 0;
                    }
            }
            get
            {
                // No selection (-1) and index 0 both yield a semicolon.
                switch (m_columnSeparatorCombo.SelectedIndex)
                {
                    case 1:
                        return ",";
                    case 2:
                        return "\t";
                    default:
                        return ";";
                }
            }
        }

        public bool EnableFileStream
        {
            set {
                m_enableStreamCheck.Checked = value;
            }
            get
            {
                return m_enableStreamCheck.Checked;
            }
        }

        public string OutputDirectory
        {
            set
            {
                m_directoryLabel.Text = value;
            }
            get
            {
                return m_directoryLabel.Text;
            }
        }

        /// <summary>
        /// Only the label is updated; OutputDirectory and SaveSettingsToController read it back
        /// from there. Cancelling the dialog keeps the previous folder. A chosen path such as
        /// C:\Data is stored as C:\Data\ with a trailing backslash.
        /// </summary>
        void button_Output_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    String outputDir = null;
                    outputDir = dialog.SelectedPath + "\\";
                    m_directoryLabel.Text = outputDir;
                }
            }
        }

        void checkBox_StreamToFile_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateStatusOfControls();
        }

        /// <summary>
        /// Updates the status of the controls.
        /// If the write to file checkbox is checked, all of the fields are
        /// activated. Otherwise all of the fields are deactivated.
        /// </summary>
        private void UpdateStatusOfControls()
        {
            m_browseButton.Enabled = m_enableStreamCheck.Checked;
            m_directoryLabel.Enabled = m_enableStreamCheck.Checked;
            m_columnSeparatorCombo.Enabled = m_enableStreamCheck.Checked;
            m_columnSeparatorLabel.Enabled = m_enableStreamCheck.Checked;
            m_newLineCombo.Enabled = m_enableStreamCheck.Checked;
            m_newLinLabel.Enabled = m_enableStreamCheck.Checked;
        }
    }
}
