// Replacement of the FastColoredTextBox code editor library (FastColoredTextBoxNS), which no
// package serves: the editor box, a multi-line WinForms TextBox for source code with zoom and a
// find dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : TextBox
    {
        private readonly float m_baseFontSize;
        private int m_zoom = 100;

        public FastColoredTextBox()
        {
            Multiline = true;
            AcceptsTab = true;
            AcceptsReturn = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 10f);
            m_baseFontSize = Font.Size;
        }

        /// <summary>
        /// Text size in percent of the starting size.
        /// </summary>
        public int Zoom
        {
            get { return m_zoom; }
            set
            {
                m_zoom = Math.Max(20, Math.Min(500, value));
                Font = new Font(Font.FontFamily, m_baseFontSize * m_zoom / 100f);
            }
        }

        /// <summary>
        /// Asks for a text and selects its next occurrence after the caret, from the start again
        /// when none follows.
        /// </summary>
        public void ShowFindDialog()
        {
            using (var dialog = new Form { Text = "Find", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(300, 60), MinimizeBox = false, MaximizeBox = false })
            {
                var input = new TextBox { Location = new Point(10, 10), Width = 200, Text = SelectedText };
                var findButton = new Button { Text = "Find next", Location = new Point(215, 8), DialogResult = DialogResult.OK };
                dialog.Controls.Add(input);
                dialog.Controls.Add(findButton);
                dialog.AcceptButton = findButton;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    FindNext(input.Text);
            }
        }

        public bool FindNext(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return false;
            int start = Math.Min(Text.Length, SelectionStart + SelectionLength);
            int index = Text.IndexOf(pattern, start, StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
                index = Text.IndexOf(pattern, 0, StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
                return false;
            Select(index, pattern.Length);
            ScrollToCaret();
            return true;
        }
    }
}
