/*
 * Draws tool strips in a flat style by overriding how ToolStripProfessionalRenderer paints the
 * strip background and button backgrounds. The constructor turns off rounded edges and sets the
 * colour properties from system colours. The two paint overrides read BackgroundColor and
 * SelectedColor on every paint, so changing them later takes effect on the next repaint. Button
 * backgrounds are picked from the item's checked and selected state.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using RalleLin;
using LinePlot;
using GraphAxes;
using DortaTo;
using Microsoft.Win32;


namespace FTSGUI
{
    #region Class FlatToolStripRenderer
    internal class FlatToolStripRenderer : ToolStripProfessionalRenderer
    {
        public FlatToolStripRenderer()
            : base()
        {
            // RoundedEdges is the base renderer's switch for its rounded strip corners; turning it
            // off gives square edges that match the flat fills below.
            this.RoundedEdges = false;
            this.CheckedColor = System.Drawing.SystemColors.ControlDark;
            this.SelectedColor = System.Drawing.SystemColors.ControlLightLight;
            this.BackgroundColor = System.Drawing.SystemColors.Control;

            // KeepAlive keeps this instance reachable until this point in the method.
            GC.KeepAlive(this);
        }
        private System.Drawing.Color m_checkedColor;

        public System.Drawing.Color CheckedColor
        {
            get { return m_checkedColor; }
            set { m_checkedColor = value; }
        }

        private System.Drawing.Color m_selectedColor;

        /// <summary>
        /// Fill used for a hovered item that is not a checked button.
        /// </summary>
        public System.Drawing.Color SelectedColor
        {
            get { return m_selectedColor; }
            set { m_selectedColor = value; }
        }

        private System.Drawing.Color m_backgroundColor;

        /// <summary>
        /// Fill used for the whole strip and for items that are neither checked nor hovered.
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        /// <summary>
        /// Replaces the base renderer's strip background with one solid colour. The brush is
        /// created per call and disposed by the using block.
        /// </summary>
        protected override void OnRenderToolStripBackground(
            ToolStripRenderEventArgs e)
        {

            using (System.Drawing.SolidBrush brush
                = new System.Drawing.SolidBrush(BackgroundColor))
            {
                // Fills the whole affected area of the strip with the flat background
                // colour.
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Picks one fill per item. A checked ToolStripButton gets a two-tone fill, and its Checked
        /// state wins over Selected, so hovering a checked button keeps the checked look. Otherwise
        /// a hovered item gets SelectedColor and an idle item gets BackgroundColor.
        /// </summary>
        protected override void OnRenderButtonBackground(
            ToolStripItemRenderEventArgs e)
        {
            System.Windows.Forms.ToolStripButton b
                = e.Item as System.Windows.Forms.ToolStripButton;
            // When the cast fails, the item has no Checked to test here, so it falls to the else
            // branch keyed only on Selected.
            if (null != b)
            {
                if (b.Checked)
                {
                    using (System.Drawing.SolidBrush brush
                        = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlDarkDark))
                    {
                        // The whole content rectangle is first filled with ControlDarkDark, and
                        // this outer fill becomes a 1-pixel frame.
                        e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);

                        // Insets by one pixel on each side. For example, a content rectangle at
                        // (2,2) sized 20x20 gives an inner rectangle at (3,3) sized 18x18, leaving
                        // a ControlDarkDark border around the ControlDark centre.
                        System.Drawing.Rectangle rect
                            = new System.Drawing.Rectangle(
                            e.Item.ContentRectangle.X + 1,
                            e.Item.ContentRectangle.Y + 1,
                            e.Item.ContentRectangle.Width - 2,
                            e.Item.ContentRectangle.Height - 2);

                        using (System.Drawing.SolidBrush checkBrush
                            = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlDark))
                        {
                            e.Graphics.FillRectangle(checkBrush, rect);
                        }
                    }
                }
                else
                {
                    if (b.Selected)
                    {
                        using (System.Drawing.SolidBrush brush
                            = new System.Drawing.SolidBrush(this.SelectedColor))
                        {
                            e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
                        }
                    }
                    else
                    {
                        using (System.Drawing.SolidBrush brush
                            = new System.Drawing.SolidBrush(this.BackgroundColor))
                        {
                            e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
                        }
                    }
                }
            }
            else
            {
                if (e.Item.Selected)
                {
                    using (System.Drawing.SolidBrush brush
                        = new System.Drawing.SolidBrush(this.SelectedColor))
                    {
                        e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
                    }
                }
                else
                {
                    using (System.Drawing.SolidBrush brush
                        = new System.Drawing.SolidBrush(this.BackgroundColor))
                    {
                        e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
                    }
                }
            }

            GC.KeepAlive(this);
        }
    }
    #endregion

}
