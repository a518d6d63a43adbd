// Replacement of the FastColoredTextBox code editor library (FastColoredTextBoxNS), which no
// package serves: the autocomplete menu. While the user types in the editor, the fragment before
// the caret (the characters that match SearchPattern) is compared with every entry, the matching
// ones are listed under the caret, and Enter (or Tab when allowed) puts the chosen one in place of
// the fragment.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class AutocompleteMenu
    {
        private readonly FastColoredTextBox m_textBox;
        private readonly ListBox m_list;
        private readonly ToolTip m_toolTip = new ToolTip();
        private int m_fragmentStart;

        public AutocompleteMenu(FastColoredTextBox textBox)
        {
            m_textBox = textBox;
            Items = new AutocompleteListView();
            SearchPattern = @"[\w\.]";
            // The menu is a plain ListBox added to the controls of the editor's parent, so it only
            // appears once the editor has a parent and cannot reach past that parent's bounds; the
            // library shows its list in a drop-down popup instead.
            m_list = new ListBox { Visible = false, Width = 250, Height = 120, IntegralHeight = false };
            m_list.DoubleClick += (sender, e) => InsertSelected();
            m_list.SelectedIndexChanged += (sender, e) => ShowToolTip();
            m_textBox.TextChanged += (sender, e) => UpdateList();
            m_textBox.KeyDown += OnKeyDown;
            m_textBox.LostFocus += (sender, e) => { if (!m_list.Focused) Hide(); };
            m_textBox.ParentChanged += (sender, e) => AttachList();
        }

        public AutocompleteListView Items { get; }

        /// <summary>
        /// Regular expression of one character that may belong to a fragment.
        /// </summary>
        public string SearchPattern { get; set; }

        public bool AllowTabKey { get; set; }

        public bool ShowItemToolTips { get; set; }

        public Color BackColor
        {
            get { return m_list.BackColor; }
            set { m_list.BackColor = value; }
        }

        public Color ForeColor
        {
            get { return m_list.ForeColor; }
            set { m_list.ForeColor = value; }
        }

        public bool Visible => m_list.Visible;

        /// <summary>
        /// The characters before the caret that match SearchPattern.
        /// </summary>
        public string Fragment
        {
            // This stub gives the fragment as a string and records where it starts for
            // InsertSelected, whereas the library's Fragment is a Range of the editor's text.
            get
            {
                var regex = new Regex(SearchPattern);
                string text = m_textBox.Text;
                int end = m_textBox.SelectionStart;
                int start = end;
                while (start > 0 && regex.IsMatch(text[start - 1].ToString()))
                    start--;
                m_fragmentStart = start;
                return text.Substring(start, end - start);
            }
        }

        private void AttachList()
        {
            if (null != m_textBox.Parent && m_list.Parent != m_textBox.Parent)
            {
                m_textBox.Parent.Controls.Add(m_list);
                m_list.BringToFront();
            }
        }

        /// <summary>
        /// The list opens on any text change that leaves a fragment of one or more characters,
        /// whereas the library's menu waits for a minimum fragment length, two by default, and for
        /// a short appear interval.
        /// </summary>
        private void UpdateList()
        {
            string fragment = Fragment;
            if (fragment.Length == 0)
            {
                Hide();
                return;
            }
            var shown = new List<AutocompleteItem>();
            int selected = -1;
            foreach (AutocompleteItem item in Items.Items)
            {
                CompareResult result = item.Compare(fragment);
                if (result == CompareResult.Hidden)
                    continue;
                if (result == CompareResult.VisibleAndSelected && selected < 0)
                    selected = shown.Count;
                shown.Add(item);
            }
            if (shown.Count == 0)
            {
                Hide();
                return;
            }
            AttachList();
            m_list.BeginUpdate();
            m_list.Items.Clear();
            m_list.Items.AddRange(shown.ToArray());
            m_list.EndUpdate();
            m_list.SelectedIndex = Math.Max(0, selected);
            Point caret = m_textBox.GetPositionFromCharIndex(Math.Max(0, m_textBox.SelectionStart - 1));
            m_list.Location = new Point(m_textBox.Left + caret.X, m_textBox.Top + caret.Y + m_textBox.Font.Height + 2);
            m_list.Visible = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!m_list.Visible)
                return;
            switch (e.KeyCode)
            {
                case Keys.Down:
                    m_list.SelectedIndex = Math.Min(m_list.Items.Count - 1, m_list.SelectedIndex + 1);
                    e.Handled = true;
                    break;
                case Keys.Up:
                    m_list.SelectedIndex = Math.Max(0, m_list.SelectedIndex - 1);
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    Hide();
                    e.Handled = true;
                    break;
                case Keys.Tab when !AllowTabKey:
                    break;
                case Keys.Enter:
                case Keys.Tab:
                    InsertSelected();
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        /// <summary>
        /// Puts the selected entry in place of the fragment.
        /// </summary>
        public void InsertSelected()
        {
            if (!(m_list.SelectedItem is AutocompleteItem item))
                return;
            string fragment = Fragment;
            string text = item.GetTextForReplace();
            int caretMark = text.IndexOf('^');
            int caret = caretMark < 0 ? -1 : text.Substring(0, caretMark).Replace("\n", Environment.NewLine).Length;
            string replacement = text.Replace("^", "").Replace("\n", Environment.NewLine);
            Hide();
            m_textBox.Select(m_fragmentStart, fragment.Length);
            m_textBox.SelectedText = replacement;
            if (caret >= 0)
                m_textBox.SelectionStart = m_fragmentStart + caret;
            m_textBox.Focus();
        }

        private void ShowToolTip()
        {
            if (ShowItemToolTips && m_list.SelectedItem is AutocompleteItem item && !string.IsNullOrEmpty(item.ToolTipTitle))
                m_toolTip.Show(item.ToolTipTitle + Environment.NewLine + item.ToolTipText, m_list, m_list.Width + 2, 0, 3000);
        }

        private void Hide()
        {
            m_list.Visible = false;
            m_toolTip.Hide(m_list);
        }
    }

    /// <summary>
    /// The entries of an autocomplete menu.
    /// </summary>
    public class AutocompleteListView
    {
        public IList<AutocompleteItem> Items { get; private set; } = new List<AutocompleteItem>();

        public void SetAutocompleteItems(IEnumerable<AutocompleteItem> items)
        {
            Items = items.ToList();
        }
    }
}
