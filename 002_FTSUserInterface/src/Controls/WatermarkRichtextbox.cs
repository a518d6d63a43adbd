using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace FTSUserInterface.Controls
{

    /// <summary>
    /// Rich text box that shows grey placeholder text while it holds no real content; the empty
    /// flag, not the displayed text, decides what Text returns.
    /// </summary>
    public class WatermarkRichTextbox : RichTextBox
    {
        private string watermark;         // The watermark text.
        private Color watermarkColor;     // The color used when display the watermark text.
        private Color foreColor;          // Color used when text need be displayed.
        private bool empty;               // Indicates whether this control is empty.



        // The watermark color property.
        [Browsable(true)]
        public Color WatermarkColor
        {
            get
            {
                return watermarkColor;
            }

            set
            {
                watermarkColor = value;

                // Only repaint while the placeholder is showing, so real text keeps its own
                // colour.
                if (empty)
                {
                    base.ForeColor = watermarkColor;
                }
            }
        }

        // The watermark text property.
        [Browsable(true)]
        public string Watermark
        {
            get
            {
                return watermark;
            }
            set
            {
                watermark = value;

                if (empty)    // If current is empty, the watermark text need be displayed now.
                {
                    base.Text = watermark;
                    base.ForeColor = watermarkColor;
                }
            }
        }

        // Constructor
        public WatermarkRichTextbox()
        {
            InitializeComponent();
            empty = true;                 // Set the current as empty.
            // Captured before any placeholder colour is applied, so it is the colour restored when
            // real text is entered.
            foreColor = ForeColor;        // Remember the forecolor which need used when display actual contents.
            BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Hides the base ForeColor so callers set the content colour; the base colour is only
        /// switched to it when the box holds real text.
        /// </summary>
        [Browsable(true)]
        public new Color ForeColor
        {
            get
            {
                return foreColor;
            }

            set
            {
                foreColor = value;
                if (!empty)
                {
                    base.ForeColor = value;
                }
            }
        }


        public override string Text
        {
            get
            {
                // If empty, return empty string
                if (empty)
                {
                    // Callers never see the placeholder text as content.
                    return string.Empty;
                }

                return base.Text;
            }

            set
            {
                // If empty, display watermark text
                if (string.IsNullOrEmpty(value) || value.Equals(watermark))
                {
                    empty = true;
                    base.ForeColor = watermarkColor;
                    base.Text = watermark;
                }
                else
                {
                    empty = false;
                    base.ForeColor = foreColor;
                    base.Text = value;
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // If current is empty, begin input actual text
            if (empty || base.Text.Equals(watermark))
            {
                empty = false;
                base.ForeColor = foreColor;
                base.Text = string.Empty;
            }

            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Base handler runs first; the placeholder is restored only if the user left the box
            // empty.
            base.OnLostFocus(e);

            // If text is empty, display the watermark text
            if (string.IsNullOrEmpty(base.Text))
            {
                empty = true;
                base.ForeColor = watermarkColor;
                base.Text = watermark;
            }
            else
            {
                empty = false;
            }
        }
        IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
