/*
 * Provides a touch-sized tool-strip button whose tooltip shows why it is disabled, plus static
 * helpers for the shared look and DPI-scaled sizes of such buttons. Disable stores the reason with
 * a line-break prefix. The overridden Enabled setter appends that text to ToolTipText on every
 * false assignment and strips it on every true one, so the tooltip follows the state. Sizes scale
 * ExpandedButtonHeight (55) or CollapsedButtonHeight (24) by the given DPI divided by
 * SoftwareSettings.DefaultScreenDPI.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using RalleLin.Plugins;
using RalleLin;

namespace FTSUserInterface.Controls
{
    public sealed class TouchScreenMenuButton : ToolStripButton
    {
        public TouchScreenMenuButton() : base()
        {
            InitializeComponent();
            Checkable = true;
        }

        public bool Checkable { get; set; }

        public ButtonHideIdentifier ButtonHideTag
        {
            get; set;
        }

        public void Disable(string reason)
        {
            if ((Enabled == true) || (reason.Equals("\r\n Disabled because " + reason) == false))
            {
                // The previous reason is removed from the tooltip before the field is overwritten;
                // in the opposite order the old text could no longer be found and would stay in
                // the tooltip.
                RemoveReasonFromTooltip();
                this.reasonForDisabling = "\r\n Disabled because " + reason;
                this.Enabled = false;
            }
        }

        public void Enable(bool on, string reasonIfDisabled)
        {
            if (on == true)
            {
                // Only a disabled button is switched on, so Enable(true, ...) on a button that is
                // already enabled leaves its tooltip alone.
                if (this.Enabled == false)
                {
                    this.Enabled = true;
                }
            }
            else
            {
                this.Disable(reasonIfDisabled);
            }
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                if (value != base.Enabled)
                {
                    base.Enabled = value;
                }
                // The tooltip is updated even when the state did not change; the Contains check in
                // AddReasonToTooltip keeps a repeated false from adding the reason twice.
                if (value == true)
                {
                    // Enabling keeps reasonForDisabling, so setting Enabled to false directly
                    // afterwards shows the same reason again.
                    RemoveReasonFromTooltip();
                }
                else
                {
                    AddReasonToTooltip();
                }
            }
        }

        private void RemoveReasonFromTooltip()
        {
            if (string.IsNullOrEmpty(this.reasonForDisabling))
            {
                return;
            }
            string currentToolTipText = ToolTipText;
            if (currentToolTipText.Contains(reasonForDisabling))
            {
                ToolTipText = currentToolTipText.Replace(reasonForDisabling, string.Empty);
            }
        }

        private void AddReasonToTooltip()
        {
            // With no reason ever given, disabling changes the enabled state but leaves the
            // tooltip as it is.
            if (string.IsNullOrEmpty(this.reasonForDisabling))
            {
                return;
            }
            string currentToolTipText = ToolTipText;
            if (currentToolTipText.Contains(reasonForDisabling) == false)
            {
                ToolTipText = currentToolTipText + reasonForDisabling;
            }
        }

        public static ToolStripItemDisplayStyle TopMenuButtonDisplayStyle()
        {
            return ToolStripItemDisplayStyle.Text;
        }

        public static ToolStripItemDisplayStyle DefaultDisplayStyle()
        {
            return ToolStripItemDisplayStyle.ImageAndText;
        }

        public static Color TransparentColor()
        {
            return Color.Silver;
        }

        public static ContentAlignment Alignment()
        {
            return ContentAlignment.BottomCenter;
        }

        public static TextImageRelation TextToImageAlignment()
        {
            return TextImageRelation.ImageAboveText;
        }

        public static int ExpandedButtonHeight()
        {
            return 55;
        }

        public static int CollapsedButtonHeight()
        {
            return 24;
        }

        public static Size DefaultSize(double screenResolution_DPI)
        {
            // Square button: at a DPI equal to SoftwareSettings.DefaultScreenDPI the side is 55
            // pixels, and the int cast cuts off fractions.
            var width = DefaultWidth(screenResolution_DPI);
            return new Size((int)width, (int)width);
        }

        public static Size WideSize(double screenResolution_DPI)
        {
            double width = DefaultWidth(screenResolution_DPI);
            // Same height, width times 1.27: at the default DPI 1.27 × 55 = 69.85, truncated to 69
            // × 55.
            return new Size((int)(1.27 * width), (int)width);
        }

        public static Size ExtraWideSize(double screenResolution_DPI)
        {
            double width = DefaultWidth(screenResolution_DPI);
            // At the default DPI 1.5 × 55 = 82.5, which gives 82 × 55.
            return new Size((int)(1.5 * width), (int)width);
        }

        public static double ExtraWide(double screenResolution_DPI)
        {
            return 1.5 * DefaultWidth(screenResolution_DPI);
        }

        public static double TopLevelMenuHeight(double screenResolution_DPI)
        {
            // Equals 24 at the default DPI and 48 at twice that DPI.
            return (TouchScreenMenuButton.CollapsedButtonHeight()) * screenResolution_DPI / SoftwareSettings.DefaultScreenDPI;
        }
        public static double SecondLevelMenuHeight(double screenResolution_DPI)
        {
            // Adds 8 to the expanded height, giving 63 at the default DPI.
            return (TouchScreenMenuButton.ExpandedButtonHeight()+8) * screenResolution_DPI / SoftwareSettings.DefaultScreenDPI;
        }

        public static double DefaultWidth(double screenResolution_DPI)
        {
            return ExpandedButtonHeight() * screenResolution_DPI / SoftwareSettings.DefaultScreenDPI;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoSize = false;
            this.Size = DefaultSize(96.0);
            this.DisplayStyle = DefaultDisplayStyle();
            this.ImageTransparentColor = TransparentColor();
            this.TextAlign = Alignment();
            this.TextImageRelation = TextToImageAlignment();
        }

        private string reasonForDisabling;
        private System.ComponentModel.IContainer components;
    }
}
