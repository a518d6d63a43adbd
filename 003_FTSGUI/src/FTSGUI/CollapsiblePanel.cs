using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTSGUI
{
    /// <summary>
    /// Whether a collapsible panel shows its contents or only its title bar.
    /// </summary>
    internal enum PanelStateOptions
    {
        Expanded,
        Collapsed
    }

    /// <summary>
    /// Panel with a title bar; a click on the title bar collapses the panel to the bar or expands
    /// it again to its expanded height.
    /// </summary>
    internal class CollapsiblePanel : UserControl
    {
        private readonly Label m_titleBar;
        private readonly Panel m_contentPanel;
        private PanelStateOptions m_state = PanelStateOptions.Expanded;

        /// <summary>
        /// Raised after the panel was collapsed or expanded.
        /// </summary>
        public event EventHandler StateChanged;

        public CollapsiblePanel()
        {
            m_contentPanel = new Panel { Dock = DockStyle.Fill };
            m_titleBar = new Label
            {
                Dock = DockStyle.Top,
                Height = 20,
                TextAlign = ContentAlignment.MiddleLeft,
                BackColor = SystemColors.ControlDark,
                ForeColor = SystemColors.ControlLightLight,
                Cursor = Cursors.Hand
            };
            m_titleBar.Click += (sender, e) => PanelState = PanelState == PanelStateOptions.Expanded ? PanelStateOptions.Collapsed : PanelStateOptions.Expanded;
            Controls.Add(m_contentPanel);
            Controls.Add(m_titleBar);
            ExpandedHeight = 100;
        }

        public string PanelTitle
        {
            get { return m_titleBar.Text; }
            set { m_titleBar.Text = value; }
        }

        /// <summary>
        /// Holds the controls that the panel shows when expanded.
        /// </summary>
        public Panel ContentPanel => m_contentPanel;

        public int ExpandedHeight { get; set; }

        public int CollapsedHeight => m_titleBar.Height;

        /// <summary>
        /// When set, the panel takes the width of its parent.
        /// </summary>
        public bool FitToParent { get; set; }

        public PanelStateOptions PanelState
        {
            get { return m_state; }
            set
            {
                if (m_state == value)
                    return;
                m_state = value;
                m_contentPanel.Visible = value == PanelStateOptions.Expanded;
                Height = value == PanelStateOptions.Expanded ? ExpandedHeight : CollapsedHeight;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (FitToParent && null != Parent)
                Width = Parent.ClientSize.Width;
        }
    }
}
