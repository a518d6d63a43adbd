/*
 * Edits one script file in a tab. The editor starts with the script's contents, and each text
 * change recomputes the title, which ends in " *" while the editor text differs from the file on
 * disk. Saving writes the text out, points the script at that path and records the saved text, so
 * the star clears. Autocompletion is built once, for the script's type.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FastColoredTextBoxNS;
using FTSGUIController;
using FTSUserInterface.Scripting;

namespace FTSGUI
{
    /// <summary>
    /// One script file in the script editor: an editor box with autocompletion of the scripting
    /// objects, titled by the file name with a '*' while the text differs from the file on disk.
    /// </summary>
    internal class ScriptEditorTabPage : TabPage
    {
        private readonly AntiAliasedTextBox m_editor;
        private readonly ScriptEditor_AutoComplete m_autoComplete;

        public ScriptEditorTabPage(ScriptFile script)
        {
            Script = script;
            m_editor = new AntiAliasedTextBox { Dock = DockStyle.Fill };
            m_editor.Text = script.ScriptContents;
            m_editor.TextChanged += (sender, e) => UpdateTitle();
            Controls.Add(m_editor);

            m_autoComplete = new ScriptEditor_AutoComplete(new AutocompleteMenu(m_editor)) { ScriptType = script.ScriptType };
            m_autoComplete.RebuildMenu();
            // Needed here because the text was set before the TextChanged handler was attached, so
            // that assignment raised no title update.
            UpdateTitle();
        }

        public ScriptFile Script { get; }

        public bool HasUnsavedContents => !Script.EqualsFileOnDisk(m_editor.Text);

        public void SaveFile()
        {
            SaveFile(Script.FullFileName);
        }

        public void SaveFile(string fileName)
        {
            // The file is written first, so if the write throws, the path and the stored contents
            // stay as they were and the title keeps its star.
            File.WriteAllText(fileName, m_editor.Text);
            Script.FullFileName = fileName;
            Script.SetFileContents(m_editor.Text);
            UpdateTitle();
        }

        public void ZoomIn()
        {
            m_editor.Zoom += 10;
        }

        public void ZoomOut()
        {
            m_editor.Zoom -= 10;
        }

        public void Find()
        {
            m_editor.ShowFindDialog();
        }

        private void UpdateTitle()
        {
            Text = Script.NameOfFile + (HasUnsavedContents ? " *" : string.Empty);
        }
    }
}
