/*
 * Shows a one-item Close menu when a tab header is right-clicked, and raises OnRequestClose with
 * the clicked tab page as sender when Close is chosen. The constructor hooks the mouse handler and
 * builds the menu. The menu's Tag carries the chosen page from the right-click to the click
 * handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace FTSGUI
{
    class ScriptEditorTabControl : TabControl
    {
        public event EventHandler OnRequestClose;

        private ContextMenuStrip m_contextMenu;
        private ToolStripMenuItem m_closeMenuItem;

        public ScriptEditorTabControl()
        {
            this.MouseUp += OnMouseUp;
            CreateContextMenu();
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Finds the header under the cursor, so a right-click outside every tab header
                // shows no menu.
                for (int ii = 0; ii < TabCount; ++ii)
                {
                    Rectangle r = GetTabRect(ii);
                    Point p = e.Location;
                    if (r.Contains(p))
                    {
                        // The page is stored on the menu before it is shown, so OnClose_Click can
                        // report which tab was chosen.
                        m_contextMenu.Tag = TabPages[ii];
                        Point l = e.Location;
                        m_contextMenu.Show(this, l);
                        break;
                    }
                }
            }
        }

        private void OnClose_Click(object sender, EventArgs e)
        {
            // The page from Tag is passed as sender, and nothing happens if no handler is
            // subscribed.
            OnRequestClose?.Invoke(m_contextMenu.Tag, e);
        }

        private void CreateContextMenu()
        {
            this.m_contextMenu = new ContextMenuStrip();
            this.m_closeMenuItem = new ToolStripMenuItem();
            // m_contextMenu

            this.m_contextMenu.SuspendLayout();
            this.m_contextMenu.Items.AddRange(new ToolStripItem[] {
            this.m_closeMenuItem});
            //m_closeMenuItem
            this.m_closeMenuItem.Name = "m_closeMenuItem";
            Size l = new Size(168, 22);
            this.m_closeMenuItem.Size = l;
            this.m_closeMenuItem.Text = "Close";
            this.m_closeMenuItem.Click += OnClose_Click;
            Size m = new Size(169, 48);
            this.m_contextMenu.Size = m;
            this.m_contextMenu.ResumeLayout();
        }
    }
}
